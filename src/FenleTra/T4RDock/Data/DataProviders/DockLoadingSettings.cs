/*
 * First-opening flags for the dock and three free tools; each flag starts true.
 */
namespace FenleTra.T4RDock.Data.DataProviders
{
    public class DockLoadingSettings
    {
        public bool DockOpenFirstTime { get; set; } = true;
        public bool SmartBrowserFreeOpenFirstTime { get; set; } = true;
        public bool SmartSelectFreeOpenFirstTime { get; set; } = true;
        public bool CutOpeningFreeOpenFirstTime { get; set; } = true;
    }
}
