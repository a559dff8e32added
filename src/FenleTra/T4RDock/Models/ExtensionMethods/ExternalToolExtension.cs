using FenleTra.T4RDock.Models.Constants;
using System;
using System.IO;
using System.Linq;

namespace FenleTra.T4RDock.Models.ExtensionMethods
{
    public static class ExternalToolExtension
    {
        /// <summary>
        /// Valrizo for Revit installs itself outside the Dock: its manifest stands in Revit's add-ins folder.
        /// </summary>
        public static bool IsValrizoT4RExternalInstalled()
        {
            // For example ProgramData\Autodesk\Revit\Addins\ followed by the current Revit
            // version.
            var addinsFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Autodesk", "Revit", "Addins", DockConstant.CurrentRevitVersion);
            // Any .addin file with Valrizo in its name counts. The existence check comes first
            // because GetFiles throws on a missing folder.
            return Directory.Exists(addinsFolder) && Directory.GetFiles(addinsFolder, "*Valrizo*.addin").Any();
        }
    }
}
