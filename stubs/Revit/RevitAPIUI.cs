// Stand-in for Autodesk.Revit.UI (Revit's UI API, RevitAPIUI.dll; a CAD host, not rebuilt): the application objects the
// add-ins are handed, their external application and command contracts, and the ribbon they add panels and buttons to,
// kept in Autodesk.Windows.ComponentManager.Ribbon as Revit's own ribbon is.
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.UI
{
    public enum Result { Failed = -1, Succeeded = 0, Cancelled = 1 }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public class UIControlledApplication
    {
        /// <summary>
        /// Tabs and DockablePanes are public records here for the host to read; Revit's
        /// UIControlledApplication exposes neither of them.
        /// </summary>
        public Dictionary<string, List<RibbonPanel>> Tabs { get; } = new Dictionary<string, List<RibbonPanel>>();

        public void CreateRibbonTab(string tabName)
        {
            if (Tabs.ContainsKey(tabName)) throw new Autodesk.Revit.Exceptions.ArgumentException($"Tab {tabName} already exists.");
            Tabs[tabName] = new List<RibbonPanel>();
            Autodesk.Windows.ComponentManager.Ribbon.Tabs.Add(new Autodesk.Windows.RibbonTab { Id = tabName, Title = tabName });
        }

        /// <summary>
        /// In this stub, a tab that was never created fails with a KeyNotFoundException from the
        /// Tabs dictionary, whereas Revit throws its own
        /// Autodesk.Revit.Exceptions.ArgumentException.
        /// </summary>
        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            var panel = new RibbonPanel { Name = panelName };
            Tabs[tabName].Add(panel);
            Autodesk.Windows.ComponentManager.Ribbon.Tabs.First(t => t.Id == tabName).Panels
                .Add(new Autodesk.Windows.RibbonPanel { Source = { Id = $"CustomCtrl_%{tabName}%{panelName}", Title = panelName } });
            return panel;
        }

        public List<RibbonPanel> GetRibbonPanels(string tabName) => Tabs[tabName];

        public Dictionary<string, IDockablePaneProvider> DockablePanes { get; } = new Dictionary<string, IDockablePaneProvider>();

        /// <summary>
        /// The provider's SetupDockablePane is never called in this stub, so no pane content is
        /// built, whereas Revit calls it to set up the pane. Registrations are also keyed by title
        /// here, so a repeated title replaces the earlier provider.
        /// </summary>
        public void RegisterDockablePane(DockablePaneId id, string title, IDockablePaneProvider provider)
        {
            DockablePanes[title] = provider;
            DockablePane.Titles[id.Guid] = title;
        }
    }

    /// <summary>A registered dockable pane; showing it prints its title, as its WPF page does not run under Mono.</summary>
    public class DockablePane
    {
        internal static readonly Dictionary<System.Guid, string> Titles = new Dictionary<System.Guid, string>();

        public DockablePane(DockablePaneId id) { Id = id; }

        public DockablePaneId Id { get; }

        public void Show() => System.Console.WriteLine($"dockable pane '{Titles[Id.Guid]}' shown");
    }

    public class DockablePaneId
    {
        public DockablePaneId(System.Guid guid) { Guid = guid; }

        public System.Guid Guid { get; }
    }

    public interface IDockablePaneProvider
    {
        void SetupDockablePane(DockablePaneProviderData data);
    }

    /// <summary>What a dockable pane shows: a WPF element, which Mono does not run.</summary>
    public class DockablePaneProviderData
    {
        public System.Windows.FrameworkElement FrameworkElement { get; set; }
        public bool VisibleByDefault { get; set; }
    }

    public class UIApplication
    {
        public UIDocument ActiveUIDocument { get; set; }

        public DockablePane GetDockablePane(DockablePaneId id) => new DockablePane(id);
    }

    public class UIDocument
    {
        public UIDocument(Document document) { Document = document; }

        public Document Document { get; }
    }

    public class ExternalCommandData
    {
        public UIApplication Application { get; set; }
    }

    public class RibbonPanel
    {
        public string Name { get; set; }
        public List<RibbonItem> Items { get; } = new List<RibbonItem>();

        public RibbonItem AddItem(RibbonItemData data)
        {
            var item = data.Create();
            Items.Add(item);
            return item;
        }
    }

    public abstract class RibbonItemData
    {
        protected RibbonItemData(string name, string text) { Name = name; Text = text; }

        public string Name { get; }
        public string Text { get; }
        public object LargeImage { get; set; }

        internal abstract RibbonItem Create();
    }

    public class PushButtonData : RibbonItemData
    {
        public PushButtonData(string name, string text, string assemblyName, string className) : base(name, text)
        {
            AssemblyName = assemblyName;
            ClassName = className;
        }

        public string AssemblyName { get; }
        public string ClassName { get; }

        internal override RibbonItem Create() => new PushButton { Name = Name, ItemText = Text, AssemblyName = AssemblyName, ClassName = ClassName };
    }

    public class PulldownButtonData : RibbonItemData
    {
        public PulldownButtonData(string name, string text) : base(name, text) { }

        internal override RibbonItem Create() => new PulldownButton { Name = Name, ItemText = Text };
    }

    public class RibbonItem
    {
        public string Name { get; set; }
        public string ItemText { get; set; }
    }

    public class PushButton : RibbonItem
    {
        public string AssemblyName { get; set; }
        public string ClassName { get; set; }
    }

    public class PulldownButton : RibbonItem
    {
        public List<PushButton> Items { get; } = new List<PushButton>();

        public PushButton AddPushButton(PushButtonData data)
        {
            var button = (PushButton)data.Create();
            Items.Add(button);
            return button;
        }
    }
}

namespace Autodesk.Revit.UI.Selection
{
    public class Selection { }
}

namespace Autodesk.Revit.Exceptions
{
    public class ArgumentException : System.ArgumentException
    {
        public ArgumentException(string message) : base(message) { }
    }
}
