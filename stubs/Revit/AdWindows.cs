// Stand-in for Autodesk.Windows (Revit's ribbon, AdWindows.dll): the ribbon's tabs and panels that the host keeps.
using System.Collections.ObjectModel;

namespace Autodesk.Windows
{
    public static class ComponentManager
    {
        /// <summary>
        /// In this stub the ribbon starts empty, with no tabs; in Revit, ComponentManager.Ribbon
        /// gives the host's ribbon with its tabs.
        /// </summary>
        public static RibbonControl Ribbon { get; } = new RibbonControl();
    }

    public class RibbonControl
    {
        public ObservableCollection<RibbonTab> Tabs { get; } = new ObservableCollection<RibbonTab>();
    }

    public class RibbonTab
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public ObservableCollection<RibbonPanel> Panels { get; } = new ObservableCollection<RibbonPanel>();
    }

    public class RibbonPanel
    {
        public RibbonPanelSource Source { get; set; } = new RibbonPanelSource();
        public bool IsVisible { get; set; } = true;
    }

    public class RibbonPanelSource
    {
        public string Id { get; set; }
        public string Title { get; set; }
    }
}
