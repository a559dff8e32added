/*
 * Fixed Dock values: the Revit version from RegistyConstants, a tools folder name, and the
 * built-in Dock version that DockUpdateController parses.
 */
using Ac.Dock.AppRemover.Model;

namespace FenleTra.T4RDock.Models.Constants
{
    public static class DockConstant
    {
        public const string CurrentRevitVersion = RegistyConstants.CurrentRevitVersion;
        public const string FolderDockTools = "Tools4BimDock";
        public const string DockVersion = "1.0.0.0";
    }
}
