using FenleTra.T4RDock.Models.Constants;
using System;

namespace FenleTra.MsiAppInstaller
{
    public static class AppInstallConstants
    {
        /// <summary>
        /// Tied to DockConstant, so install folders and registry keys follow the same Revit version
        /// as the Dock.
        /// </summary>
        public const string CurrentRevitVersion = DockConstant.CurrentRevitVersion;
        public const string FolderDockTools = DockConstant.FolderDockTools;
        public const string PackIconFolder = "PackIcons";

        /// <summary>
        /// Tools are installed for the machine under ProgramData, else for the user under AppData.
        /// </summary>
        public static string GetRootFolderForInstall(bool installAppsInProgramData, Environment.SpecialFolderOption option = Environment.SpecialFolderOption.None)
        {
            // The option is passed straight through. With the default None, a missing folder gives
            // an empty string instead of a path.
            return Environment.GetFolderPath(installAppsInProgramData ? Environment.SpecialFolder.CommonApplicationData : Environment.SpecialFolder.ApplicationData, option);
        }
    }
}
