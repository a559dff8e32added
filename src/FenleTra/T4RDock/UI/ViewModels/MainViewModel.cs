/*
 * Acts as the shell view model of the dock window. It holds the page in CurrentViewModel and the
 * overlay in ModalContentModel, and reacts to Prism events published by child view models. The
 * constructor assigns repositories and controllers, runs pending uninstalls and subscribes to
 * events. The apps page, installer, downloader and dock update controller are built later, in
 * LoadCurrentViewModel, when StartupWindowLoadedEvent arrives. Install, update, activation and
 * uninstall handlers share one shape: confirm through a yes/no overlay, show download then
 * progress overlays, do installer work on a background task, call ReloadAllProducts, then show a
 * result message and switch the page.
 */
using FenleTra.MsiAppInstaller;
using FenleTra.MsiAppInstaller.Controllers;
using FenleTra.T4RDock.Activation;
using FenleTra.T4RDock.Data.DataProviders;
using FenleTra.T4RDock.Data.Interfaces;
using FenleTra.T4RDock.Data.Repositories;
using FenleTra.T4RDock.Data.Repositories.AppRepositoriesMerge;
using FenleTra.T4RDock.Data.Repositories.Interfaces;
using FenleTra.T4RDock.Events;
using FenleTra.T4RDock.Models;
using FenleTra.T4RDock.Models.BaseClasses;
using FenleTra.T4RDock.Models.ExtensionMethods;
using FenleTra.T4RDock.Mui;
using FenleTra.T4RDock.Repositories;
using FenleTra.T4RDock.Services;
using FenleTra.T4RDock.Services.Installation;
using FenleTra.T4RDock.Services.Logger;
using FenleTra.T4RDock.Themes;
using FenleTra.T4RDock.UI.Controllers;
using FenleTra.T4RDock.UI.Utils;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace FenleTra.T4RDock.UI.ViewModels
{
    /// <summary>
    /// Derives from ModelBase. Every bound property setter below calls its OnPropertyChanged, so
    /// the view is notified when the page, overlay or flags change.
    /// </summary>
    public class MainViewModel : ModelBase
    {
        /// <summary>
        /// Shared Prism event bus. The same instance is handed to child view models, controllers,
        /// the installer and the downloader, so their published events reach the subscriptions made
        /// in SubscribeToEvents.
        /// </summary>
        private IEventAggregator _eventAggregator;

        /// <summary>
        /// Store-side repository. It is merged with the installed-app repository into
        /// _allAppsRepository, and it is also queried directly during updates for store VersionHash
        /// values and for InactiveProductViewModel.
        /// </summary>
        private IAppRepository _appStoreRepo;
        private IInstalledAppRepository _installedAppRepo;
        /// <summary>
        /// Merged view of installed and store products. Reload on it always comes before the apps
        /// page is rebuilt in ReloadAllProducts.
        /// </summary>
        private IAllAppsRepository _allAppsRepository;
        /// <summary>
        /// Like _appDownloader and _dockUpdateController, this is assigned in LoadCurrentViewModel
        /// rather than in the constructor, so it stays null until the startup load has run.
        /// </summary>
        private IAppInstaller _appInstaller;
        private IAppDownloader _appDownloader;
        private IRepository<DockLoadingSettings> _dockLoadingSettingsProvider;
        private IRepository<RecentlyUsedAppsOrderProvider> _recentlyUsedAppsOrderProvider;
        private IRepository<NewsFeedIdProvider> _newsFeedIdsProvider;
        private RevitEventsController _revitEventsController;
        private RegistryController _registryController;
        private OptionsController _settingsController;
        private RevitToolbarController _revitToolbarController;
        /// <summary>
        /// Read by the activation and trial handlers; IsUpdateCritical makes them show the dock
        /// update overlay instead of doing their work.
        /// </summary>
        private DockUpdateController _dockUpdateController;

        public Dispatcher ParentDispatcher { get; set; }

        private IViewModel _currentViewModel;
        /// <summary>
        /// The page shown in the main content area. The setter raises change notification on every
        /// assignment, including when the same instance is assigned again.
        /// </summary>
        public IViewModel CurrentViewModel
        {
            get { return _currentViewModel; }
            set
            {
                _currentViewModel = value;
                OnPropertyChanged(nameof(CurrentViewModel));
            }
        }

        /// <summary>
        /// _activationViewModel is created in the constructor and kept for the whole lifetime.
        /// _appsViewModel and _recentProductsViewModel are created in LoadCurrentViewModel.
        /// ReloadAllProducts replaces _recentProductsViewModel with a new instance on every call.
        /// </summary>
        private IActivationViewModel _activationViewModel;
        private AppsViewModel _appsViewModel;
        private RecentProductsViewModel _recentProductsViewModel;

        private ModalContentViewModel _modalContentModel;
        /// <summary>
        /// Overlay drawn above the current page. Each ModalContentUtilities helper result is
        /// assigned here, so each assignment replaces whatever overlay (progress, message or
        /// yes/no) was shown before.
        /// </summary>
        public ModalContentViewModel ModalContentModel
        {
            get
            {
                return _modalContentModel;
            }
            set
            {
                _modalContentModel = value;
                OnPropertyChanged(nameof(ModalContentModel));
            }
        }

        public ICommand ChangeViewCommand { get; private set; }
        public ICommand LicenseManagerCommand { get; private set; }
        public ICommand OpenNewsfeedCommand { get; private set; }

        private bool _needsUpdate;
        /// <summary>
        /// True when any product reports NeedsUpdate or a dock update is available. It is
        /// recomputed only in LoadCurrentViewModel and ReloadAllProducts.
        /// </summary>
        public bool NeedsUpdate
        {
            get
            {
                return _needsUpdate;
            }
            set
            {
                _needsUpdate = value;

                OnPropertyChanged(nameof(NeedsUpdate));
            }
        }

        private IViewModel _previousViewModel;
        /// <summary>
        /// Page that LoadPreviousView returns from. SetCurrentViewModelByType, OpenLicenseManager
        /// and OpenActivationView set it before they navigate; direct assignments to
        /// CurrentViewModel elsewhere leave it unchanged.
        /// </summary>
        public IViewModel PreviousViewModel
        {
            get { return _previousViewModel; }
            set
            {
                _previousViewModel = value;

                OnPropertyChanged(nameof(PreviousViewModel));
            }
        }

        private bool _newsAvailable;
        /// <summary>
        /// Set by CheckForNews during load, and again by OpenNewsfeed after the feed list has been
        /// saved.
        /// </summary>
        public bool NewsAvailable
        {
            get
            {
                return _newsAvailable;
            }
            set
            {
                _newsAvailable = value;

                OnPropertyChanged(nameof(NewsAvailable));
            }
        }

        /// <summary>
        /// Order matters here. The overlay model and ModalContentUtilities are initialised first.
        /// UninstallDelayedApps needs _installedAppRepo and _registryController already assigned.
        /// The merged repository needs both source repositories before ActivationViewModel receives
        /// it. Events are subscribed last, after every field set here exists.
        /// </summary>
        public MainViewModel(IEventAggregator eventAggregator, IRepository<DockLoadingSettings> dockLoadingSettingsProvider, RevitEventsController controller, IRepository<RecentlyUsedAppsOrderProvider> recentlyUsedAppsOrderProvider, IInstalledAppRepository installedAppRepo, IRepository<NewsFeedIdProvider> newsFeedIdsProvider, RegistryController registryController, RevitToolbarController revitToolbarController)
        {
            _eventAggregator = eventAggregator;

            ModalContentModel = new ModalContentViewModel(_eventAggregator);
            ModalContentUtilities.Init(_eventAggregator);

            _revitEventsController = controller;
            _dockLoadingSettingsProvider = dockLoadingSettingsProvider;
            _recentlyUsedAppsOrderProvider = recentlyUsedAppsOrderProvider;
            _newsFeedIdsProvider = newsFeedIdsProvider;
            _registryController = registryController;
            _settingsController = new OptionsController();
            _revitToolbarController = revitToolbarController;
            _installedAppRepo = installedAppRepo;
            // Runs before the store repository is created and merged. Apps already marked for
            // uninstall in the registry are therefore handed to the uninstall controller before
            // any product list is built.
            UninstallDelayedApps();

            _appStoreRepo = new StoreAppsRepository();

            // The installed repository is passed first and the store repository second. How
            // entries from the two are combined is left to AppsRepositoryMergerByWeb.
            _allAppsRepository = new AllAppsRepository(new List<IAppRepository>() { _installedAppRepo, _appStoreRepo }, new AppsRepositoryMergerByWeb());


            _activationViewModel = new ActivationViewModel(_eventAggregator, _allAppsRepository);

            // The view passes a Type as the command parameter. Only the types that
            // SetCurrentViewModelByType handles change the page; any other type only updates
            // PreviousViewModel.
            ChangeViewCommand = new RelayCommand<Type>(SetCurrentViewModelByType);

            LicenseManagerCommand = new RelayCommand(OpenLicenseManager);

            OpenNewsfeedCommand = new RelayCommand(OpenNewsfeed);

            SubscribeToEvents();
        }

        /// <summary>
        /// Maps each event to one handler. Async handlers are wrapped in async lambdas, which Prism
        /// receives as void-returning delegates. The publisher therefore returns without waiting
        /// for the handler to finish, and exceptions not caught inside the handler do not reach the
        /// publisher.
        /// </summary>
        private void SubscribeToEvents()
        {
            _eventAggregator.GetEvent<OpenViewEvent>().Subscribe(SetCurrentViewModel);
            _eventAggregator.GetEvent<ErrorOccuredEvent>().Subscribe(ShowErrorMessage);
            _eventAggregator.GetEvent<ShowMessageEvent>().Subscribe(ShowMessage);
            _eventAggregator.GetEvent<StartActivationEvent>().Subscribe(async () => { await ActivateAndInstallAppsAsync(); });
            _eventAggregator.GetEvent<DeactivateEvent>().Subscribe(async () => { await DeactivateLicensesAsync(); });
            _eventAggregator.GetEvent<DownloadAndInstallSingleProductEvent>().Subscribe(async (appPackNameAndGuid) => { await DownloadAndInstallSingleProductAsync(appPackNameAndGuid); });
            _eventAggregator.GetEvent<StartTrialActivationEvent>().Subscribe(async () => { await GetTrialCodeAsync(); });
            // FreeToolRegistrationCancelledEvent and GoBackToAllAppsEvent both end in
            // LoadAppsViewModel, which shows the user's own products.
            _eventAggregator.GetEvent<FreeToolRegistrationCancelledEvent>().Subscribe(LoadAppsViewModel);
            _eventAggregator.GetEvent<RefreshActivationViewModelEvent>().Subscribe(RefreshActivationViewModel);
            _eventAggregator.GetEvent<StartFreeToolActivationEvent>().Subscribe(StartFreeToolActivation);
            _eventAggregator.GetEvent<StartUpdateEvent>().Subscribe(async (args) => { await UpdateProductsAsync(args); });
            _eventAggregator.GetEvent<AddToRecentlyUsedProductsEvent>().Subscribe(AddToRecentlyUsedProducts);
            // Triggers the deferred load. Handlers that use _appsViewModel, _appInstaller,
            // _appDownloader or _dockUpdateController depend on this event having been handled
            // first.
            _eventAggregator.GetEvent<StartupWindowLoadedEvent>().Subscribe(async () => { await LoadWithModalProgress(); });
            _eventAggregator.GetEvent<GoBackToAllAppsEvent>().Subscribe(LoadAppsViewModel);
            _eventAggregator.GetEvent<UninstallProductEvent>().Subscribe(async (args) => { await UninstallProduct(args); });
            _eventAggregator.GetEvent<UpdateDockSettingsEvent>().Subscribe(UpdateDockSettings);
            _eventAggregator.GetEvent<ActivationCancelledEvent>().Subscribe(ReloadInactiveProductViewModel);
            _eventAggregator.GetEvent<UninstallMultipleProductsEvent>().Subscribe(async (args) => { await UninstallMultipleProducts(args); });
            _eventAggregator.GetEvent<DownloadAndInstallMultipleProductsEvent>().Subscribe(async (args) => { await DownloadAndInstallMultipleProducts(args); });
            _eventAggregator.GetEvent<DockUpdateAvailableEvent>().Subscribe(ShowDockUpdateAvailable);
            _eventAggregator.GetEvent<DownloadAndInstallDockUpdate>().Subscribe(async () => { await UpdateDockToNewestVersion(); });
            _eventAggregator.GetEvent<OpenProductDetailsFromActivationEvent>().Subscribe(OpenProductInfoWindow);
            _eventAggregator.GetEvent<ReloadAllProductsEvent>().Subscribe(ReloadAllProducts);
            _eventAggregator.GetEvent<OpenSmartBrowserFreeEvent>().Subscribe(OpenSmartBrowserFree);
            _eventAggregator.GetEvent<ShowDockUpdateAvailableEvent>().Subscribe(ShowDockUpdateAvailableCritical);
            _eventAggregator.GetEvent<ShowWelcomeDataTestEvent>().Subscribe(ShowWelcomeWindow);
            _eventAggregator.GetEvent<LoadPreviousViewModelEvent>().Subscribe(LoadPreviousView);
            _eventAggregator.GetEvent<FreeToolActivationCompleteEvent>().Subscribe(OpenFreeTool);
            _eventAggregator.GetEvent<StartNlmManagementEvent>().Subscribe(OpenActivationView);
        }
        /// <summary>
        /// Switches to a new news feed page, saves the feed list, then checks for news on that same
        /// instance. NewsAvailable is read only after SaveNewsFeedList has run. Failures are
        /// logged, and any page already assigned stays. PreviousViewModel is not updated here.
        /// </summary>
        private void OpenNewsfeed(object obj)
        {
            try
            {
                NewsFeedViewModel newsModel = new NewsFeedViewModel(_eventAggregator, _newsFeedIdsProvider);

                CurrentViewModel = newsModel;

                newsModel.SaveNewsFeedList();

                newsModel.CheckIfNewsAvailable();

                NewsAvailable = newsModel.NewsAvailable;
            }
            catch (Exception ex)
            {
                LoggerInternal.WriteLine("Open news feed failure.", ex, LoggerInternal.LogMode.ErrorLog);
            }
        }
        /// <summary>
        /// Resets InternetConnectionService.WasChecked before the activation page refreshes.
        /// Refresh(null) and ManageLicenses prepare the page before it is shown. The current page
        /// is kept as PreviousViewModel so LoadPreviousView can return to it.
        /// </summary>
        private void OpenLicenseManager(object obj)
        {
            InternetConnectionService.WasChecked = false;

            _activationViewModel.Refresh(null);
            _activationViewModel.ManageLicenses();
            PreviousViewModel = CurrentViewModel;
            CurrentViewModel = _activationViewModel;
        }

        /// <summary>
        /// The whole load runs inside Task.Run, so the overlay and page properties are assigned
        /// from a thread-pool thread. HideModalContent runs only after LoadCurrentViewModel returns
        /// normally.
        /// </summary>
        private async Task LoadWithModalProgress()
        {
            await Task.Run(() => {

                // When the vendor value is "AGA", an intro screen overlay is shown instead of the
                // translated loading progress bar.
                if (ThemeManager.GetVendorValue() == "AGA")
                {
                    ModalContentModel = ModalContentUtilities.ShowLoadingIntroScreen();
                }
                else
                {

                    ShowProgress(MuiHelper.TranslateText("messageLoadingPleaseWait", "Loading, please wait..."));
                }

                LoadCurrentViewModel();
                HideModalContent();
            });
        }

        /// <summary>
        /// Builds what the event handlers depend on, in dependency order. Activation data loads
        /// first. The dock update controller must exist before AppsViewModel and the NeedsUpdate
        /// calculation use it. RecentProductsViewModel is built from the finished apps page. News
        /// is checked, and then the start page is chosen.
        /// </summary>
        private void LoadCurrentViewModel()
        {
            _activationViewModel.Load();

            _dockUpdateController = new DockUpdateController(_eventAggregator);

            _appInstaller = new AppInstaller(_eventAggregator, _registryController);
            _appDownloader = new AppDownloader(_eventAggregator);

            _appsViewModel = new AppsViewModel(_allAppsRepository, _eventAggregator, _revitEventsController, _revitToolbarController, _activationViewModel, _dockUpdateController, _dockLoadingSettingsProvider);
            // Example: if no product needs an update but DockUpdateAvailable is true, NeedsUpdate
            // is still true.
            NeedsUpdate = _appsViewModel.AllProducts.Any(a => a.NeedsUpdate()) || _dockUpdateController.DockUpdateAvailable;

            _recentProductsViewModel = new RecentProductsViewModel(_eventAggregator, _appsViewModel, _recentlyUsedAppsOrderProvider, _activationViewModel);

            CheckForNews();

            // Settings are loaded fresh here. This method only reads DockOpenFirstTime and does
            // not change it.
            DockLoadingSettings loadingSettings = _dockLoadingSettingsProvider.Load();

            if (ThemeManager.GetVendorValue() == "AGA")
            {
                // For the "AGA" vendor, a first open with a server connection shows the welcome
                // page. Otherwise, an available, critical and not skipped dock update shows the
                // update form of WelcomeViewModel. Otherwise the apps page is shown. Every other
                // vendor goes straight to the apps page.
                if (loadingSettings.DockOpenFirstTime && InternetConnectionService.ServerConnectionAvailable())
                {
                    CurrentViewModel = new WelcomeViewModel(new WelcomeDataRepository(), _eventAggregator, _dockLoadingSettingsProvider);
                }
                else if (_dockUpdateController.DockUpdateAvailable && _dockUpdateController.IsUpdateCritical && !_dockUpdateController.CriticalUpdateSkipped)
                {
                    CurrentViewModel = new WelcomeViewModel(_dockUpdateController, _eventAggregator);
                }
                else
                {
                    CurrentViewModel = _appsViewModel;
                }
            }
            else
            {
                CurrentViewModel = _appsViewModel;
            }
        }

        /// <summary>
        /// Uses a throwaway NewsFeedViewModel only to compute NewsAvailable. It does not save the
        /// list or change the page. A failure is logged and NewsAvailable keeps its earlier value.
        /// </summary>
        private void CheckForNews()
        {
            try
            {
                NewsFeedViewModel model = new NewsFeedViewModel(_eventAggregator, _newsFeedIdsProvider);

                model.CheckIfNewsAvailable();

                NewsAvailable = model.NewsAvailable;
            }
            catch(Exception ex)
            {
                LoggerInternal.WriteLine("Check for news failure.", ex, LoggerInternal.LogMode.ErrorLog);
            }
        }

        /// <summary>
        /// Handles OpenViewEvent. Without a product it falls back to type-based navigation, which
        /// also records PreviousViewModel. With a product it builds a fresh inactive-product or
        /// detail page. The product branches do not touch PreviousViewModel, and any other type
        /// combined with a product leaves the page unchanged.
        /// </summary>
        private void SetCurrentViewModel(OpenViewEventArgs args)
        {
            Type viewModelType = args.ViewModelType;
            ProductModel product = args.Pack;

            if (product == null)
            {
                SetCurrentViewModelByType(viewModelType);
            }
            else
            {
                if (viewModelType == typeof(InactiveProductViewModel))
                {
                    // A new InactiveProductViewModel is built on each call; the store repository
                    // is passed so it can read store data for the product.
                    CurrentViewModel = new InactiveProductViewModel(product, _dockUpdateController, _appStoreRepo, _eventAggregator, _activationViewModel);
                }
                else if (viewModelType == typeof(ProductDetailViewModel))
                {
                    ProductDetailViewModel detailsViewModel;

                    // Only a free product, or a group with at least one free and installed member,
                    // gets the loading-settings repository; all others pass null for it. Example:
                    // a paid pack holding one installed free app still takes this first branch.
                    if(product.IsFree() || product.Products.Any(p => p.IsFree() && p.IsInstalled()))
                    {
                        detailsViewModel = new ProductDetailViewModel(null, product, args.PackGroup, _installedAppRepo, _eventAggregator, _revitEventsController, _activationViewModel, _revitToolbarController, _recentProductsViewModel, _dockLoadingSettingsProvider);
                    }
                    else
                    {
                        detailsViewModel = new ProductDetailViewModel(null, product, args.PackGroup, _installedAppRepo, _eventAggregator, _revitEventsController, _activationViewModel, _revitToolbarController, _recentProductsViewModel, null);
                    }


                    // Opens the product info section right away when some app of the product is
                    // activated but the product as a whole is not installed.
                    if (product.IsAnyActivated() && !product.IsInstalled()) 
                    {
                        detailsViewModel.OpenProductInfo(null); //show product info if not installed
                    }
                    CurrentViewModel = detailsViewModel;
                }

            }
        }

        /// <summary>
        /// Records the current page as PreviousViewModel first, even for a type that matches no
        /// branch; in that case the page itself does not change. The apps and activation pages
        /// reuse their long-lived instances, while the updates, help and news pages are created
        /// anew on each call.
        /// </summary>
        private void SetCurrentViewModelByType(Type type)
        {
            PreviousViewModel = CurrentViewModel;

            if (type == typeof(AppsViewModel))
            {
                // DisplayAllProducts(null) resets the apps page to the full list before it is
                // shown again.
                _appsViewModel.DisplayAllProducts(null);
                CurrentViewModel = _appsViewModel;
            }
            else if (type == typeof(UpdatesViewModel))
            {
                CurrentViewModel = new UpdatesViewModel(_eventAggregator, _appsViewModel, _activationViewModel, _dockUpdateController);
            }
            else if (type == typeof(HelpAndSupportViewModel))
            {
                // Help needs every product name plus a translated "Other" entry, and the active
                // licenses. If a detail page is open, help is requested through
                // ShowHelpForProductEvent and that page stays. Otherwise a help-only
                // ProductDetailViewModel is created from the same data.
                List<string> productNames = _appsViewModel.AllProducts.Select(s => s.Name).ToList();
                productNames.Add(MuiHelper.TranslateText("problemDescriptionOther", "Other"));
                List<LicenseItemModel> activeLicenses = _activationViewModel.GetAllActiveLicenses();

                if (CurrentViewModel is ProductDetailViewModel)
                {
                     _eventAggregator.GetEvent<ShowHelpForProductEvent>().Publish(new ShowHelpForProductEventArgs() { ProductNameList = productNames, ActiveLicenses = activeLicenses });
                }
                else
                {
                    CurrentViewModel = new ProductDetailViewModel(_eventAggregator, productNames, activeLicenses, _recentProductsViewModel);
                }
            }
            else if (type == typeof(NewsFeedViewModel))
            {
                CurrentViewModel = new NewsFeedViewModel(_eventAggregator, _newsFeedIdsProvider);
            }
            else if (type == typeof(ActivationViewModel))
            {
                CurrentViewModel = _activationViewModel;
            }
        }

        /// <summary>
        /// While a critical dock update is pending, activation is replaced by the update overlay.
        /// Otherwise it activates with the key entered on the activation page and resolves the
        /// newly activated short names to products. It then downloads and installs them, reloads
        /// the product lists, and shows a message and chooses the next page. Any exception is
        /// logged and shown with its message.
        /// </summary>
        private async Task ActivateAndInstallAppsAsync()
        {
            try
            {
                if (_dockUpdateController.IsUpdateCritical)
                {
                    ShowDockUpdateAvailable();
                }
                else
                {
                    LoggerInternal.WriteLine("ActivateAndInstallApps invoked");

                    string message = "";
                    bool installationSuccess = false;

                    ShowProgress(MuiHelper.TranslateText("messageActivating", "Activating..."));

                    // The key is read before ActivateAppsAsync so that the same key is used
                    // afterwards to look up the products being activated.
                    string key = _activationViewModel.ActivationKey;

                    // An empty list means nothing was newly activated. Only a log line is written
                    // in that case, and no message overlay is set by this method.
                    List<string> newActivatedAppShortNames = await _activationViewModel.ActivateAppsAsync();

                    if (newActivatedAppShortNames.Count != 0)
                    {
                        #region check activated in repo
                        // Each product found for the key gets its activation status refreshed, and
                        // only then are duplicate products removed from the list.
                        List<ProductModel> activatedProducts = _activationViewModel.GetProductsBeingActivated(key, newActivatedAppShortNames);

                        foreach (var app in activatedProducts)
                        {
                            SetAppActivationStatus(app);
                        }

                        activatedProducts.RemoveDuplicateProducts();

                        if (activatedProducts.Count == 0) //in some cases manually with the key or key generation the web detection fails so we will ready only from the key
                        {
                            // In the fallback, each short name is looked up on its own and every
                            // matching app is wrapped by AppsViewModel into a single-app product.
                            // A name with no match adds nothing.
                            foreach (var activatedAppShortName in newActivatedAppShortNames)
                            {
                                List<AppModel> apps = _allAppsRepository.AllProducts.GetAppsByAppShortNames(new List<string>() { activatedAppShortName });

                                if (apps != null && apps.Count > 0)
                                {
                                    foreach (var app in apps)
                       
                                    {
                                        ProductModel product = _appsViewModel.CreateProductFromSingleApp(app);
                                        activatedProducts.Add(product);
                                    }
                                }
                            }
                        }

                        //add the apps that are not in the repo to the notifier that they have been activated
                        List<string> activatedAppsNotInRepo = newActivatedAppShortNames.FindAll(f => !_allAppsRepository.AllProducts.GetSingleApps(false).Any(a => a.AppShortNameInternal == f.ToLower()));

                        #endregion

                        // The names collected just above are short names with no single app in the
                        // merged repository, compared lower-cased against AppShortNameInternal.
                        // Example: activated "ABC" and "XYZ" with only abc known gives ["XYZ"]. If
                        // activatedProducts is empty, the message lists only those names. If both
                        // lists are empty, the message stays an empty string.
                        if (activatedProducts.Count != 0)
                        {

                            #region show sucess message
                            List<string> activatedProductNames = new List<string>();

                            activatedProducts.ForEach(n => activatedProductNames.Add(n.Name));

                            if (activatedAppsNotInRepo.Count != 0) //new server apps are added by their shortname and are not avaliable in the repo unless they are in the installation order folder (singleApps.Json)
                            {
                                activatedProductNames.AddRange(activatedAppsNotInRepo);
                            }
                            message = GenerateSucessFullActivationMessage(activatedProductNames);
                        }
                        else if (activatedAppsNotInRepo != null && activatedAppsNotInRepo.Count > 0)
                        {
                            message = GenerateSucessFullActivationMessage(activatedAppsNotInRepo);
                        }

                        #endregion

                        // A null result from DownloadMultipleProducts is treated as a cancelled
                        // download. Any non-null list, even an empty one, goes on to installation.
                        ModalContentModel = ModalContentUtilities.ShowDownloadProgressBar();

                        List<AppModel> downloadedApps = await _appDownloader.DownloadMultipleProducts(activatedProducts.ToList());

                        if (downloadedApps != null)//download successfull
                        {
                            ShowProgress(MuiHelper.TranslateText("messageInstalling", "Installing..."));

                            // Installation and ReloadAllProducts run on a background task.
                            // installationSuccess is set inside the task and read only after the
                            // await.
                            await Task.Run(() => {

                                if (_appInstaller.InstallMultipleProducts(activatedProducts) != null)
                                {
                                    installationSuccess = true;
                                    ReloadAllProducts();
                                }
                            });
                            // After an unsuccessful install the overlay is only hidden, so no
                            // message is shown.
                            if (installationSuccess)
                            {
                                ModalContentModel = ModalContentUtilities.ShowMessage(message);
                            }
                            else
                            {
                                HideModalContent();
                            }
                        }
                        else //cancel
                        {
                            // The cancel path refreshes activation data and the product lists
                            // before the overlay is hidden.
                            ShowProgress(MuiHelper.TranslateText("messageCancelling", "Cancelling..."));

                            await Task.Run(() => {
                                RefreshActivationViewModel();
                                ReloadAllProducts(); // for apps Label Doesnt Need Update 

                            });

                            HideModalContent();
                        }

                        // Only after a successful install. With exactly one product, it is looked
                        // up again after the reload: a root product is added to the recently used
                        // packs and opened in a detail page, anything else shows the apps page.
                        // With several products, the apps page is shown. If the lookup or page
                        // creation throws, the error is logged and the apps page is used.
                        if (activatedProducts.Count == 1 & installationSuccess)
                        {
                            try
                            {
                                ProductModel product = _appsViewModel.GetProductByName(activatedProducts[0].Guid, activatedProducts[0].Name);

                                if(product.IsRootProduct)
                                {
                                    _recentProductsViewModel.AddPackToRecentlyUsedPacks(product.Guid, product.Name);

                                    CurrentViewModel = new ProductDetailViewModel(null, product, null, _installedAppRepo, _eventAggregator, _revitEventsController, _activationViewModel, _revitToolbarController, _recentProductsViewModel, null);
                                }
                                else
                                {
                                    CurrentViewModel = _appsViewModel;
                                }
                                    
                            }
                            catch (Exception ex)
                            {
                                LoggerInternal.WriteLine(ex, LoggerInternal.LogMode.ErrorLog);
                                CurrentViewModel = _appsViewModel;
                            }
                        }
                        else if (activatedProducts.Count > 1 & installationSuccess)
                        {
                            CurrentViewModel = _appsViewModel;
                        }
                    }
                    else
                    {
                        LoggerInternal.WriteLine("MAIN: 0 features activated");
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerInternal.WriteLine(ex, LoggerInternal.LogMode.ErrorLog);

                ModalContentModel = ModalContentUtilities.ShowMessage(string.Format(MuiHelper.TranslateText("messageUnexpectedError", "Unexpected error occurred:\n{0}"), ex.Message));
            }
        }

        /// <summary>
        /// Joins the names with commas and no spaces, trims trailing commas, spaces and line
        /// breaks, and inserts the result into the translated template. Example: ["A","B"] gives
        /// "A,B", then "A,B successfully activated." with the default text. An empty list yields
        /// the template with an empty name.
        /// </summary>
        private string GenerateSucessFullActivationMessage(IEnumerable<string> activatedProducts)
        {
            var toolNames = string.Join(",", activatedProducts);
            toolNames = toolNames.TrimEnd('\r', '\n', ',', ' ');

            return "" + string.Format(MuiHelper.TranslateText("messageSuccessfullyActivated", "{0} successfully activated."), toolNames);
        }

        /// <summary>
        /// Resolves the product by guid and name from the apps page. A group for its features is
        /// then taken from the first repository product matching their short names, else from the
        /// event args, else the product itself. That group gets its activation status set. If the
        /// args carry a group and the product has none, the product's ProductGroups is set to just
        /// that group.
        /// </summary>
        private async Task DownloadAndInstallSingleProductAsync(DownloadAndInstallSingleProductEventArgs args)
        {
            ProductModel product = _appsViewModel.GetProductByName(args.ProductGuid, args.ProductName);
            ProductModel productGroup = _allAppsRepository.AllProducts.GetProductsByAppShortNames(product.Features.Select(s => s.AppShortName), false).FirstOrDefault();

            if (productGroup == null && args.ProductGroup != null)
            {
                productGroup = args.ProductGroup;
            }

            if (productGroup == null)
            {
                productGroup = product;
            }

            SetAppActivationStatus(productGroup);

            if (args.ProductGroup != null)
            {
                if (product.ProductGroups == null || product.ProductGroups?.Count == 0)
                {
                    product.ProductGroups = new List<ProductModel>() { args.ProductGroup };
                }
            }

            await DownloadAndInstallSingleProductInternalAsync(product);
        }
        /// <summary>
        /// Asks for confirmation first; answering no changes nothing. If any feature is not
        /// installed yet, the product is downloaded first and installed only when the download
        /// returns at least one app. If every feature is already installed, installation runs
        /// directly. Exceptions are shown in Windows Forms message boxes whose caption names the
        /// stage.
        /// </summary>
        private async Task DownloadAndInstallSingleProductInternalAsync(ProductModel product)
        {
            try
            {
                string message = string.Format(MuiHelper.TranslateText("messageDoYouWantToInstall", "Do you want to install {0}?"), product.Name);

                bool answer = await AskForForConfirmationAsync(message);
                List<AppModel> installedApps = new List<AppModel>();

                if (answer)
                {
                    bool installationSuccess = false;

                    // The download step is skipped only when every feature already reports
                    // IsInstalled.
                    if (!product.Features.All(a => a.IsInstalled()))
                    {
                        ModalContentModel = ModalContentUtilities.ShowDownloadProgressBar();
                        List < AppModel > downloadedApps = await _appDownloader.DownloadSingleProduct(product);

                        // A null or empty download leaves installationSuccess false, which leads
                        // to the "Installation error" overlay below.
                        if (downloadedApps != null && downloadedApps.Count != 0)
                        {
                            ShowProgress(MuiHelper.TranslateText("messageInstalling", "Installing..."));
                            await Task.Run(() => {
                                // The page switches to the apps view from inside the background
                                // task, before InstallProduct runs.
                                CurrentViewModel = _appsViewModel;
                                installedApps = _appInstaller.InstallProduct(product);

                                if (installedApps != null)
                                {
                                    installationSuccess = true;
                                    RefreshActivationViewModel();
                                    ReloadAllProducts();
                                }
                            });
                        }
                    }
                    else
                    {
                        ShowProgress(MuiHelper.TranslateText("messageInstalling", "Installing..."));
                        await Task.Run(() => {
                            try
                            {
                                installedApps = _appInstaller.InstallProduct(product);

                                if (installedApps != null)
                                {
                                    installationSuccess = true;
                                    RefreshActivationViewModel();
                                    ReloadAllProducts();
                                }
                            }
                            catch (Exception ex)
                            {
                                System.Windows.Forms.MessageBox.Show(ex.ToString(), "install task");
                            }
                     
                        });
                    }

                    // On success the message is shown, the apps page is selected, and each feature
                    // of the reloaded product is marked RecentlyInstalled. Installed apps that ask
                    // for a toolbar get one.
                    if (installationSuccess)
                    {
                        try
                        {
                            message = string.Format(MuiHelper.TranslateText("messageSucessfullyInstalled", "{0} was sucessfully installed."), product.Name);
                            ModalContentModel = ModalContentUtilities.ShowMessage(message);

                            // The product is fetched again after ReloadAllProducts. The
                            // RecentlyInstalled flags are therefore set on the reloaded instance's
                            // features, not on the one passed in.
                            ProductModel reloadedProduct = _appsViewModel.GetProductByName(product.Guid, product.Name);

                            CurrentViewModel = _appsViewModel;

                            foreach (AppModel app in reloadedProduct.Features)
                            {
                                app.RecentlyInstalled = true;

                                if (app.IsInstalled() && app.CreateRevitToolbar)
                                {
                                    try
                                    {
                                        // Toolbar failures are caught for each app separately, so
                                        // one failure does not stop the remaining apps.
                                        CreateToolbar(app);
                                    }
                                    catch (Exception)
                                    {

                                    }
                                }
                            }
                        }
                        catch(Exception ex)
                        {
                            System.Windows.Forms.MessageBox.Show(ex.ToString(), "after install success");
                        }

                    }
                    else
                    {
                        ShowErrorMessage(new ErrorOccuredEventArgs() { Message = "Installation error" });
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.ToString(), "Main install");
            }
        }

        #region Update
        /// <summary>
        /// Handles either a single ProductToUpdate or, when that is null, the ProductsToUpdate set;
        /// when both are null, nothing happens. Any failure ends in an untranslated "Unexpected
        /// error occurred." overlay.
        /// </summary>
        private async Task UpdateProductsAsync(StartUpdateEventArgs args)
        {
            if (args.ProductToUpdate != null)
            {
                ProductModel product = args.ProductToUpdate;

                // A single update reopens the product's detail page from the reloaded data, and
                // falls back to the apps page if building that page throws.
                bool installationSuccess = await UpdateProductInternalAsync(product);

                if (installationSuccess)
                {
                    string message = string.Format(MuiHelper.TranslateText("messageToolSucessfullyUpdated", "{0} was sucessfully updated.\n\nPlease restart Revit to start using the updated version."), product.Name);
                    ModalContentModel = ModalContentUtilities.ShowMessage(message);

                    ReloadAllProducts();

                    ProductModel reloadedProduct = _appsViewModel.GetProductByName(product.Guid, product.Name);

                    try
                    {
                        CurrentViewModel = new ProductDetailViewModel(null, reloadedProduct, null, _installedAppRepo, _eventAggregator, _revitEventsController, _activationViewModel, _revitToolbarController, _recentProductsViewModel, null);
                    }
                    catch (Exception)
                    {
                        CurrentViewModel = _appsViewModel;
                    }
                }
                else
                {
                    ModalContentModel = ModalContentUtilities.ShowMessage("Unexpected error occurred.");
                }
            }
            else if (args.ProductsToUpdate != null)
            {
                IEnumerable<ProductModel> products = args.ProductsToUpdate;
                string message = "";

                // Example: products A and B give "A was sucessfully updated." and "B was
                // sucessfully updated." with the default text, each followed by
                // Environment.NewLine. The apps page is then shown.
                bool installationSuccess = await UpdateMultipleProductsInternalAsync(products);

                if (installationSuccess)
                {
                    foreach (var product in products)
                    {
                        message = message + string.Format(MuiHelper.TranslateText("messageSuccessfullyUpdatedWithoutVersion", "{0} was sucessfully updated."), product.Name) + Environment.NewLine;
                    }
                    ModalContentModel = ModalContentUtilities.ShowMessage(message);

                    ReloadAllProducts();
                    CurrentViewModel = _appsViewModel;
                }
                else
                {
                    ModalContentModel = ModalContentUtilities.ShowMessage("Unexpected error occurred.");
                }
            }
        }
        /// <summary>
        /// Returns true only when the download returns a list and InstallProductUpdate reports as
        /// many apps as were downloaded. Before that, each feature that is activated or free and
        /// marked InstalledOnPcNeedsUpdate takes the VersionHash of the same-guid feature from the
        /// store product with the same name. Any exception shows its message and returns false.
        /// </summary>
        private async Task<bool> UpdateProductInternalAsync(ProductModel product)
        {
            try
            {
                bool result = false;

                List<ProductModel> allApps = _appStoreRepo.GetAllProducts().ToList();

                ProductModel productFromStore = allApps.Find(x => x.Name == product.Name);

                foreach (AppModel app in product.Features.Where(a => (a.IsAppActivated || a.AppCommerceType == AppCommercialType.Free) && a.AppInstallStatus == AppStoreStatus.InstalledOnPcNeedsUpdate))//activated apps aftter activation they still show update available on next compare
                {
                    // The store product is matched by name only, and each feature by guid. If
                    // either is not found, the exception that follows is caught below, and the
                    // method shows its message and returns false.
                    AppModel appFromStore = productFromStore.Features.Find(f => f.Guid == app.Guid);
                    app.VersionHash = appFromStore.VersionHash;
                }

                //fill the online activation status for app not in the app repo file (freetrialandlicense Json)
                SetAppActivationStatus(product);

                // A null download result skips installation and returns false without a further
                // overlay from this method.
                ModalContentModel = ModalContentUtilities.ShowDownloadProgressBar();

                List<AppModel> downloadedApps = await _appDownloader.DownloadSingleProduct(product);

                if (downloadedApps != null)//download successfull
                {
                    ShowProgress(MuiHelper.TranslateText("messageUpdating", "Updating..."));

                    await Task.Run(() =>
                    {
                        List<AppModel> updatedApps = _appInstaller.InstallProductUpdate(product);

                        // Example: 3 apps downloaded and 3 reported updated gives true; 2 reported
                        // updated gives false.
                        if (updatedApps != null && updatedApps.Count == downloadedApps.Count)
                        {
                            result = true;
                        }
                    });
                }

                return result;
            }
            catch (Exception ex)
            {
                ModalContentModel = ModalContentUtilities.ShowMessage(string.Format(MuiHelper.TranslateText("messageUnexpectedError", "Unexpected error occurred:\n{0}"), ex.Message));
                return false;
            }
        }
        /// <summary>
        /// Downloads product by product into one list with no repeated guids, then installs all the
        /// updates in one call. A product is downloaded only if it has an updatable feature not yet
        /// in that list. A null download result counts as a cancel and ends the loop, and the count
        /// check below then decides whether installation still runs.
        /// </summary>
        private async Task<bool> UpdateMultipleProductsInternalAsync(IEnumerable<ProductModel> products)
        {
            bool result = false;
            var downloadedApps = new List<AppModel>();

            ModalContentModel = ModalContentUtilities.ShowDownloadProgressBar();

            foreach (var product in products)
            {
                try
                {
                    // The store list is fetched again for each product. Here the match accepts
                    // either the same name or the same guid.
                    List<ProductModel> allApps = _appStoreRepo.GetAllProducts().ToList();
                    ProductModel productFromStore = allApps.Find(x => x.Name == product.Name || x.Guid == product.Guid);

                    foreach (AppModel app in product.Features.Where(a => (a.IsAppActivated || a.AppCommerceType == AppCommercialType.Free) && a.AppInstallStatus == AppStoreStatus.InstalledOnPcNeedsUpdate))
                    {
                        AppModel appFromStore = productFromStore.Features.Find(f => f.Guid == app.Guid);
                        app.VersionHash = appFromStore.VersionHash;
                    }

                    SetAppActivationStatus(product);

                    // Example: P1 and P2 both contain updatable app X. Once P1's download has
                    // added X, P2 is downloaded only if it has another updatable app that is not
                    // yet in the list.
                    if (!product.Features.Where(a => (a.IsAppActivated || a.AppCommerceType == AppCommercialType.Free) && a.AppInstallStatus == AppStoreStatus.InstalledOnPcNeedsUpdate).All(p => downloadedApps.Any(a => a.Guid == p.Guid)))
                    {
                        List<AppModel> downloadSuccessFromProduct = await _appDownloader.DownloadSingleProduct(product);

                        if (downloadSuccessFromProduct != null)
                        {
                            foreach (AppModel app in downloadSuccessFromProduct)
                            {
                                if (!downloadedApps.Any(a => a.Guid == app.Guid))
                                {
                                    downloadedApps.Add(app);
                                }
                            }
                        }
                        else // the download has been canceled
                        {
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure for any product shows which product failed and returns false at
                    // once; later products are not processed.
                    ModalContentModel = ModalContentUtilities.ShowMessage("Update download for " + product.Name + " failed. Error message: " + ex.Message);
                    return false;
                }
            }

            // The required set is the updatable features of all products, with repeated guids
            // removed so the first one is kept. Installation runs only when the downloaded count
            // equals this count.
            var appoToBeDownloaded = products.SelectMany(f => f.Features.Where(a => (a.IsAppActivated || a.AppCommerceType == AppCommercialType.Free) && a.AppInstallStatus == AppStoreStatus.InstalledOnPcNeedsUpdate)).GroupBy(x => x.Guid).Select(t => t.First()).ToList();

            if (downloadedApps.Count == appoToBeDownloaded.Count)
            {
                ShowProgress(MuiHelper.TranslateText("messageUpdating", "Updating..."));

                await Task.Run(() =>
                    {
                        List<AppModel> installedApps = _appInstaller.InstallMultipleProductUpdates(products);

                        // Success requires the installed and downloaded guid sets to match in both
                        // directions. A null result, or any extra or missing app, gives false.
                        if (installedApps != null && installedApps.All(a => downloadedApps.Any(t => a.Guid == t.Guid)) && downloadedApps.All(c => installedApps.Any(f => f.Guid == c.Guid)))
                        {
                            result = true;
                        }
                    }
                );
            }

            return result;
        }
        #endregion

        private void CreateToolbar(AppModel app)
        {
            _revitToolbarController.CreateToolbar(app);
        }

        private void HideToolbar(AppModel a)
        {
            _revitToolbarController.HideToolbar(a);
        }

        /// <summary>
        /// Only marks the app for uninstall in the registry through RegistryController. Any
        /// exception is discarded here. UninstallDelayedApps reads these marks when a MainViewModel
        /// is next constructed.
        /// </summary>
        private void UninstallApp(AppModel appToUninstall, ProductModel product)
        {
            try
            {
                _registryController.SetAppForUninstall(appToUninstall, product);
            }
            catch { }
        }

        /// <summary>
        /// Walks every feature of every installed product, with Distinct dropping repeated entries,
        /// and passes each one marked in the registry to UninstallAppController by guid. An
        /// exception ends the loop silently; apps not reached keep their marks.
        /// </summary>
        private void UninstallDelayedApps()
        {
            try
            {
                UninstallAppController controller = new UninstallAppController(_installedAppRepo, _eventAggregator);

                foreach (var app in _installedAppRepo.GetAllProducts().SelectMany(f => f.Features).Distinct())
                {
                    if (_registryController.IsAppSetForUninstall(app))
                    {
                        controller.UninstallApp(app.Guid);
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Uses the deactivation-styled yes/no overlay and completes with the answer read from that
        /// same overlay model.
        /// </summary>
        private async Task<bool> AskForForDeactivationConfirmationAsync(string msg)
        {
            ModalContentModel = ModalContentUtilities.ShowDeactivationMessage(msg);
            return await ModalContentUtilities.GetYesNoResult(ModalContentModel);
        }

        /// <summary>
        /// Deactivation needs a server connection; without one, the notice is shown both as an
        /// overlay and as a WPF message box. After the user confirms, it deactivates through the
        /// activation page and maps the deactivated short names to products. It refreshes statuses
        /// and the recently used list, and offers to uninstall installed products. The page then
        /// returns to the apps view.
        /// </summary>
        private async Task DeactivateLicensesAsync()
        {
            if (InternetConnectionService.ServerConnectionAvailable() == false)
            {
                string msg = MuiHelper.TranslateText("messageInternetRequiredForDeactivation", "Internet connection is required for license deactivation.");
                ModalContentModel = ModalContentUtilities.ShowMessage(msg);
                MessageBox.Show(msg, MuiHelper.TranslateText("captionFailed", "Failed"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            string deleteMessage = MuiHelper.TranslateText("messageDeleteLicense", "Are you sure you want to remove this license?");
            bool deleteLicensesAnswer = await AskForForDeactivationConfirmationAsync(deleteMessage);

            if (deleteLicensesAnswer == false)
                return;

            try
            {
                // If no feature was deactivated, nothing after this call changes: no message is
                // set and the page stays.
                List<string> deactivatedFeatures = _activationViewModel.Deactivate();

                if (deactivatedFeatures.Count > 0)
                {
                    List<ProductModel> deactivatedProducts = _allAppsRepository.AllProducts.GetProductsByAppShortNames(deactivatedFeatures, false);

                    deactivatedProducts.RemoveDuplicateProducts();

                    #region remove deactivated network license products that are part of a product group
                    // A product group is removed when another deactivated product lists it by name
                    // in its ProductGroups. Example: deactivating group G together with member M
                    // leaves only M, because M.ProductGroups contains G.
                    var deactivatedProductGroups = deactivatedProducts.Where(p =>
                                p.Type == ProductType.ProductGroup &&
                                deactivatedProducts.Where(a => a.ProductGroups.Any(g => g.Name == p.Name)).Any());

                    if (deactivatedProducts != null)
                    {
                        deactivatedProducts.RemoveAll(a => deactivatedProductGroups.Any(g => g.Name == a.Name));
                    }
                    #endregion

                    foreach (var product in deactivatedProducts)
                    {
                        SetAppActivationStatus(product);

                        _recentProductsViewModel.RemovePackFromRecentlyUsedPacks(product.Guid, product.Name);

                        // Each group of the product also gets its status refreshed. A group leaves
                        // the recently used list when it is neither activated nor installed, or
                        // when it is a network license that is not installed.
                        if (product.ProductGroups.Count != 0)
                        {
                            foreach (var productInGroup in product.ProductGroups)
                            {
                                SetAppActivationStatus(productInGroup);

                                if ((!productInGroup.IsAnyActivated() && !productInGroup.IsInstalled()) || (productInGroup.IsNetworkLicense() && !productInGroup.IsInstalled()))
                                {
                                    _recentProductsViewModel.RemovePackFromRecentlyUsedPacks(productInGroup.Guid, productInGroup.Name);
                                }
                            }
                        }
                    }

                    bool uninstall = false;
                    string message = "";

                    string productsToUninstallNames = "";
                    // Only installed deactivated products are offered for uninstall. Their names
                    // are joined with ", " and the trailing separator is trimmed. Example: A and B
                    // give "A, B".
                    List<ProductModel> productsToUninstall = deactivatedProducts.Where(p => p.IsInstalled()).ToList();

                    if (deactivatedProducts.Count != 0 && deactivatedProducts != null && productsToUninstall.Count != 0)
                    {
                        productsToUninstall.ForEach(s => productsToUninstallNames += s.Name + ", ");

                        productsToUninstallNames = productsToUninstallNames.TrimEnd('\r', '\n', ',', ' ');

                        message = string.Format(MuiHelper.TranslateText("messageDoYouWantToUninstall", "Do you want to uninstall")) + " " + productsToUninstallNames + "?";
                        uninstall = await AskForForConfirmationAsync(message);
                    }

                    List<AppModel> appsForUninstall = new List<AppModel>();
                    if (uninstall)
                    {
                        ShowProgress(MuiHelper.TranslateText("messageUninstalling", "Uninstalling..."));

                        // Inside the task, every installed app of each product is marked for
                        // uninstall. Each app guid is collected once, so its toolbar is hidden
                        // once after the task.
                        await Task.Run(() =>
                        {
                            foreach (var product in productsToUninstall)
                            {
                                foreach (AppModel app in product.Features)
                                {
                                    if (app.IsInstalled())
                                    {
                                        UninstallApp(app, product);

                                        if (!appsForUninstall.Any(c => c.Guid == app.Guid))
                                        {
                                            appsForUninstall.Add(app);
                                        }
                                    }
                                }
                            }

                            ReloadAllProducts();//refresh since uninstallation of an app new compare order

                            foreach (var product in productsToUninstall)
                            {   //uninstallation chnages the Name if network is used and its needed to remove from recently used products
                                ProductModel productToRemove = _allAppsRepository.GetProductByName(product.Guid, product.Name);
                                _recentProductsViewModel.RemovePackFromRecentlyUsedPacks(product.Guid, product.Name);

                                if (productToRemove.ProductGroups.Count != 0)
                                {
                                    foreach (var productInGroup in productToRemove.ProductGroups)
                                    {
                                        SetAppActivationStatus(productInGroup);

                                        if ((!productInGroup.IsAnyActivated() && !productInGroup.IsInstalled()) || (productInGroup.IsNetworkLicense() && !productInGroup.IsInstalled()))
                                        {
                                            _recentProductsViewModel.RemovePackFromRecentlyUsedPacks(productInGroup.Guid, productInGroup.Name);
                                        }
                                    }
                                }
                            }
                        });
                    }
                    
                    // When the user accepted the uninstall, the message lists the uninstalled
                    // names. Otherwise it reports that deactivation is complete.
                    if (uninstall)
                    {
                        message = string.Format(MuiHelper.TranslateText("messageToolUninstalledSuccessfully", "{0} uninstalled successfully.\n\nTo completely remove, restart Revit."), productsToUninstallNames);
                    }
                    else if (deactivatedFeatures.Count > 0)
                    {
                        message = string.Format(MuiHelper.TranslateText("messageDeactivationComplete", "Product deactivation complete."));
                    }
                    else
                    {
                        message = string.Format(MuiHelper.TranslateText("messageUnexpectedError", "Unexpected error occurred"));
                    }

                    // Toolbars are hidden here, on the calling side after the background task has
                    // finished, only for the apps collected during uninstall.
                    foreach (var a in appsForUninstall)
                    {
                        HideToolbar(a);
                    }

                    ModalContentModel = ModalContentUtilities.ShowMessage(message);
                    CurrentViewModel = _appsViewModel;

                }
            }
            catch (Exception ex)
            {
                LoggerInternal.WriteLine(ex, LoggerInternal.LogMode.ErrorLog);
                ModalContentModel = ModalContentUtilities.ShowMessage(string.Format(MuiHelper.TranslateText("messageUnexpectedError", "Unexpected error occurred:\n{0}"), ex.Message));
            }
        }

        /// <summary>
        /// While a critical dock update is pending, the update overlay is shown instead. Otherwise
        /// an empty progress overlay is shown, and it is hidden here only when SendTrialRequest
        /// returns true.
        /// </summary>
        private async Task GetTrialCodeAsync()
        {
            if (_dockUpdateController.IsUpdateCritical)
            {
                ShowDockUpdateAvailable();
            }
            else
            {
                ShowProgress(string.Empty);

                LoggerInternal.WriteLine("MAIN: Before sending trial request");

                if ((await _activationViewModel.SendTrialRequest()) == true)
                {
                    HideModalContent();
                }
            }
        }

        /// <summary>
        /// Shows a yes/no overlay and awaits the answer read from that same overlay model through
        /// GetYesNoResult.
        /// </summary>
        private async Task<bool> AskForForConfirmationAsync(string msg)
        {
            ModalContentModel = ModalContentUtilities.ShowYesNoMessage(msg);
            return await ModalContentUtilities.GetYesNoResult(ModalContentModel);
        }

        /// <summary>
        /// Reloads the apps page, hides the all-tools listing and switches to the user's own
        /// products before the page is shown.
        /// </summary>
        private void LoadAppsViewModel()
        {
            _appsViewModel.LoadAllAppsView();
            _appsViewModel.AllToolsVisible = false;
            _appsViewModel.ShowMyProducts(null);
            CurrentViewModel = _appsViewModel;
        }

        /// <summary>
        /// ShowErrorMessage and ShowMessage both place the event's text in a message overlay as it
        /// is.
        /// </summary>
        private void ShowErrorMessage(ErrorOccuredEventArgs args)
        {
            ModalContentModel = ModalContentUtilities.ShowMessage(args.Message);
        }

        private void ShowMessage(ShowMessageEventArgs args)
        {
            ModalContentModel = ModalContentUtilities.ShowMessage(args.Message);
        }

        /// <summary>
        /// Progress overlay with a waiting bar and the given text; GetTrialCodeAsync passes an
        /// empty string.
        /// </summary>
        private void ShowProgress(string message)
        {
            ModalContentModel = ModalContentUtilities.ShowProgressBarWaiting(message);
        }

        private void HideModalContent()
        {
            ModalContentModel = ModalContentUtilities.HideModalContent();
        }

        private void OpenActivationView()
        {
            PreviousViewModel = CurrentViewModel;
            CurrentViewModel = _activationViewModel;
        }

        /// <summary>
        /// Marks the free tool as opened in the loading settings and refreshes the license list. It
        /// then looks for a product to show: the first hard-coded guid and name, then the second,
        /// then the product from the event. The found product joins the recently used list and
        /// opens in a detail page. The "not found" message appears only when all three are null.
        /// </summary>
        private void OpenFreeTool(FreeToolActivationCompleteEventArgs obj)
        {
            SaveFreeToolActivationStatus(obj.ActivatedFreeTool);

            _activationViewModel.ManageLicenses();

            ProductModel freeToolProduct = _appsViewModel.GetProductByName("b91d7d7e-369e-4836-9d6a-5f6fc105159d", "T4R Apps");

            if(freeToolProduct == null)
            {
                freeToolProduct = _appsViewModel.GetProductByName("9E34ACA0-3892-489F-A634-9D6288DF1CE5", "T4R Free");
            }

            if (freeToolProduct == null)
            {
                freeToolProduct = obj.ActivatedFreeTool;
            }

            if (freeToolProduct != null)
            {
                _recentProductsViewModel.AddPackToRecentlyUsedPacks(freeToolProduct.Guid, freeToolProduct.Name);

                CurrentViewModel = new ProductDetailViewModel(null, freeToolProduct, null, _installedAppRepo, _eventAggregator, _revitEventsController, _activationViewModel, _revitToolbarController, _recentProductsViewModel, null);
            }
            else
            {
                ModalContentModel = ModalContentUtilities.ShowMessage(MuiHelper.TranslateText("messageCouldNotFindProduct", "Product was not found"));
            }
        }

        /// <summary>
        /// Loads the settings and clears the first-time flag that belongs to the product's exact
        /// name, out of three names. The settings are saved in every case, unchanged when no name
        /// matches.
        /// </summary>
        private void SaveFreeToolActivationStatus(ProductModel obj)
        {
            DockLoadingSettings dockLoadingSettings = _dockLoadingSettingsProvider.Load();

            if (obj.Name == "Smart Browser Freelance")
            {
                dockLoadingSettings.SmartBrowserFreeOpenFirstTime = false;
            }
            else if (obj.Name == "Smart Select")
            {
                dockLoadingSettings.SmartSelectFreeOpenFirstTime = false;
            }
            else if (obj.Name == "Cut Opening Free")
            {
                dockLoadingSettings.CutOpeningFreeOpenFirstTime = false;
            }

            _dockLoadingSettingsProvider.Save(dockLoadingSettings);
        }

        /// <summary>
        /// Decides where going back leads. If the current and previous pages have the same type,
        /// the apps page is shown. From the activation page, a previous detail page is rebuilt, an
        /// inactive product page is rebuilt for the same product, and any other page goes through
        /// type-based navigation. That navigation records the activation page as PreviousViewModel.
        /// From any other page, the apps page is shown.
        /// </summary>
        private void LoadPreviousView()
        {
            Type previousType = PreviousViewModel.GetType();

            if (CurrentViewModel.GetType() != previousType)
            {
                if (CurrentViewModel is ActivationViewModel && PreviousViewModel is ProductDetailViewModel)
                {
                    ProductDetailViewModel productDetailsViewModel = PreviousViewModel as ProductDetailViewModel;

                    // A detail page opened from the license list (see OpenProductInfoWindow) is
                    // not restored; the apps page is shown instead.
                    if(productDetailsViewModel.OpenedFromLicenseList)
                    {
                        CurrentViewModel = _appsViewModel;
                    }
                    else 
                    {
                        List<string> productNames = _appsViewModel.AllProducts.Select(s => s.Name).ToList();
                        productNames.Add(MuiHelper.TranslateText("problemDescriptionOther", "Other"));
                        List<LicenseItemModel> activeLicenses = _activationViewModel.GetAllActiveLicenses();


                        // A detail page without CurrentProduct is the help-only form and is
                        // rebuilt from fresh names and licenses. For a free product showing
                        // neither help nor product info, the page is rebuilt with the
                        // loading-settings repository. Otherwise the new page keeps ParentProduct
                        // and reopens help or product info, whichever was open.
                        if (productDetailsViewModel.CurrentProduct != null)
                        {
                            if (productDetailsViewModel.CurrentProduct.IsFree() && !(productDetailsViewModel.CurrentTemplate is HelpAndSupportViewModel) && !(productDetailsViewModel.ProductInfoVisible))
                            {
                                CurrentViewModel = new ProductDetailViewModel(null, productDetailsViewModel.CurrentProduct, null, _installedAppRepo, _eventAggregator, _revitEventsController, _activationViewModel, _revitToolbarController, _recentProductsViewModel, _dockLoadingSettingsProvider);
                            }
                            else
                            {
                                ProductDetailViewModel productDetailsViewModelToOpen = new ProductDetailViewModel(null, productDetailsViewModel.CurrentProduct, null, _installedAppRepo, _eventAggregator, _revitEventsController, _activationViewModel, _revitToolbarController, _recentProductsViewModel, null);
                                productDetailsViewModelToOpen.ParentProduct = productDetailsViewModel.ParentProduct;
                                CurrentViewModel = productDetailsViewModelToOpen;

                                if (productDetailsViewModel.CurrentTemplate is HelpAndSupportViewModel)
                                {
                                    _eventAggregator.GetEvent<ShowHelpForProductEvent>().Publish(new ShowHelpForProductEventArgs() { ProductNameList = productNames, ActiveLicenses = activeLicenses });
                                }

                                if (productDetailsViewModel.ProductInfoVisible)
                                {
                                    productDetailsViewModelToOpen.OpenProductInfo(null);
                                }
                            }
                        }
                        else
                        {
                            CurrentViewModel = new ProductDetailViewModel(_eventAggregator, productNames, activeLicenses, _recentProductsViewModel);
                        }
                    }
                }
                else
                {
                    if (CurrentViewModel is ActivationViewModel)
                    {
                        if (PreviousViewModel is InactiveProductViewModel)
                        {
                            var product = (PreviousViewModel as InactiveProductViewModel).CurrentProduct;
                            CurrentViewModel = new InactiveProductViewModel(product, _dockUpdateController, _appStoreRepo, _eventAggregator, _activationViewModel);
                        }
                        else
                        {
                            SetCurrentViewModelByType(previousType);
                        }
                    }
                    else
                    {
                        CurrentViewModel = _appsViewModel;
                    }
                }
            }
            else
            {
                CurrentViewModel = _appsViewModel;
            }
        }

        /// <summary>
        /// Shows the apps page behind the dock update overlay.
        /// </summary>
        private void ShowDockUpdateAvailableCritical()
        {
            CurrentViewModel = _appsViewModel;
            ShowDockUpdateAvailable();
        }

        private void ShowWelcomeWindow()
        {
            CurrentViewModel = new WelcomeViewModel(new WelcomeDataRepository(), _eventAggregator, _dockLoadingSettingsProvider);
        }

        /// <summary>
        /// Looks up one hard-coded product by guid and name and opens its detail page with the
        /// loading-settings repository.
        /// </summary>
        private void OpenSmartBrowserFree()
        {
            ProductModel smartBrowserProduct = _appsViewModel.GetProductByName("3B702C08-EC53-4BCF-B579-119BFDF44B93", "Smart Browser Freelance");

            CurrentViewModel = new ProductDetailViewModel(null, smartBrowserProduct, null, _installedAppRepo, _eventAggregator, _revitEventsController, _activationViewModel, _revitToolbarController, _recentProductsViewModel, _dockLoadingSettingsProvider);
        }

        /// <summary>
        /// License-only products are ignored. Any other product gets its activation status set and
        /// opens in a detail page bound to the license, with product info open.
        /// OpenedFromLicenseList is also set, so LoadPreviousView later sends the user to the apps
        /// page.
        /// </summary>
        private void OpenProductInfoWindow(OpenProductDetailsFromActivationEventArgs obj)
        {
            var product = obj.Product;

            if (product.Type != ProductType.LicenseOnly)
            {
                SetAppActivationStatus(product);

                ProductDetailViewModel productDetailsViewModel = 
                    new ProductDetailViewModel(obj.License, product, null, _installedAppRepo, _eventAggregator, _revitEventsController, _activationViewModel, _revitToolbarController, _recentProductsViewModel, null);
                productDetailsViewModel.OpenProductInfo(null);
                productDetailsViewModel.OpenedFromLicenseList = true;
                CurrentViewModel = productDetailsViewModel;
            }
        }

        #region update dock
        /// <summary>
        /// Downloads the installer from LatestDock.InstallerUrl. An empty location only hides the
        /// overlay. Installation runs on a background task, and only exit code 0 counts as success.
        /// Success shows the new version, switches to the apps page and clears DockUpdateAvailable.
        /// Any other code appears in the failure message, for example "Update failed. Failure code
        /// - 2".
        /// </summary>
        private async Task UpdateDockToNewestVersion()
        {
            ModalContentModel = ModalContentUtilities.ShowDownloadProgressBar();

            string installerLocation = await _dockUpdateController.DownloadDockUpdate(_dockUpdateController.LatestDock.InstallerUrl);

            if (installerLocation != string.Empty)
            {
                try
                {
                    ShowProgress(MuiHelper.TranslateText("messageInstalling", "Installing..."));

                    bool installationSuccessful = false;
                    int installCompletionCode = 0;

                    await Task.Run(() => {
                        installCompletionCode = _dockUpdateController.InstallDockUpdate(installerLocation);
                        if (installCompletionCode == 0)
                        {
                            installationSuccessful = true;
                        }
                    });

                    if (installationSuccessful)
                    {
                        CurrentViewModel = _appsViewModel;
                        string message = string.Format(MuiHelper.TranslateText("messageDockUpdatedToVersion", "TOOLS 4 BIM Dock Updated to version - {0}"), _dockUpdateController.LatestDock.Version)
                            + "\n\n" + MuiHelper.TranslateText("messageRestartRevitToCompleUpdate", "Restart Revit to start using the updated version.");
                        ModalContentModel = ModalContentUtilities.ShowMessage(message);
                        _dockUpdateController.DockUpdateAvailable = false;
                    }
                    else
                    {
                        ModalContentModel = ModalContentUtilities.ShowMessage(string.Format(MuiHelper.TranslateText("messageUpdateFailedCode", "Update failed. Failure code - {0}"), installCompletionCode.ToString()));
                    }
                }
                catch (Exception ex)
                {
                    ModalContentModel = ModalContentUtilities.ShowMessage(string.Format(MuiHelper.TranslateText("messageUnexpectedError", "Unexpected error occurred:\n{0}"), ex.Message));
                }
            }
            else
            {
                HideModalContent();
            }
        }

        /// <summary>
        /// Passes IsUpdateCritical to the overlay builder. It is called both for
        /// DockUpdateAvailableEvent and when activation or trial requests are blocked by a critical
        /// update.
        /// </summary>
        private void ShowDockUpdateAvailable()
        {
            ModalContentModel = ModalContentUtilities.ShowDockUpdateMessage(_dockUpdateController.IsUpdateCritical);
        }
        #endregion


        /// <summary>
        /// Same download, install and cancel shape as the activation flow, applied to the products
        /// in the event. On success, every feature of the passed products is marked
        /// RecentlyInstalled, requested toolbars are created, and a fixed untranslated message is
        /// shown.
        /// </summary>
        private async Task DownloadAndInstallMultipleProducts(DownloadAndInstallMultipleProductsEventArgs args)
        {
            var products = args.ProductsToInstall;
            bool installationSuccess = false;

            ModalContentModel = ModalContentUtilities.ShowDownloadProgressBar();

            List<AppModel> downloadedApps = await _appDownloader.DownloadMultipleProducts(products.ToList());

            if (downloadedApps != null)
            {
                ShowProgress(MuiHelper.TranslateText("messageInstalling", "Installing..."));

                await Task.Run(() => {

                    CurrentViewModel = _appsViewModel;

                    if (_appInstaller.InstallMultipleProducts(products) != null)
                    {
                        installationSuccess = true;
                        ReloadAllProducts();
                    }
                });
                if (installationSuccess)
                {
                    foreach (var product in products)
                    {
                        foreach (AppModel app in product.Features)
                        {
                            app.RecentlyInstalled = true;

                            if (app.IsInstalled() && app.CreateRevitToolbar)
                            {
                                try
                                {
                                    CreateToolbar(app);
                                }
                                catch (Exception)
                                {

                                }
                            }
                        }
                    }
                    ModalContentModel = ModalContentUtilities.ShowMessage("Installation sucessfull!");

                }
                else
                {
                    HideModalContent();
                }
            }
            else
            {
                ShowProgress(MuiHelper.TranslateText("messageCancelling", "Cancelling..."));

                await Task.Run(() => {
                    RefreshActivationViewModel();
                    ReloadAllProducts(); // for apps Label Doesnt Need Update 

                });

                HideModalContent();
            }

            // Exactly one successfully installed product opens a detail page built from the
            // event's own instance, not a reloaded one. Every other outcome, including cancel and
            // failure, ends on the apps page.
            if (products.Count == 1 & installationSuccess)
            {
                try
                {
                    CurrentViewModel = new ProductDetailViewModel(null, products[0], null, _installedAppRepo, _eventAggregator, _revitEventsController, _activationViewModel, _revitToolbarController, _recentProductsViewModel, null);
                }
                catch (Exception)
                {
                    CurrentViewModel = _appsViewModel;
                }
            }
            else
            {
                CurrentViewModel = _appsViewModel;
            }
        }

        /// <summary>
        /// After one confirmation for all selected products, it hides the toolbar of every feature
        /// and marks the installed ones for uninstall in the registry. It then reloads and removes
        /// each product, and its qualifying groups, from the recently used list. All of this runs
        /// on the calling thread, unlike the uninstall in DeactivateLicensesAsync.
        /// </summary>
        private async Task UninstallMultipleProducts(UninstallMultipleProductsEventArgs args)
        {
            var products = args.ProductsToUninstall;

            string message = MuiHelper.TranslateText("messageDoYouWantToUninstall", "Do you want to uninstall") + " " + MuiHelper.TranslateText("labelSelectedItems", "selected items") + "?";
            bool uninstall = await AskForForConfirmationAsync(message);

            if (uninstall)
            {
                ShowProgress(MuiHelper.TranslateText("messageUninstalling", "Uninstalling..."));

                foreach (ProductModel product in products)
                {
                    foreach (AppModel app in product.Features)
                    {
                        HideToolbar(app);

                        if (app.IsInstalled())
                        {
                            UninstallApp(app, product);
                        }
                    }
                }

                ReloadAllProducts();//refresh since uninstallation of an app new compare order

                foreach (ProductModel productFake in products)
                {
                    _recentProductsViewModel.RemovePackFromRecentlyUsedPacks(productFake.Guid, productFake.Name);
                    // Group membership is read from the product as found in the reloaded
                    // repository, not from the instance in the event args.
                    ProductModel product = _allAppsRepository.GetProductByName(productFake.Guid, productFake.Name);

                    if (product.ProductGroups.Count != 0)
                    {
                        foreach (var productInGroup in product.ProductGroups)
                        {
                            if ((!productInGroup.IsAnyActivated() && !productInGroup.IsInstalled()) || (productInGroup.IsNetworkLicense() && !productInGroup.IsInstalled()))
                            {
                                _recentProductsViewModel.RemovePackFromRecentlyUsedPacks(productInGroup.Guid, productInGroup.Name);
                            }
                        }
                    }
                }
     
                CurrentViewModel = _appsViewModel;
                // The template gets an empty argument, so any placeholder in a translation is
                // replaced by nothing.
                message = string.Format(MuiHelper.TranslateText("messageToolsUninstalledSuccessfully", "Selected tools were uninstalled successfully.\n\nTo completely remove, restart Revit."), "");

                ModalContentModel = ModalContentUtilities.ShowMessage(message);
            }
        }

        /// <summary>
        /// After activation is cancelled: an inactive product page is rebuilt for the same product,
        /// the activation page reloads its license list in place, and any other page is replaced by
        /// the apps page.
        /// </summary>
        private void ReloadInactiveProductViewModel()
        {
            if (CurrentViewModel is InactiveProductViewModel)
            {
                var product = (CurrentViewModel as InactiveProductViewModel).CurrentProduct;
                CurrentViewModel = new InactiveProductViewModel(product, _dockUpdateController, _appStoreRepo, _eventAggregator, _activationViewModel);
            }
            else if (CurrentViewModel is ActivationViewModel)
            {
                _activationViewModel.ManageLicenses();
            }
            else
            {
                CurrentViewModel = _appsViewModel; 
            }
        }

        /// <summary>
        /// Writes the dock options to the registry through the static
        /// OptionsController.WriteOptionsToRegister.
        /// </summary>
        private void UpdateDockSettings()
        {
            OptionsController.WriteOptionsToRegister();
        }

        /// <summary>
        /// Single-product form of UninstallMultipleProducts, with the product's name in both the
        /// confirmation and the result message.
        /// </summary>
        private async Task UninstallProduct(UninstallProductEventArgs args)
        {
            var product = args.Product;

            string message = MuiHelper.TranslateText("messageDoYouWantToUninstall", "Do you want to uninstall") + " " + product.Name + "?";
            bool uninstall = await AskForForConfirmationAsync(message);

            if (uninstall)
            {
                ShowProgress(MuiHelper.TranslateText("messageUninstalling", "Uninstalling..."));

                foreach (AppModel app in product.Features)
                {
                    HideToolbar(app);

                    if (app.IsInstalled())
                    {
                        UninstallApp(app, product);
                    }
                }

                ReloadAllProducts();

                _recentProductsViewModel.RemovePackFromRecentlyUsedPacks(product.Guid, product.Name);

                // The product is looked up again after ReloadAllProducts, and its groups are
                // checked with the same activation and network-license rule used during
                // deactivation.
                ProductModel productInAppsVM = _allAppsRepository.GetProductByName(product.Guid, product.Name);

                if(productInAppsVM.ProductGroups.Count != 0)
                {
                    foreach(var productInGroup in productInAppsVM.ProductGroups)
                    {
                        if ((!productInGroup.IsAnyActivated() && !productInGroup.IsInstalled()) || (productInGroup.IsNetworkLicense() && !productInGroup.IsInstalled()))
                        {
                            _recentProductsViewModel.RemovePackFromRecentlyUsedPacks(productInGroup.Guid, productInGroup.Name);
                        }
                    }
                }


 
                CurrentViewModel = _appsViewModel;
                message = string.Format(MuiHelper.TranslateText("messageToolUninstalledSuccessfully", "{0} was uninstalled successfully.\n\nTo completely remove, restart Revit."), product.Name);

                ModalContentModel = ModalContentUtilities.ShowMessage(message);
            }
        }

        private void AddToRecentlyUsedProducts(AddToRecentlyUsedProductsEventArgs args)
        {
            _recentProductsViewModel.AddPackToRecentlyUsedPacks(args.ProductGuid, args.ProductName);
        }

        /// <summary>
        /// Refresh(null) reloads activation data; it is called after installs and cancelled
        /// downloads, next to ReloadAllProducts.
        /// </summary>
        private void RefreshActivationViewModel()
        {
            _activationViewModel.Refresh(null);
        }

        private void StartFreeToolActivation(StartFreeToolActivationEventArgs args)
        {
            _activationViewModel.StartFreeToolRegistration(args);
        }
        /// <summary>
        /// Reloads the merged repository before the apps view is rebuilt, then recomputes
        /// NeedsUpdate. A new RecentProductsViewModel is built from the reloaded apps page; pages
        /// created before the reload still hold the earlier instance.
        /// </summary>
        private void ReloadAllProducts()
        {
            _allAppsRepository.Reload();
            _appsViewModel.LoadAllAppsView();

            NeedsUpdate = _appsViewModel.AllProducts.Any(a => a.NeedsUpdate()) || _dockUpdateController.DockUpdateAvailable;
            _recentProductsViewModel = new RecentProductsViewModel(_eventAggregator, _appsViewModel, _recentlyUsedAppsOrderProvider, _activationViewModel);
        }

        /// <summary>
        /// All activation status updates in this class go through the activation page's
        /// SetAppActivationStatus.
        /// </summary>
        private void SetAppActivationStatus(ProductModel product)
        {
            _activationViewModel.SetAppActivationStatus(product);
        }
    }
}
