/*
 * Supplies Revit with the Dock pane's content: a DockPage built from the main view model and event
 * aggregator. The pane is visible by default only when SettingsModel.RunDockOnRevitStartup is set.
 */
using Autodesk.Revit.UI;
using FenleTra.MsiAppInstaller.Models;
using FenleTra.T4RDock.UI.ViewModels;
using FenleTra.T4RDock.UI.Views;
using Prism.Events;

namespace FenleTra.T4RDock.UI
{
    public class DockPaneProvider : IDockablePaneProvider
    {
        private readonly MainViewModel _mainViewModel;
        private readonly IEventAggregator _eventAggregator;

        public DockPaneProvider(MainViewModel mainViewModel, IEventAggregator eventAggregator)
        {
            _mainViewModel = mainViewModel;
            _eventAggregator = eventAggregator;
        }

        public void SetupDockablePane(DockablePaneProviderData data)
        {
            data.FrameworkElement = new DockPage(_mainViewModel, _eventAggregator);
            // The setting is read when Revit sets up the pane, not when the provider is
            // constructed.
            data.VisibleByDefault = SettingsModel.RunDockOnRevitStartup;
        }
    }
}
