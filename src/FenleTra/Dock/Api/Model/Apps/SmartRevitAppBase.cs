/*
 * Plain data for one registered app, as IRegisterApp.RegisterApp receives it and
 * RegistryController builds it from an AppModel. ToolGroup starts as an empty string; the other
 * strings start null.
 */
using FenleTra.T4RDock.Models;

namespace FenleTra.Dock.Api.Model.Apps
{
    public class SmartRevitAppBase
    {
        public string AppGUID { get; set; }
        public string AppName { get; set; }
        public string Version { get; set; }
        public string Status { get; set; }
        public string RevitVersion { get; set; }
        public AppCommercialType AppCommerceType { get; set; }
        public string AppLocation { get; set; }
        public string AppConfigLocation { get; set; }
        public string AssemblyName { get; set; }
        /// <summary>
        /// RegistryController fills this with product group names joined by ';', for example
        /// "G1;G2".
        /// </summary>
        public string Groups { get; set; }
        public string ToolGroup { get; set; } = "";
        public bool IsVisibleInAppWindow { get; set; }
        public bool IsVisibleInRevitRibbon { get; set; }
        public string HelpUrl { get; set; }
        public string Description { get; set; }
    }
}
