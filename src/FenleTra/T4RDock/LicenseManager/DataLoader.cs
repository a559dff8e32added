/*
 * Builds the shared license-manager data once and keeps it in static fields. Initialize loads
 * options, then creates the installed-apps and store repositories. It combines them into one
 * AllAppsRepository through a web-based merger, then builds and loads the activation view model.
 * Core and LMWindowViewModel read these fields later, so Initialize must run before either one.
 */
using System.Collections.Generic;
using FenleTra.MsiAppInstaller.Controllers;
using FenleTra.T4RDock.Activation;
using FenleTra.T4RDock.Data.Interfaces;
using FenleTra.T4RDock.Data.Repositories;
using FenleTra.T4RDock.Data.Repositories.AppRepositoriesMerge;
using Prism.Events;

namespace FenleTra.T4RDock.LicenseManager
{
    public static class DataLoader
    {
        private static IAppRepository _installedAppsRepo;
        private static IAppRepository _appStoreRepository;

        public static IEventAggregator EventAggregator;
        public static IActivationViewModel ActivationViewModel;
        public static IAllAppsRepository AllAppsRepository;

        public static void Initialize(IEventAggregator eventAggregator)
        {
            OptionsController.RetrieveOptionsFromRegister(null);

            EventAggregator = eventAggregator;
            _installedAppsRepo = new InstalledAppRepository(EventAggregator);
            _appStoreRepository = new StoreAppsRepository();

            AllAppsRepository = new AllAppsRepository(new List<IAppRepository>
            {
                _installedAppsRepo,
                _appStoreRepository
            }, new AppsRepositoryMergerByWeb());

            ActivationViewModel = new ActivationViewModel(eventAggregator, AllAppsRepository);
            // Load runs here, at startup, so the activation data is ready before the window first
            // opens.
            ActivationViewModel.Load();
        }
    }
}
