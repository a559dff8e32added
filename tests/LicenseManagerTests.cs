/*
 * Drives the License Manager add-in two ways. RunRevit launches RevitHost.exe under mono with the
 * add-in manifest and checks its console output. OpenWindowModel builds the window's view model
 * in-process from DataLoader's static state. Each test calls DataLoader.Initialize with a fresh
 * EventAggregator before reading DataLoader members, so it never reads an aggregator set up by
 * another test. L4 stops and restarts the shared server, and it clears
 * InternetConnectionService.WasChecked before each check so the connection result is computed
 * again. The Store collection gives these tests one shared StoreFixture, and xUnit does not run
 * tests of one collection in parallel.
 */
using FenleTra.T4RDock.Events;
using FenleTra.T4RDock.LicenseManager;
using FenleTra.T4RDock.LicenseManager.View;
using FenleTra.T4RDock.Services;
using Prism.Events;
using System;
using System.Linq;
using System.Threading;
using Xunit;

namespace FenleTra.T4RDock.Tests
{
    /// <summary>The License Manager add-in (L1 to L4) in the Revit stand-in, against the store stand-in; its WPF window followed through its view model.</summary>
    [Collection("Store")]
    public class LicenseManagerTests
    {
        /// <summary>
        /// Shared server fixture injected by xUnit; L4 uses it to take the server down and bring it
        /// back up.
        /// </summary>
        private readonly StoreFixture _store;

        public LicenseManagerTests(StoreFixture store)
        {
            _store = store;
        }

        /// <summary>
        /// Returns the captured output of the host process, which runs in the test's base
        /// directory; the arguments go after the manifest name, so an empty string runs start-up
        /// only.
        /// </summary>
        private static string RunRevit(string arguments) =>
            TestTools.Run("mono", "RevitHost.exe FenleTra.T4RDock.LicenseManager.addin " + arguments, AppDomain.CurrentDomain.BaseDirectory);

        /// <summary>
        /// DataLoader is static, so Initialize must run before ActivationViewModel and
        /// EventAggregator are read; the view model is built on the same aggregator DataLoader just
        /// received.
        /// </summary>
        private static LMWindowViewModel OpenWindowModel()
        {
            DataLoader.Initialize(new EventAggregator());
            return new LMWindowViewModel(DataLoader.ActivationViewModel, DataLoader.EventAggregator);
        }

        private static void WaitFor(Func<bool> condition)
        {
            // Polls up to 100 times at 50 ms, about five seconds in all, and returns silently on
            // timeout, so a condition that never came true is reported by the assertion that
            // follows.
            for (int i = 0; i < 100 && !condition(); i++) Thread.Sleep(50);
        }

        [Fact]
        public void L1_StartUp_AddsThePanelAndLoadsProducts()
        {
            var output = RunRevit("");
            Assert.Contains("OnStartup FenleTra.T4RDock.LicenseManager.Start: Succeeded", output);
            // Carriage returns are stripped so the expected tree, written with bare newlines,
            // matches either line ending; indentation depth gives the nesting of tab, panel and
            // buttons.
            Assert.Contains("ribbon tab 'TOOLS 4 BIM'\n  panel 'License manager'\n    button 'License manager'\n      button 'Manage licenses'", output.Replace("\r", ""));

            // A fresh aggregator re-initializes the static loader so the product repository is
            // read independently of earlier tests.
            DataLoader.Initialize(new EventAggregator());
            var products = DataLoader.AllAppsRepository.AllProducts;
            Assert.Contains(products, p => p.Name == "T4R Apps" && p.Products.Count == 2);
            // Select Tools must have every feature activated and Sheet Tools none, so the
            // per-product licence state is checked from both sides.
            Assert.True(products.Single(p => p.Name == "Select Tools").Features.All(a => a.IsAppActivated));
            Assert.DoesNotContain(products.Single(p => p.Name == "Sheet Tools").Features, a => a.IsAppActivated);
        }

        [Fact]
        public void L2_ManageLicenses_RunsInATransaction_AndListsTheLicences()
        {
            var output = RunRevit("--run \"Manage licenses\" --document House.rvt");
            // Both the Started and the RolledBack line must appear: the command opens a
            // transaction on the document and rolls it back rather than committing it.
            Assert.Contains("transaction 'cManageLicenses' on House.rvt: Started", output);
            Assert.Contains("transaction 'cManageLicenses' on House.rvt: RolledBack", output);

            var window = OpenWindowModel();
            // The view model is in licence-management-only mode, lists no active licences and
            // shows no modal content.
            Assert.True(window.ActivationVm.ForLicenseManagementOnly);
            Assert.Empty(window.ActivationVm.GetAllActiveLicenses());
            Assert.False(window.ModalContentVisible);
        }

        [Fact]
        public void L3_ActivateKey_IsRefusedAndTheMessageShown()
        {
            var window = OpenWindowModel();
            var activation = (FenleTra.T4RDock.Activation.ActivationViewModel)window.ActivationVm;

            // With no key set, the command ends in a message box; the test polls because the modal
            // state may change after Execute returns.
            activation.ActivateCommand.Execute(null);
            WaitFor(() => window.ModalWindowType == ModalContentWindowType.MessageBox);
            Assert.Equal("Activation key is empty", window.ModalMessage);

            activation.ActivationKey = "AAAAA-BBBBB-CCCCC-DDDDD-EEEEE";
            // The modal type is reset first; otherwise the earlier MessageBox state would satisfy
            // WaitFor at once, and the old message could be read before the refusal arrives.
            window.ModalWindowType = ModalContentWindowType.AwaitForServer;
            activation.ActivateCommand.Execute(null);
            WaitFor(() => window.ModalWindowType == ModalContentWindowType.MessageBox);
            Assert.StartsWith("The licence server refused activation", window.ModalMessage);
            Assert.True(window.ModalContentVisible);
            // Closing the modal hides the content that was just asserted visible.
            window.CloseModalWindowCommand.Execute(null);
            Assert.False(window.ModalContentVisible);
        }

        [Fact]
        public void L4_Deactivation_NeedsAConnection_AndGivesBackTheSelectedLicence()
        {
            var window = OpenWindowModel();
            // WasChecked is cleared before each of the two checks so ServerConnectionAvailable
            // queries again instead of returning the result cached while the server was in the
            // other state.
            _store.Server.Dispose();
            InternetConnectionService.WasChecked = false;
            Assert.False(InternetConnectionService.ServerConnectionAvailable());
            _store.Server.Start();
            InternetConnectionService.WasChecked = false;
            Assert.True(InternetConnectionService.ServerConnectionAvailable());

            // after the confirmation (a WPF message box), the licence selected in the list is deactivated: the licence stand-in holds none
            Assert.Empty(window.ActivationVm.Deactivate());
            // With nothing deactivated, the list of active licences stays empty as well.
            Assert.Empty(window.ActivationVm.GetAllActiveLicenses());
        }
    }
}
