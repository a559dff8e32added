/*
 * Runs the installer's custom actions in a separate mono process through msiexec.exe, passing
 * installer properties as KEY=VALUE arguments. Afterwards it reloads the registry and checks the
 * keys, settings and tool folders the actions leave behind. Tool packages come from
 * TestTools.BuildToolMsi in new folders, while I5 downloads its tools instead. I3 also calls the
 * folder installer in process with no session, and I6 runs the separate extractor program.
 */
using Ac.Dock.AppRemover.Model;
using FenleTra.MsiAppInstaller;
using FenleTra.MsiAppInstaller.Controllers;
using FenleTra.MsiAppInstaller.Models;
using FenleTra.MsiAppInstaller.Services;
using FenleTra.T4RDock.Services.Utils;
using Microsoft.Win32;
using System;
using System.IO;
using Xunit;

namespace FenleTra.T4RDock.Tests
{
    /// <summary>The installer's custom actions (I1 to I6), run through the msiexec stand-in as the installer runs them.</summary>
    [Collection("Store")]
    public class InstallerTests
    {
        /// <summary>
        /// Working folder for the child processes and the place the data files are copied from.
        /// </summary>
        private static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;

        public static string RunCustomAction(string action, string properties)
        {
            // Properties go as space-separated KEY=VALUE arguments, and a pair that holds spaces
            // is quoted whole; the action writes from another process, so the registry is reloaded
            // before any test reads a key.
            var output = TestTools.Run("mono", $"msiexec.exe /ca FenleTra.T4RDock.dll FenleTra.MsiAppInstaller.CustomActions.{action} {properties}", Bin);
            TestTools.ReloadRegistry();
            return output;
        }


        /// <summary>
        /// The folder a tool lands in: install root, dock tools folder, current Revit version, then
        /// the tool's name and version.
        /// </summary>
        private static string ToolFolder(string name, string version) =>
            Path.Combine(AppInstallConstants.GetRootFolderForInstall(false), AppInstallConstants.FolderDockTools, AppInstallConstants.CurrentRevitVersion, name, version);

        [Fact]
        public void I1_DockSettings_AreReadBackFromTheRegistry()
        {
            // Values arrive as strings, here False and the lowercase disallow;
            // RetrieveOptionsFromRegister reads them back into SettingsModel.
            RunCustomAction("ApplyDockSettings", "STARTDOCKONREVITSTARTUP=False STORETABVISIBILITY=False INSTALLAPPSFORLOCALMACHINE=True UPDATESTATE=disallow NETWORKLICENSEPATH=");
            OptionsController.RetrieveOptionsFromRegister();
            Assert.False(SettingsModel.RunDockOnRevitStartup);
            Assert.False(SettingsModel.StoreTabVisible);
            Assert.True(SettingsModel.InstallAppsInProgramData);
            Assert.Equal(UpdateAction.Disallow, SettingsModel.UpdateActionSetting);

            // The second run passes yes, True, False and Auto: yes counts as true, and the output
            // must not contain a 'STARTDOCKONREVITSTARTUP key set to' line.
            var output = RunCustomAction("ApplyDockSettings", "STARTDOCKONREVITSTARTUP=yes STORETABVISIBILITY=True INSTALLAPPSFORLOCALMACHINE=False UPDATESTATE=Auto NETWORKLICENSEPATH=");
            OptionsController.RetrieveOptionsFromRegister();
            Assert.DoesNotContain("STARTDOCKONREVITSTARTUP key set to", output);
            Assert.True(SettingsModel.RunDockOnRevitStartup);
            Assert.True(SettingsModel.StoreTabVisible);
            Assert.False(SettingsModel.InstallAppsInProgramData);
            Assert.Equal(UpdateAction.Auto, SettingsModel.UpdateActionSetting);
        }

