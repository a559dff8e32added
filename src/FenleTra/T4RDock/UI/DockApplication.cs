/*
 * Revit add-in entry point. On startup it reads options, creates the event aggregator and main
 * view model exposed as statics, registers the Dock as a dockable pane, and adds a ribbon panel
 * with a Show dock button. The statics stay null until OnStartup has run.
 */
using Ac.Revit.Menu;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using FenleTra.MsiAppInstaller;
using FenleTra.MsiAppInstaller.Controllers;
using FenleTra.T4RDock.Data.DataProviders;
using FenleTra.T4RDock.Data.Repositories;
using FenleTra.T4RDock.Mui;
using FenleTra.T4RDock.Repositories;
using FenleTra.T4RDock.UI.Commands;
using FenleTra.T4RDock.UI.Controllers;
using FenleTra.T4RDock.UI.ViewModels;
using Prism.Events;
using System;
using System.Reflection;

namespace FenleTra.T4RDock.UI
{
    [Regeneration(RegenerationOption.Manual)]
    [Transaction(TransactionMode.Manual)]
    public class DockApplication : IExternalApplication
    {
        /// <summary>
        /// Fixed pane id; cShowDock looks the pane up by this value, so it must match the
        /// registration below.
        /// </summary>
        public static readonly DockablePaneId DockPaneId = new DockablePaneId(new Guid("3688F901-5DF7-4251-827B-47976FF5EF5A"));

        public static IEventAggregator EventAggregator { get; private set; }

        public static MainViewModel MainViewModel { get; private set; }

        public Result OnStartup(UIControlledApplication application)
        {
            OptionsController.RetrieveOptionsFromRegister();
            EventAggregator = new EventAggregator();
            // One aggregator instance is handed to the view model, the installed-app repository
            // and the pane provider, so their events meet.
            MainViewModel = new MainViewModel(EventAggregator, new JsonFileRepository<DockLoadingSettings>(), new RevitEventsController(), new JsonFileRepository<RecentlyUsedAppsOrderProvider>(),
                new InstalledAppRepository(EventAggregator), new JsonFileRepository<NewsFeedIdProvider>(), new RegistryController(), new RevitToolbarController());
            // The Revit API only accepts pane registration during startup; Revit later asks the
            // provider to build the pane's content.
            application.RegisterDockablePane(DockPaneId, "TOOLS 4 BIM Dock", new DockPaneProvider(MainViewModel, EventAggregator));

            Panel panel = new Panel("TOOLS 4 BIM Dock", MuiHelper.TranslateText("ribbonPanelTools4Bim", "Tools4BIM Dock"));
            // The button runs cShowDock from this assembly, with its full type name serving as
            // both command name and class name.
            panel.Items.Add(new Command(typeof(cShowDock).FullName, MuiHelper.TranslateText("buttonShowDock", "Show dock"), Assembly.GetExecutingAssembly().Location, typeof(cShowDock).FullName));
            MenuCreator.Create(application, panel, RevitToolbarController.DefaultTab);
            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            // Nothing is released on shutdown.
            return Result.Succeeded;
        }
    }
}
