/*
 * Shows or hides an app's panel on the Revit ribbon. The tab falls back to a default name, and the
 * panel falls back to the app name.
 */
using Autodesk.Windows;
using FenleTra.T4RDock.Models;
using FenleTra.T4RDock.Services.Utils;
using System.Linq;

namespace FenleTra.T4RDock.UI.Controllers
{
    public class RevitToolbarController
    {
        /// <summary>
        /// Tab used when an app names none; DockApplication also passes it to MenuCreator.
        /// </summary>
        public const string DefaultTab = "TOOLS 4 BIM";

        private static string TabName(AppModel app)
        {
            return string.IsNullOrWhiteSpace(app.RevitToolbarTabName) ? DefaultTab : app.RevitToolbarTabName;
        }

        public void CreateToolbar(AppModel app)
        {
            var tabName = TabName(app);
            // Only null falls back to the app name; an empty panel name is kept, unlike the
            // whitespace check applied to the tab.
            var panelName = app.RevitToolbarPanelName ?? app.Name;
            var found = RevitRibbonUtils.Find(tabName, panelName, app.Name);
            // Panels that RevitRibbonUtils already finds are made visible again and nothing is
            // added; otherwise the tab is found by Id and created if absent.
            if (found.Count > 0)
            {
                found.SelectMany(f => f.Item2).ToList().ForEach(p => p.IsVisible = true);
                return;
            }
            var tab = ComponentManager.Ribbon.Tabs.FirstOrDefault(t => t.Id == tabName);
            if (tab == null)
            {
                tab = new RibbonTab { Id = tabName, Title = tabName };
                ComponentManager.Ribbon.Tabs.Add(tab);
            }
            // The source Id follows CustomCtrl_%tab%panel; for example, CustomCtrl_%TOOLS 4
            // BIM%Viewer for a panel named Viewer.
            tab.Panels.Add(new RibbonPanel { Source = { Id = $"CustomCtrl_%{tabName}%{panelName}", Title = panelName } });
        }

        public void HideToolbar(AppModel app)
        {
            RevitRibbonUtils.Find(TabName(app), app.RevitToolbarPanelName ?? app.Name, app.Name).SelectMany(f => f.Item2).ToList().ForEach(p => p.IsVisible = false);
        }
    }
}