        [Fact]
        public void I2_NetworkLicensePath_IsSavedOnlyWhenValid()
        {
            const string settings = "STARTDOCKONREVITSTARTUP=True STORETABVISIBILITY=True INSTALLAPPSFORLOCALMACHINE=False UPDATESTATE=Allow";
            // A URL is saved first; the next run's value has no scheme, so it is logged as invalid
            // and the saved URL stays.
            RunCustomAction("ApplyDockSettings", settings + " NETWORKLICENSEPATH=http://localhost:5093/a");
            var output = RunCustomAction("ApplyDockSettings", settings + " NETWORKLICENSEPATH=licences-server");
            Assert.Contains("License server network path licences-server is invalid", output);
            Assert.Equal("http://localhost:5093/a", OptionsController.GetDockSettingsKey(false).GetValue(DistributorRepository.DistributorUrlValue));

            // A later valid path replaces the saved one and also turns UseNetworkLicences on.
            RunCustomAction("ApplyDockSettings", settings + " NETWORKLICENSEPATH=http://localhost:5093/b");
            var key = OptionsController.GetDockSettingsKey(false);
            Assert.Equal("http://localhost:5093/b", key.GetValue(DistributorRepository.DistributorUrlValue));
            Assert.Equal("True", key.GetValue("UseNetworkLicences"));
        }

        [Fact]
        public void I3_ToolsListedInTheInstallOptions_AreInstalledWithFavouritesAndRibbon()
        {
            // Two tool packages with new guids, plus the install options file from the test data,
            // go into one source folder.
            var folder = TestTools.NewFolder();
            string select = Guid.NewGuid().ToString(), browser = Guid.NewGuid().ToString();
            TestTools.BuildToolMsi(Path.Combine(folder, "select.msi"), "Smart Select 2021", "1.3.0", "Smart Select", select);
            TestTools.BuildToolMsi(Path.Combine(folder, "browser.msi"), "Smart Browser 2021", "2.0.1", "Smart Browser", browser);
            File.Copy(Path.Combine(Bin, "data", "install-options.xml"), Path.Combine(folder, "install-options.xml"));

            RunCustomAction("InstallToolsFromOptions", $"\"SOURCEDIR={folder}\" INSTALLAPPSFORLOCALMACHINE=False");

            Assert.True(File.Exists(Path.Combine(ToolFolder("Smart Select", "1.3.0"), "Tool", "Tool.dll")));
            Assert.Equal("Smart Select", TestTools.AppKey(select).GetValue("AppName"));
            // Group, visibility and ribbon values differ between the two tools and are compared as
            // exact strings, so the casing of true and False matters.
            Assert.Equal("Select Tools", TestTools.AppKey(select).GetValue("ToolGroup"));
            Assert.Equal("T4R Apps", TestTools.AppKey(browser).GetValue("Groups"));
            Assert.Equal("true", TestTools.AppKey(select).GetValue("IsVisibleInAppWindow"));
            Assert.Equal("False", TestTools.AppKey(browser).GetValue("IsVisibleInAppWindow"));
            Assert.Equal("true", TestTools.AppKey(browser).GetValue("RevitToolbarIsVisible"));
            Assert.Equal("False", TestTools.AppKey(select).GetValue("RevitToolbarIsVisible"));

            var withoutSession = TestTools.NewFolder();
            string selectAgain = Guid.NewGuid().ToString();
            TestTools.BuildToolMsi(Path.Combine(withoutSession, "select.msi"), "Smart Select 2021", "1.4.0", "Smart Select", selectAgain);
            File.Copy(Path.Combine(Bin, "data", "install-options.xml"), Path.Combine(withoutSession, "install-options.xml"));
            // Called in process with a null session, the same installer still registers the tool;
            // since nothing runs in another process, no registry reload is needed.
            AppInstallerFromConfig.InstallAppsFromMsiFilesInFolder(null, withoutSession, false);
            Assert.Equal("Smart Select", TestTools.AppKey(selectAgain).GetValue("AppName"));
        }

