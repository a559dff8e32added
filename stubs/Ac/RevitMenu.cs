// Stand-in for the maker's Ac.Revit.Menu library: describes a ribbon panel with its buttons and builds it through Revit's UI API.
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Drawing;

namespace Ac.Revit.Menu
{
    public class Panel
    {
        public Panel(string name, string title) { Name = name; Title = title; }

        public string Name { get; }
        public string Title { get; }
        public List<object> Items { get; } = new List<object>();
    }

    public class DropDownButton
    {
        public DropDownButton(string name, string text) { Name = name; Text = text; }

        public string Name { get; }
        public string Text { get; }
        public Bitmap LargeImage { get; set; }
        public List<Command> Items { get; } = new List<Command>();
    }

    public class Command
    {
        public Command(string name, string text, string assemblyLocation, string className)
        {
            Name = name;
            Text = text;
            AssemblyLocation = assemblyLocation;
            ClassName = className;
        }

        public string Name { get; }
        public string Text { get; }
        public string AssemblyLocation { get; }
        public string ClassName { get; }

        internal PushButtonData Data() => new PushButtonData(Name, Text, AssemblyLocation, ClassName);
    }

    public static class MenuCreator
    {
        /// <summary>Adds the panel to the tab, which is made when Revit does not have it yet.</summary>
        public static void Create(UIControlledApplication application, Panel panel, string tabName)
        {
            if (!application.Tabs.ContainsKey(tabName)) application.CreateRibbonTab(tabName);
            var ribbonPanel = application.CreateRibbonPanel(tabName, panel.Title);
            foreach (var item in panel.Items)
            {
                if (item is Command command)
                {
                    ribbonPanel.AddItem(command.Data());
                }
                else if (item is DropDownButton dropDown)
                {
                    var button = (PulldownButton)ribbonPanel.AddItem(new PulldownButtonData(dropDown.Name, dropDown.Text) { LargeImage = dropDown.LargeImage });
                    dropDown.Items.ForEach(c => button.AddPushButton(c.Data()));
                }
            }
        }
    }
}
