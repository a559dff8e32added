/*
 * Drives the Dock's view models end to end. Each test starts the Dock through
 * DockApplication.OnStartup with a new UI application and takes its main view model and event
 * aggregator. It then publishes the Prism events the views would publish. Results are read from
 * the current view model, the modal content, the registry and the JSON settings files. Products
 * are looked up by name in the apps view's list, so they come from the catalogue the shared store
 * fixture serves. Helpers poll, because loading, installing and messages complete after Publish
 * returns. The tests share that store folder and the current user's registry, so several of them
 * clear or restore what they depend on, as D3 and D4 do.
 */
using Ac.Dock.AppRemover.Model;
using Autodesk.Revit.UI;
using FenleTra.MsiAppInstaller;
using FenleTra.MsiAppInstaller.Controllers;
using FenleTra.MsiAppInstaller.Models;
using FenleTra.T4RDock.Activation;
using FenleTra.T4RDock.Data.DataProviders;
using FenleTra.T4RDock.Events;
using FenleTra.T4RDock.Models;
using FenleTra.T4RDock.Models.Constants;
using FenleTra.T4RDock.Repositories;
using FenleTra.T4RDock.Services;
using FenleTra.T4RDock.Services.Utils;
using FenleTra.T4RDock.UI;
using FenleTra.T4RDock.UI.ViewModels;
using Microsoft.Win32;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace FenleTra.T4RDock.Tests
{
    /// <summary>The Dock (D1 to D14), started as Revit starts it, against the store stand-in; its views' events published as the views publish them.</summary>
    [Collection("Store")]
    public class DockTests
    {
        /// <summary>
        /// Registry guids of the tools the tests install and check; Select and Browser are features
        /// of one group and go together when that group is uninstalled (D1, D5).
        /// </summary>
        private const string Select = "a3000000-0000-4000-8000-000000000001", Browser = "a3000000-0000-4000-8000-000000000002", Walls = "a2000000-0000-4000-8000-000000000003";
        private readonly StoreFixture _store;
        /// <summary>
        /// Set by StartDock and replaced on each call, so after a restart they point at the new
        /// Dock's models; a ProductModel taken before the restart belongs to the old list.
        /// </summary>
        private MainViewModel _main;
        private AppsViewModel _apps;
        private IEventAggregator _events;

        public DockTests(StoreFixture store)
        {
            _store = store;
        }

        /// <summary>Starts the Dock in a new Revit session, and publishes what its page publishes when it has loaded.</summary>
        private void StartDock()
        {
            // Clearing the static store and the ribbon tabs first makes each call act as a new
            // Revit session instead of building on an earlier start; D3's Single over the tabs
            // relies on this start's tabs being the only ones.
            RepositoryOptionProvider.AppsStore = null;
            Autodesk.Windows.ComponentManager.Ribbon.Tabs.Clear();
            new DockApplication().OnStartup(new UIControlledApplication());
            _main = DockApplication.MainViewModel;
            _events = DockApplication.EventAggregator;
            // Publishing the loaded event is what the page does, after which loading runs; the
            // wait treats loading as finished once the apps view is current and no modal is open.
            _events.GetEvent<StartupWindowLoadedEvent>().Publish();
            WaitFor(() => _main.CurrentViewModel is AppsViewModel && !_main.ModalContentModel.IsVisible);
            _apps = (AppsViewModel)_main.CurrentViewModel;
        }

        private static void WaitFor(Func<bool> condition)
        {
            // Polls every 50 ms up to 300 times, about 15 seconds, then asserts once more, so a
            // condition that never holds fails the test rather than hanging it.
            for (int i = 0; i < 300 && !condition(); i++) Thread.Sleep(50);
            Assert.True(condition());
        }

        private static void Uninstalled(params string[] guids)
        {
            // Passing false makes a missing key no error, so this clears keys whether or not they
            // exist; installed files on disk are left alone.
            foreach (var guid in guids) Registry.CurrentUser.DeleteSubKeyTree(RegistyConstants.PathToKeys + "\\" + guid, false);
        }


        /// <summary>
        /// Matches names in the apps view's list exactly; First throws when no product has the
        /// name.
        /// </summary>
        private ProductModel Product(string name) => _apps.AllProducts.First(p => p.Name == name);

        private ActivationViewModel Activation()
        {
            _main.ChangeViewCommand.Execute(typeof(ActivationViewModel));
            return (ActivationViewModel)_main.CurrentViewModel;
        }

        private void Answer(bool yes)
        {
            // The single install and the uninstall events ask first, and nothing happens until one
            // of these two commands runs (D3).
            WaitFor(() => _main.ModalContentModel.ContentType == ModalContentType.YesNo);
            (yes ? _main.ModalContentModel.YesCommand : _main.ModalContentModel.NoCommand).Execute(null);
        }

        private string Message()
        {
            WaitFor(() => _main.ModalContentModel.ContentType == ModalContentType.Message);
            return _main.ModalContentModel.Message;
        }

        private void InstallWithTheDock(params string[] products)
        {
            // The multiple-products event asks no question; its success text is compared exactly.
            _events.GetEvent<DownloadAndInstallMultipleProductsEvent>().Publish(new DownloadAndInstallMultipleProductsEventArgs { ProductsToInstall = products.Select(Product).ToList() });
            Assert.Equal("Installation sucessfull!", Message());
        }

        [Fact]
        public void D1_Load_MergesInstalledAndStoreProducts_WithUpdateAndNewsFlags()
        {
            // Removing the stored news ids makes both news items unread, so NewsAvailable must be
            // true.
            File.Delete(ApplicationDataUtils.GetFileFullPath("NewsFeedIdProvider.json", FileExistsAction.None));
            var local = Guid.NewGuid().ToString();
            var registry = new RegistryController();
            registry.RegisterApp(new AppModel { Guid = Browser, Name = "Smart Browser", Version = "21.1.0.0", RevitVersion = "2021", AppConfigLocation = TestTools.NewFolder() }, "Select Tools", new List<string>());
            registry.RegisterApp(new AppModel { Guid = local, Name = "Local Tool", Version = "1.0.0.0", RevitVersion = "2021", AppConfigLocation = TestTools.NewFolder() }, "Local Tool", new List<string>());

            StartDock();

            // The registered feature is matched to its store product, and with equal versions it
            // counts as the latest.
            Assert.Equal(AppStoreStatus.InstalledOnPcLatest, Product("Select Tools").Features.Single(a => a.Guid == Browser).AppInstallStatus);
            Assert.Contains(Product("T4R Apps").Products, p => p.Name == "Sheet Tools");
            // A tool unknown to the store still shows, as a product of its own with that single
            // feature.
            Assert.Equal(local, Product("Local Tool").Features.Single().Guid);
            Assert.True(_main.NeedsUpdate);
            Assert.True(_main.NewsAvailable);
            // Removes both registrations so later tests start without them.
            Uninstalled(Browser, local);
        }

        [Fact]
        public void D2_ViewsSwitch_AndGoBackToThePreviousOne()
        {
            StartDock();
            _main.ChangeViewCommand.Execute(typeof(UpdatesViewModel));
            Assert.IsType<UpdatesViewModel>(_main.CurrentViewModel);
            _main.ChangeViewCommand.Execute(typeof(HelpAndSupportViewModel));
            // Help and support has no view of its own: it appears as the template of a product
            // detail view, which lists the product names.
            Assert.Contains("Curtain Walls", Assert.IsType<HelpAndSupportViewModel>(((ProductDetailViewModel)_main.CurrentViewModel).CurrentTemplate).ProductNameList);
            _main.ChangeViewCommand.Execute(typeof(NewsFeedViewModel));
            Assert.IsType<NewsFeedViewModel>(_main.CurrentViewModel);
            Activation();
            // Going back from the activation view returns to the news feed, the view shown before
            // it.
            _events.GetEvent<LoadPreviousViewModelEvent>().Publish();
            Assert.IsType<NewsFeedViewModel>(_main.CurrentViewModel);
            _main.ChangeViewCommand.Execute(typeof(AppsViewModel));
            var sheets = Product("Sheet Tools");
            // Opening a view with a Pack hands that same ProductModel instance to the new view, as
            // Assert.Same checks.
            _events.GetEvent<OpenViewEvent>().Publish(new OpenViewEventArgs { ViewModelType = typeof(InactiveProductViewModel), Pack = sheets });
            Assert.Same(sheets, ((InactiveProductViewModel)_main.CurrentViewModel).CurrentProduct);
            _events.GetEvent<OpenViewEvent>().Publish(new OpenViewEventArgs { ViewModelType = typeof(ProductDetailViewModel), Pack = sheets });
            Assert.Same(sheets, ((ProductDetailViewModel)_main.CurrentViewModel).CurrentProduct);
        }

        [Fact]
        public void D3_InstallOneProduct_ThenTwo_AfterTheirConfirmation()
        {
            // Starts with no registry keys for the three tools, so the group counts as not
            // installed.
            Uninstalled(Select, Browser, Walls);
            StartDock();
            var select = Product("Select Tools");
            var args = new DownloadAndInstallSingleProductEventArgs { ProductGuid = select.Guid, ProductName = select.Name };
            _events.GetEvent<DownloadAndInstallSingleProductEvent>().Publish(args);
            // Answering no closes the modal and installs nothing, so Select has no key.
            Answer(false);
            Assert.False(_main.ModalContentModel.IsVisible);
            Assert.Null(TestTools.AppKey(Select));

            // The same arguments published again ask again, and this time yes installs the tool
            // and writes its registry key.
            _events.GetEvent<DownloadAndInstallSingleProductEvent>().Publish(args);
            Answer(true);
            Assert.Equal("Successfully installed", Message());
            Assert.Equal("Smart Select", TestTools.AppKey(Select).GetValue("AppName"));
            // The install also puts the group's browser feature on the ribbon tab as a visible
            // panel.
            Assert.Contains(Autodesk.Windows.ComponentManager.Ribbon.Tabs.Single(t => t.Id == "TOOLS 4 BIM").Panels, p => p.Source.Title == "Smart Browser" && p.IsVisible);

            // Removing only Select's key and restarting makes the group installable again, this
            // time through the multiple-products path.
            Uninstalled(Select);
            StartDock();
            InstallWithTheDock("Select Tools", "Curtain Walls");
            // The tool's files sit in the folder its registry key names under AppConfiguration.
            Assert.True(File.Exists(Path.Combine((string)TestTools.AppKey(Walls).GetValue("AppConfiguration"), "Tool.dll")));
            Assert.NotNull(TestTools.AppKey(Select));
        }

        [Fact]
        public void D4_UpdateOneProduct_ThenSeveral_AfterTheCatalogueGetsNewerVersions()
        {
            // The test edits the shared catalogue, so the original text is kept and written back
            // in finally, with 21.1.0 installers rebuilt; other tests and I5 expect version 21.1.
            var catalogue = Path.Combine(_store.Folder, "products.json");
            var original = File.ReadAllText(catalogue);
            try
            {
                StartDock();
                InstallWithTheDock("Select Tools", "Curtain Walls");
                File.WriteAllText(catalogue, original.Replace("\"Version\": \"21.1.0.0\"", "\"Version\": \"21.2.0.0\""));
                foreach (var app in StoreFixture.Apps.Select(a => a.Split(':')))
                    _store.BuildInstaller(app[0], app[1], app[2], "21.2.0");

                // A new start reads the changed catalogue, so tools installed at 21.1 now need an
                // update.
                StartDock();
                Assert.True(_main.NeedsUpdate);
                _events.GetEvent<StartUpdateEvent>().Publish(new StartUpdateEventArgs { ProductToUpdate = Product("Curtain Walls") });
                Assert.Equal("Sucessfully installed", Message());
                // The single update reinstalls into a folder named after the new version, for
                // example the tool's name followed by 21.2.0 inside AppConfiguration.
                Assert.Contains(Path.Combine("Curtain Walls", "21.2.0"), (string)TestTools.AppKey(Walls).GetValue("AppConfiguration"));
                // After a single update the Dock moves to a product detail view; waiting for it
                // lets that update finish before the multiple update starts.
                WaitFor(() => _main.CurrentViewModel is ProductDetailViewModel);

                // ProductsToUpdate updates several products at once and reports with a different
                // message, so only its prefix is checked.
                _events.GetEvent<StartUpdateEvent>().Publish(new StartUpdateEventArgs { ProductsToUpdate = new List<ProductModel> { Product("Select Tools"), Product("Curtain Walls") } });
                Assert.StartsWith("Successfully updated app", Message());
                Assert.Contains(Path.Combine("Smart Browser", "21.2.0"), (string)TestTools.AppKey(Browser).GetValue("AppConfiguration"));
            }
            finally
            {
                File.WriteAllText(catalogue, original);
                foreach (var app in StoreFixture.Apps.Select(a => a.Split(':')))
                    _store.BuildInstaller(app[0], app[1], app[2], "21.1.0");
            }
        }

        [Fact]
        public void D5_UninstallOneProduct_ThenSeveral_AtTheNextStart()
        {
            StartDock();
            InstallWithTheDock("Select Tools", "Curtain Walls");
            var wallsFolder = (string)TestTools.AppKey(Walls).GetValue("AppConfiguration");
            // Uninstalling only marks the key UninstallOnNextStart and leaves the files in place,
            // as the next asserts check.
            _events.GetEvent<UninstallProductEvent>().Publish(new UninstallProductEventArgs { Product = Product("Curtain Walls") });
            Answer(true);
            Assert.Equal("Tool uninstalled successfully", Message());
            Assert.Equal("True", TestTools.AppKey(Walls).GetValue("UninstallOnNextStart"));
            Assert.True(File.Exists(Path.Combine(wallsFolder, "Tool.dll")));

            // The next start carries out the marked removal, so the key and the files are gone.
            StartDock();
            Assert.Null(TestTools.AppKey(Walls));
            Assert.False(File.Exists(Path.Combine(wallsFolder, "Tool.dll")));

            // Uninstalling the group removes the keys of both its features by the following start.
            _events.GetEvent<UninstallMultipleProductsEvent>().Publish(new UninstallMultipleProductsEventArgs { ProductsToUninstall = new List<ProductModel> { Product("Select Tools") } });
            Answer(true);
            Assert.StartsWith("Selected tools were uninstalled successfully", Message());
            StartDock();
            Assert.Null(TestTools.AppKey(Select));
            Assert.Null(TestTools.AppKey(Browser));
        }

        [Fact]
        public void D6_ActivateAndInstall_IsRefused()
        {
            StartDock();
            Activation().ActivationKey = "AAAAA-BBBBB-CCCCC-DDDDD-EEEEE";
            // The store server answers every licence request with success 0, so activation must
            // end in the refusal message.
            _events.GetEvent<StartActivationEvent>().Publish();
            Assert.StartsWith("The licence server refused activation", Message());
        }

        [Fact]
        public void D8_TrialRequest_FreeToolRegistration_AndItsCompletion()
        {
            StartDock();
            Activation().StartTrial("Sheet Tools", "a2000000-0000-4000-8000-000000000002", TrialType.Commercial);
            _events.GetEvent<StartTrialActivationEvent>().Publish();
            // The trial goes out as a form post that the server keeps in Posts; the wait looks for
            // its path and its URL-encoded fields, where a space becomes %20.
            WaitFor(() => _store.Server.Posts.Any(p => p.StartsWith("/public/trial") && p.Contains("Product=Sheet%20Tools&ProductGuid=a2000000-0000-4000-8000-000000000002&TrialType=Commercial")));
            WaitFor(() => !_main.ModalContentModel.IsVisible);

            // Free tool registration is refused in the same way as activation.
            _events.GetEvent<StartFreeToolActivationEvent>().Publish(new StartFreeToolActivationEventArgs { FreePackName = "Select Tools", FreePackGuid = "a2000000-0000-4000-8000-000000000001" });
            Assert.StartsWith("The licence server refused the registration of the free tool", Message());

            // Completing a free tool activation opens the product detail view of the group
            // asserted below and clears the first-time flag in the saved loading settings.
            _events.GetEvent<FreeToolActivationCompleteEvent>().Publish(new FreeToolActivationCompleteEventArgs { ActivatedFreeTool = new ProductModel { Guid = Select, Name = "Smart Select" } });
            Assert.Equal("T4R Apps", ((ProductDetailViewModel)_main.CurrentViewModel).CurrentProduct.Name);
            Assert.False(new JsonFileRepository<DockLoadingSettings>().Load().SmartSelectFreeOpenFirstTime);
        }

        [Fact]
        public void D9_DockUpdate_IsDownloadedAndInstalled()
        {
            // With this file deleted the test expects NeedsUpdate, and expects the Dock's own
            // update to write the file back.
            File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Tool", "Package.dtx"));
            StartDock();
            Assert.True(_main.NeedsUpdate);
            _events.GetEvent<DownloadAndInstallDockUpdate>().Publish();
            Assert.StartsWith("Successfully updated Tools4BIM Dock to version: ", Message());
            Assert.True(File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Tool", "Package.dtx")));
        }

        [Fact]
        public void D10_NewsFeed_IsReadOnce()
        {
            // Removing the stored news ids again makes both items unread, as in D1.
            File.Delete(ApplicationDataUtils.GetFileFullPath("NewsFeedIdProvider.json", FileExistsAction.None));
            StartDock();
            Assert.True(_main.NewsAvailable);
            _main.OpenNewsfeedCommand.Execute(null);
            // Opening the feed shows the two items in order and marks them read, and the read
            // state survives the restart below.
            Assert.Equal(new[] { "news-1", "news-2" }, ((NewsFeedViewModel)_main.CurrentViewModel).News.Select(n => n.Id));
            Assert.False(_main.NewsAvailable);
            StartDock();
            Assert.False(_main.NewsAvailable);
        }

        [Fact]
        public void D11_RecentlyUsedProducts_LatestFirst()
        {
            StartDock();
            // Walls is added on both sides of the other product, yet the list holds it once and
            // first, with the other product second: latest use comes first.
            _events.GetEvent<AddToRecentlyUsedProductsEvent>().Publish(new AddToRecentlyUsedProductsEventArgs { ProductGuid = Walls, ProductName = "Curtain Walls" });
            _events.GetEvent<AddToRecentlyUsedProductsEvent>().Publish(new AddToRecentlyUsedProductsEventArgs { ProductGuid = "a2000000-0000-4000-8000-000000000001", ProductName = "Select Tools" });
            _events.GetEvent<AddToRecentlyUsedProductsEvent>().Publish(new AddToRecentlyUsedProductsEventArgs { ProductGuid = Walls, ProductName = "Curtain Walls" });
            Assert.Equal(new[] { "Curtain Walls", "Select Tools" }, new JsonFileRepository<RecentlyUsedAppsOrderProvider>().Load().Products.Select(p => p.Name).Take(2));
        }

        [Fact]
        public void D12_DockSettings_AreWrittenToTheRegistry()
        {
            StartDock();
            // StoreTabVisible is static, so the test sets it back to true and saves again, leaving
            // the registry and later tests as they were.
            SettingsModel.StoreTabVisible = false;
            _events.GetEvent<UpdateDockSettingsEvent>().Publish();
            Assert.Equal("False", OptionsController.GetDockSettingsKey(false).GetValue("StoreTabVisible"));
            SettingsModel.StoreTabVisible = true;
            _events.GetEvent<UpdateDockSettingsEvent>().Publish();
            OptionsController.GetDockSettingsKey(false).Flush();
        }

        [Fact]
        public void D13_LicenseManager_AndProductDetailsFromTheLicenceList()
        {
            StartDock();
            // The licence manager command shows the activation view in its management-only mode.
            _main.LicenseManagerCommand.Execute(null);
            Assert.True(Assert.IsType<ActivationViewModel>(_main.CurrentViewModel).ForLicenseManagementOnly);

            var license = new LicenseItemModel { LicenseKey = "AAAAA-BBBBB-CCCCC-DDDDD-EEEEE" };
            // Details opened from the licence list keep that same LicenseItemModel and show the
            // product info.
            _events.GetEvent<OpenProductDetailsFromActivationEvent>().Publish(new OpenProductDetailsFromActivationEventArgs { Product = new ProductModel { Name = "Sheet Tools" }, License = license });
            var details = (ProductDetailViewModel)_main.CurrentViewModel;
            Assert.Same(license, details.License);
            Assert.True(details.OpenedFromLicenseList && details.ProductInfoVisible);
        }

        [Fact]
        public void D14_ErrorsAndMessages_AreShownInTheModalContent()
        {
            StartDock();
            // Errors and plain messages share the Message modal, and OK closes it.
            _events.GetEvent<ErrorOccuredEvent>().Publish(new ErrorOccuredEventArgs { Message = "Could not complete download." });
            Assert.Equal("Could not complete download.", Message());
            _events.GetEvent<ShowMessageEvent>().Publish(new ShowMessageEventArgs { Message = "Hello" });
            Assert.Equal("Hello", Message());
            _main.ModalContentModel.OkCommand.Execute(null);
            Assert.False(_main.ModalContentModel.IsVisible);
        }

        [Fact]
        public void ShowDock_FromTheRibbon_ShowsTheDockPane()
        {
            // Runs the add-in in a separate RevitHost.exe process with a ribbon command, then
            // checks that process's output for the command's success and for the shown pane.
            var output = TestTools.Run("mono", "RevitHost.exe FenleTra.T4RDock.Dock.addin --run \"Show dock\"", AppDomain.CurrentDomain.BaseDirectory);
            Assert.Contains("command 'Show dock' (FenleTra.T4RDock.UI.Commands.cShowDock): Succeeded", output);
            Assert.Contains("dockable pane 'TOOLS 4 BIM Dock' shown", output);
        }
    }
}