        [Fact]
        public void I4_EveryToolMsiOfTheFolder_IsInstalled()
        {
            var folder = TestTools.NewFolder();
            string walls = Guid.NewGuid().ToString(), rebar = Guid.NewGuid().ToString();
            TestTools.BuildToolMsi(Path.Combine(folder, "walls.msi"), "Curtain Walls 2021", "1.0.0", "Curtain Walls", walls);
            TestTools.BuildToolMsi(Path.Combine(folder, "rebar.msi"), "Rebar Tools 2021", "1.1.0", "Rebar Tools", rebar);
            // The folder also holds the Dock's own package, which ORIGINALDATABASE names.
            TestTools.BuildToolMsi(Path.Combine(folder, "dock.msi"), "TOOLS 4 BIM Dock", "3.0.0", "Dock", Guid.NewGuid().ToString());

            RunCustomAction("InstallToolsFromFolder", $"\"SOURCEDIR={folder}\" \"ORIGINALDATABASE={Path.Combine(folder, "dock.msi")}\"");

            Assert.Equal("Curtain Walls", TestTools.AppKey(walls).GetValue("AppName"));
            Assert.Equal("Free", TestTools.AppKey(rebar).GetValue("AppCommerceType"));
            Assert.Equal("True", TestTools.AppKey(rebar).GetValue("IsVisibleInAppWindow"));
            Assert.True(Directory.Exists(ToolFolder("Rebar Tools", "1.1.0")));
            // The package named by ORIGINALDATABASE is not installed as a tool, so no folder
            // appears for it.
            Assert.False(Directory.Exists(ToolFolder("TOOLS 4 BIM Dock", "3.0.0")));
        }

        [Fact]
        public void I5_ProductsNamedInTheInstallerName_AreDownloadedAndInstalled()
        {
            // Only the path is made and no file is written: the names of two store products sit
            // between underscores in the file name.
            var installer = Path.Combine(TestTools.NewFolder(), "T4BDock_Select Tools_Curtain Walls_2021.msi");

            var output = RunCustomAction("InstallToolsFromInstallerName", $"\"ORIGINALDATABASE={installer}\"");

            // Each feature is downloaded once, so exactly one output line reports the browser
            // feature's download.
            Assert.Single(output.Split('\n'), line => line.Contains("App downloaded successfully Smart Browser"));
            Assert.Equal("Select Tools", TestTools.AppKey("a3000000-0000-4000-8000-000000000001").GetValue("ToolGroup"));
            Assert.Equal("T4R Apps", TestTools.AppKey("a3000000-0000-4000-8000-000000000002").GetValue("Groups"));
            Assert.Equal("Curtain Walls", TestTools.AppKey("a2000000-0000-4000-8000-000000000003").GetValue("ToolGroup"));
            // The last guid checked gets no key.
            Assert.Null(TestTools.AppKey("a3000000-0000-4000-8000-000000000003"));
            // The files come from the store's 21.1.0 installers, the version D4 restores.
            Assert.True(File.Exists(Path.Combine(ToolFolder("Smart Select", "21.1.0"), "Tool", "Tool.dll")));
        }

        [Fact]
        public void I6_Extractor_ExtractsEachPackageIntoItsFolder()
        {
            var folder = TestTools.NewFolder();
            var a = TestTools.BuildToolMsi(Path.Combine(folder, "a.msi"), "A", "1.0.0", "A", Guid.NewGuid().ToString());
            var b = TestTools.BuildToolMsi(Path.Combine(folder, "b.msi"), "B", "1.0.0", "B", Guid.NewGuid().ToString());

            // The extractor takes pairs of package and target folder and extracts each package
            // into its own target.
            TestTools.Run("mono", $"FenleTra.MsiExtractor.exe \"{a}\" \"{folder}/a\" \"{b}\" \"{folder}/b\"", Bin);

            Assert.True(File.Exists(Path.Combine(folder, "a", "Tool", "Package.dtx")));
            Assert.True(File.Exists(Path.Combine(folder, "b", "Tool", "AppId.txt")));
        }
    }
}
