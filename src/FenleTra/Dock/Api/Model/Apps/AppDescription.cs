/*
 * Extends registered-app data with short name, ribbon tab and installer download fields.
 */
namespace FenleTra.Dock.Api.Model.Apps
{
    public class AppDescription : SmartRevitAppBase
    {
        public string AppShortName { get; set; }
        public string RevitRibbon { get; set; }
        public string InstallerUrl { get; set; }
        public string InstallTempFilePath { get; set; }
    }
}
