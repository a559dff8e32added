/*
 * Runs the Dock's catalogue, download, install, update, uninstall and web services against the
 * shared StoreServer from StoreFixture. Each test instance has its own EventAggregator, and every
 * ErrorOccuredEvent published on it is collected in _errors. Tests therefore check both their
 * results and the exact errors raised. Product re-reads the catalogue on each call, so a test sees
 * installers rebuilt by BuildInstaller. The tests that rebuild an installer, stop the server or
 * swap the proxy put these back afterwards.
 */
using FenleTra.MsiAppInstaller.Models;
using FenleTra.MsiAppInstaller;
using FenleTra.MsiAppInstaller.Services;
using FenleTra.T4RDock.Events;
using FenleTra.T4RDock.Models;
using FenleTra.T4RDock.Models.Constants;
using FenleTra.T4RDock.Models.ExtensionMethods;
using FenleTra.T4RDock.Services;
using FenleTra.T4RDock.Services.Installation;
using FenleTra.T4RDock.Services.Utils;
using FenleTra.T4RDock.Services.WebServices;
using Microsoft.Win32;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace FenleTra.T4RDock.Tests
{
    /// <summary>The services' jobs against the store stand-in: S1, downloads, installs, updates and uninstalls, S5, S6, S7.</summary>
    [Collection("Store")]
    public class StoreServicesTests
    {
        private readonly StoreFixture _store;
        /// <summary>
        /// xUnit creates a new instance per test, so each test gets its own aggregator and error
        /// list, and published errors never leak between tests.
        /// </summary>
        private readonly EventAggregator _events = new EventAggregator();
        private readonly List<string> _errors = new List<string>();

        public StoreServicesTests(StoreFixture store)
        {
            _store = store;
            // Subscribed in the constructor so every error published during the test lands in
            // _errors before any assertion.
            _events.GetEvent<ErrorOccuredEvent>().Subscribe(e => _errors.Add(e.Message));
        }

        /// <summary>
        /// Fetches the catalogue anew on each call and throws unless exactly one product has that
        /// name.
        /// </summary>
        private static ProductModel Product(string name) => new AppStoreSourceProvider().GetAllProducts().Single(p => p.Name == name);


        [Fact]
        public void S1_Catalogue_BecomesProductModels()
        {
            var products = new AppStoreSourceProvider().GetAllProducts().ToList();

            var group = products.Single(p => p.Name == "T4R Apps");
            Assert.Equal(ProductType.ProductGroup, group.Type);
            // Products inside the group keep catalogue order; Select Tools comes first, with two
            // features.
            Assert.Equal(new[] { "Select Tools", "Sheet Tools" }, group.Products.Select(p => p.Name));
            var select = group.Products[0];
            Assert.Equal(new[] { "Smart Select", "Smart Browser" }, select.Features.Select(a => a.Name));
            Assert.Equal(300, select.Size);
            // The expected date goes through ToShortDateString, so the check follows the current
            // culture.
            Assert.Equal(new DateTime(2026, 2, 20).ToShortDateString(), select.Date);
            var walls = products.Single(p => p.Name == "Curtain Walls");
            Assert.Equal("Curtain Walls", walls.Features.Single().Name);
            // A product outside any group gets one feature named after itself, and its installer
            // URL is built from the server URL and files/walls.msi.
            Assert.Equal($"{_store.Server.Url}/files/walls.msi", walls.InstallerUrl);
        }

        [Fact]
        public async Task Download_FreeProductWithIcon_AndNoCommercialOneWithoutLicence()
        {
            var select = Product("Select Tools");
            // Downloads each feature's installer and the product icon; the returned list holds the
            // downloaded apps in feature order.
            var downloaded = await new AppDownloader(_events).DownloadSingleProduct(select, false);

            Assert.Equal(new[] { "Smart Select", "Smart Browser" }, downloaded.Select(a => a.Name));
            Assert.True(File.Exists(downloaded[1].AppInstallerLocation));
            Assert.True(File.Exists(select.IconLocation));
            // Nothing is downloaded for Sheet Tools, whose features are not activated, and no
            // error is published for it either.
            Assert.Empty(await new AppDownloader(_events).DownloadMultipleProducts(new List<ProductModel> { Product("Sheet Tools") }, false));
            Assert.Empty(_errors);
        }

        [Fact]
        public async Task Download_MissingInstaller_PublishesItsError()
        {
            var walls = Product("Curtain Walls");
            // Pointing the feature at a file the server lacks makes the download return nothing
            // and publish one generic error message.
            walls.Features[0].InstallerUrl = _store.Server.Url + "/files/missing.msi";

            Assert.Empty(await new AppDownloader(_events).DownloadSingleProduct(walls, false));
            Assert.Equal(new[] { "Could not complete download." }, _errors);
        }

        [Fact]
        public async Task InstallProduct_ThenItsUpdate_ThenUninstall()
        {
            var installer = new AppInstaller(_events, new RegistryController());
            var walls = Product("Curtain Walls");
            await new AppDownloader(_events).DownloadSingleProduct(walls, false);
            // Installs from the downloaded file; the configuration folder ends in the product
            // name, version 21.1.0 and a Tool subfolder.
            var installed = installer.InstallProduct(walls).Single();
            Assert.EndsWith(Path.Combine("Curtain Walls", "21.1.0", "Tool"), (string)TestTools.AppKey(installed.Guid).GetValue("AppConfiguration"));

            // Rebuilding the same file at 21.2.0 under the installed guid stages an update; the
            // status flag marks which features the update should take.
            _store.BuildInstaller("walls", "Curtain Walls", installed.Guid, "21.2.0");
            walls = Product("Curtain Walls");
            walls.Features[0].AppInstallStatus = AppStoreStatus.InstalledOnPcNeedsUpdate;
            await new AppDownloader(_events).DownloadSingleProduct(walls, false);
            // An extra feature with no downloaded installer is put first; the update still yields
            // exactly one app, the rebuilt one.
            walls.Features.Insert(0, new AppModel { Name = "Rebar Tools", AppInstallStatus = AppStoreStatus.InstalledOnPcNeedsUpdate, InstallPathFinal = Path.Combine(TestTools.NewFolder(), "21.2.0") });
            var updated = installer.InstallProductUpdate(walls).Single();
            // The registry's AppConfiguration now points at the folder reported by the update,
            // which lies under 21.2.0.
            Assert.Equal(updated.AppConfigLocation, TestTools.AppKey(installed.Guid).GetValue("AppConfiguration"));
            Assert.Contains(Path.Combine("Curtain Walls", "21.2.0"), updated.AppConfigLocation);

            // Uninstalling from the updated folder's record deletes the tool's dll and its
            // registry key.
            new UninstallService(Path.Combine(updated.AppConfigLocation, "InstallInfo.xml"), updated.InstallPathFinal).UninstallApp(null, false);
            Assert.False(File.Exists(Path.Combine(updated.AppConfigLocation, "Tool.dll")));
            Assert.Null(TestTools.AppKey(installed.Guid));
            // Rebuilds the installer at 21.1.0 so later tests start from the catalogue's first
            // version again.
            _store.BuildInstaller("walls", "Curtain Walls", installed.Guid, "21.1.0");
            // Exactly one error was published over the whole sequence, and it is a missing-files
            // message.
            Assert.StartsWith("Cannot find app files", _errors.Single());
        }

        [Fact]
        public async Task InstallMultipleProducts_AndTheirUpdates()
        {
            var installer = new AppInstaller(_events, new RegistryController());
            var products = new List<ProductModel> { Product("Select Tools"), Product("Curtain Walls") };
            await new AppDownloader(_events).DownloadMultipleProducts(products, false);

            // The installed apps come back flattened across products in order; each one is
            // registered with its own product's name as ToolGroup.
            var installed = installer.InstallMultipleProducts(products);
            Assert.Equal(new[] { "Smart Select", "Smart Browser", "Curtain Walls" }, installed.Select(a => a.Name));
            Assert.Equal("Select Tools", TestTools.AppKey(installed[1].Guid).GetValue("ToolGroup"));

            products.ForEach(p => p.Features.ForEach(a => a.AppInstallStatus = AppStoreStatus.InstalledOnPcNeedsUpdate));
            // With Curtain Walls marked latest, only the two Select Tools features are updated.
            products[1].Features[0].AppInstallStatus = AppStoreStatus.InstalledOnPcLatest;
            Assert.Equal(new[] { "Smart Select", "Smart Browser" }, installer.InstallMultipleProductUpdates(products).Select(a => a.Name));
            Assert.Empty(_errors);
        }

        [Fact]
        public void InstallProduct_ValrizoForRevit_IsInstalledByItsOwnInstaller_AndTheOtherToolsByTheDock()
        {
            // The add-in manifest lives in the machine-wide Revit add-ins folder for the current
            // version; it is deleted first, so its appearance afterwards comes from the tool's own
            // MSI.
            var addin = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Autodesk", "Revit", "Addins", DockConstant.CurrentRevitVersion, "Valrizo.addin");
            File.Delete(addin);
            var source = TestTools.NewFolder();
            TestTools.WriteTool(source, "Valrizo", AppGuid.ValrizoForRevit, Guid.NewGuid().ToString());
            var msi = Path.Combine(source, "valrizo.msi");
            // Unlike the other tools, this MSI is built by wixl from a WiX source, with Src set to
            // the tool folder it runs in.
            TestTools.Run("wixl", $"-D Src=. -o \"{msi}\" \"{Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "valrizo.wxs")}\"", source);
            var rebar = Guid.NewGuid().ToString();
            var rebarMsi = TestTools.BuildToolMsi(Path.Combine(source, "rebar.msi"), "Rebar Tools 2021", "1.0.0", "Rebar Tools", rebar);
            var product = new ProductModel { Name = "Valrizo", Features = { new AppModel { Guid = AppGuid.ValrizoForRevit, Name = "Valrizo for Revit", AppInstallerLocation = msi },
                new AppModel { Guid = rebar, Name = "Rebar Tools", AppInstallerLocation = rebarMsi } } };
            var installer = new AppInstaller(_events, new RegistryController());

            Assert.False(ExternalToolExtension.IsValrizoT4RExternalInstalled());
            // InstallProduct returns only the tool it installed itself; the feature with its own
            // installer is not in the result.
            Assert.Equal("Rebar Tools", installer.InstallProduct(product).Single().Name);

            Assert.True(File.Exists(addin));
            Assert.True(ExternalToolExtension.IsValrizoT4RExternalInstalled());
            // That feature still gets a registry entry, with an empty AppConfiguration.
            Assert.Equal("", TestTools.AppKey(AppGuid.ValrizoForRevit).GetValue("AppConfiguration"));

            // Rebuilding rebar.msi at 1.1.0 and marking both features for update moves that tool's
            // configuration into a 1.1.0 folder.
            TestTools.BuildToolMsi(rebarMsi, "Rebar Tools 2021", "1.1.0", "Rebar Tools", rebar);
            product.Features.ForEach(a => a.AppInstallStatus = AppStoreStatus.InstalledOnPcNeedsUpdate);
            installer.InstallMultipleProductUpdates(new[] { product });
            Assert.Contains(Path.Combine("Rebar Tools", "1.1.0"), (string)TestTools.AppKey(rebar).GetValue("AppConfiguration"));
        }

        [Fact]
        public async Task S5_MaintenanceDatesAndProductGuidMap()
        {
            // Only one of the two keys gets a date back; the result is also kept on
            // RepositoryOptionProvider as the very same list instance.
            var dates = new LicenseMaintenanceDatesWebRequestService().GetMaintenanceDates(new List<string> { "SHEET-0001", "OTHER-0003" });
            Assert.Equal("2027-06-30", dates.Single().ValidUntil);
            Assert.Same(dates, RepositoryOptionProvider.MaintenanceDates);

            await new LicenseMaintenanceDatesWebRequestService().CreateGuidMapModelsAsync();
            Assert.Equal("b2000000-0000-4000-8000-000000000002", RepositoryOptionProvider.GetProductGuidMapList().Single().LicenseGuid);
            // After the map is cleared, GetProductGuidMapList still returns the same single entry.
            RepositoryOptionProvider.ProductGuidMapList = null;
            Assert.Equal("b2000000-0000-4000-8000-000000000002", RepositoryOptionProvider.GetProductGuidMapList().Single().LicenseGuid);
        }

        [Fact]
        public void S6_ConnectionCheck_WithTheServerUpAndDown_AndThroughAProxy()
        {
            // WasChecked is cleared before every check so the result is not reused from an earlier
            // call.
            InternetConnectionService.WasChecked = false;
            Assert.True(InternetConnectionService.ServerConnectionAvailable());

            _store.Server.Dispose();
            InternetConnectionService.WasChecked = false;
            Assert.False(InternetConnectionService.ServerConnectionAvailable());
            _store.Server.Start();

            // Minimal HTTP proxy on a free loopback port: for each request it records the request
            // line, skips headers up to the blank line and answers 200 with an empty body, keeping
            // the connection open for more requests.
            var proxy = new TcpListener(IPAddress.Loopback, 0);
            proxy.Start();
            var requested = new List<string>();
            Task.Run(() =>
            {
                // The accept loop has no exit; Stop in the finally block makes AcceptTcpClient
                // throw, which ends this background task.
                while (true)
                {
                    var client = proxy.AcceptTcpClient();
                    Task.Run(() =>
                    {
                        using (client)
                        {
                            var reader = new StreamReader(client.GetStream());
                            for (var line = reader.ReadLine(); line != null; line = reader.ReadLine())
                            {
                                requested.Add(line);
                                while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                                var answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 0\r\n\r\n");
                                client.GetStream().Write(answer, 0, answer.Length);
                            }
                        }
                    });
                }
            });
            // The default proxy and the catalogue URL are saved for the finally block; the
            // .invalid host cannot resolve, so a success can only come through the proxy.
            var (defaultProxy, sourceUrl) = (WebRequest.DefaultWebProxy, AppStoreSourceProvider.SourceUrl);
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)proxy.LocalEndpoint).Port);
            AppStoreSourceProvider.SourceUrl = "http://store.invalid/public/products";
            try
            {
                InternetConnectionService.WasChecked = false;
                Assert.True(AppStoreSourceProvider.ServerConnectionAvailable());
                Assert.True(InternetConnectionService.ServerConnectionAvailable());
                // A request sent to a proxy carries the absolute URL in its request line, so the
                // recorded first line shows the call went through the proxy.
                Assert.Equal("GET http://store.invalid/public/products HTTP/1.1", requested.First());
            }
            finally
            {
                (WebRequest.DefaultWebProxy, AppStoreSourceProvider.SourceUrl) = (defaultProxy, sourceUrl);
                proxy.Stop();
                // Reset again so the result cached while the proxy was in use does not carry into
                // other tests.
                InternetConnectionService.WasChecked = false;
            }
        }

        [Fact]
        public async Task S7_EmailPosts_AndTheServersAnswers()
        {
            var reader = new WebResponseReader();
            // The server records each post as its path and body; the service puts a Vendor field
            // ahead of the given form data.
            var response = await new EmailService().SendEmail(_store.Server.Url + "/public/trial", "Email=user@example.com&Product=Sheet Tools");
            Assert.Equal("Your request was received.", reader.ReadResponseMessage(await response.Content.ReadAsStringAsync()));
            Assert.Contains("/public/trial Vendor=PELRELIA&Email=user@example.com&Product=Sheet Tools", _store.Server.Posts);

            response = await new EmailService().SendEmail(_store.Server.Url + "/public/licenses/activate", "Key=AAAAA");
            Assert.Equal("Licences are not issued by this server.", reader.ReadResponseMessage(await response.Content.ReadAsStringAsync()));
            // A body that is not JSON yields an empty message instead of an exception.
            Assert.Equal("", reader.ReadResponseMessage("not json"));
            // When the connection fails, SendEmail returns null rather than throwing.
            Assert.Null(await new EmailService().SendEmail("http://127.0.0.1:9/public/email", "Email=x"));
        }
    }
}
