namespace FenleTra.Dock.Api.Model.Apps
{
    /// <summary>An app as its package describes it, for deployment.</summary>
    public class AppDescription : SmartRevitAppBase
    {
        public string AppShortName { get; set; }
        public string RevitRibbon { get; set; }
        public string InstallerUrl { get; set; }
        public string InstallTempFilePath { get; set; }
    }
}
