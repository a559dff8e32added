/*
 * Exercises Dock services directly in the test process, with no host process or server. It covers
 * registry registration and its InstallInfo record, reading tool metadata from Package.dtx and
 * AppId.txt, uninstalling, the file of deactivated keys, the log file, dockable menu loading,
 * ribbon lookups and translations. RegisterTool is the shared setup for S2 and S4: it creates the
 * Dock settings key, writes a tool folder and registers the tool under the current-user hive. S2
 * then reads that registration back, and S4 removes it. The registry, deactivated-key and ribbon
 * tests delete or remove what they added once their checks are done.
 */
using Ac.Dock.AppRemover.Model;
using FenleTra.MsiAppInstaller.Controllers;
using FenleTra.MsiAppInstaller;
using FenleTra.MsiAppInstaller.Services;
using FenleTra.T4RDock.Models;
using FenleTra.T4RDock.Models.Constants;
using FenleTra.T4RDock.Mui;
using FenleTra.T4RDock.Services;
using FenleTra.T4RDock.Services.Installation;
using FenleTra.T4RDock.Services.Installation.GenericTools;
using FenleTra.T4RDock.Services.Logger;
using FenleTra.T4RDock.Services.Utils;
using Microsoft.Win32;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace FenleTra.T4RDock.Tests
{
    /// <summary>Jobs of the services that run without a host: S2, S3, S4, S8, S9, S12.</summary>
    public class ServicesTests
    {
        /// <summary>Registers a tool as the Dock does, after the Dock's installer wrote its settings.</summary>
        private static AppModel RegisterTool(string folder, string guid)
        {
            OptionsController.GetDockSettingsKey(true);
            TestTools.WriteTool(folder, "Smart Select", guid, Guid.NewGuid().ToString());
            var app = new AppModel { Guid = guid, Name = "Smart Select", Version = "21.2.3.0", Status = "Release2021", RevitVersion = DockConstant.CurrentRevitVersion, AppConfigLocation = folder, AssemblyName = "Tool.dll", IsVisibleInAppWindow = true };
            // The groups are stored joined by a semicolon, read back as "T4R Apps;T4R Free";
            // registration also writes InstallInfo.xml into the folder, which S4 uninstalls from.
            new RegistryController().RegisterApp(app, "Smart Tools", new List<string> { "T4R Apps", "T4R Free" });
            return app;
        }

        [Fact]
        public void S2_RegisterApp_WritesRegistryValuesAndInstallInfo()
        {
            var folder = TestTools.NewFolder();
            var guid = Guid.NewGuid().ToString();
            RegisterTool(folder, guid);

            // Reads the key back under HKCU for the current Revit version; every value comes back
            // as a string, including IsVisibleInAppWindow as "True".
            var key = RegistryUtils.GetAppRegistryKey(RegistryHive.CurrentUser, DockConstant.CurrentRevitVersion, guid, false);
            Assert.Equal("Smart Select", key.GetValue("AppName"));
            Assert.Equal("21.2.3.0", key.GetValue("Version"));
            Assert.Equal(folder, key.GetValue("AppConfiguration"));
            Assert.Equal("Smart Tools", key.GetValue("ToolGroup"));
            Assert.Equal("T4R Apps;T4R Free", key.GetValue("Groups"));
            Assert.Equal("True", key.GetValue("IsVisibleInAppWindow"));
            // The record must list the guid among added registry keys and the dll's full path
            // among copied files; these are the entries an uninstall from InstallInfo.xml has to
            // undo.
            var info = Ac.Dock.AppRemover.Model.Install.InstallInfo.Load(folder, false, out _);
            Assert.Contains(guid, info.AddedRegistryKeys);
            Assert.Contains(Path.Combine(folder, "Tool.dll"), info.CopiedFiles);
            // Removes the key tree so repeated runs do not find a leftover registration.
            Registry.CurrentUser.DeleteSubKeyTree(RegistyConstants.PathToKeys + "\\" + guid);
        }

        [Fact]
        public void S3_ReadApp_FromPackageDtxAndAppId()
        {
            var folder = TestTools.NewFolder();
            string guid = Guid.NewGuid().ToString(), component = Guid.NewGuid().ToString();
            TestTools.WriteTool(folder, "Smart Select", guid, component, "Commercial");
            // AppId.txt holds the component id followed by "//PS_RL"; ReadAppsMenuSettings returns
            // the bare component id first, so the suffix is cut off when read.
            File.WriteAllText(Path.Combine(folder, "AppId.txt"), component + "//PS_RL" + Environment.NewLine);
            var reader = new ReadAppFromDtx(new EventAggregator());

            // Only Name is supplied; guid, short name, version, Revit version, ribbon tab,
            // commercial type and config folder are all filled from the files beside Tool.dll.
            var app = reader.ReadApp(new AppModel { Name = "Smart Select" }, Path.Combine(folder, "Tool.dll"));

            Assert.Equal(guid, app.Guid);
            Assert.Equal("Smart Select", app.AppShortName);
            Assert.Equal("21.2.3.0", app.Version);
            Assert.Equal("2021", app.RevitVersion);
            Assert.Equal("TOOLS 4 BIM", app.RevitToolbarTabName);
            Assert.Equal(AppCommercialType.Commercial, app.AppCommerceType);
            Assert.Equal(folder, app.AppConfigLocation);
            Assert.Equal("TOOLS 4 BIM", reader.ReadRibbonTabName(Path.Combine(folder, "Tool.dll")));
            // The menu settings come back as three strings: the AppId component, then the tab name
            // twice.
            Assert.Equal(new[] { component, "TOOLS 4 BIM", "TOOLS 4 BIM" }, reader.ReadAppsMenuSettings(Path.Combine(folder, "Tool.dll")));
        }

        [Fact]
        public void S3_ReadApp_GeneratesPackageDtxForGenericTool()
        {
            var folder = Path.Combine(TestTools.NewFolder(), "Tool");
            Directory.CreateDirectory(folder);
            // Only a manifest and a placeholder dll exist, with no Package.dtx or AppId.txt, so
            // ReadApp must generate the metadata from the AppModel it is given.
            File.WriteAllText(Path.Combine(folder, "Tool.addin"), "<RevitAddIns><AddIn Type=\"Application\"><Assembly>.\\Tool.dll</Assembly></AddIn></RevitAddIns>");
            File.WriteAllText(Path.Combine(folder, "Tool.dll"), "dll");
            var pelvodor = "62822f68-62c9-4dcd-ad85-5e8c8359e6a1";

            var app = new ReadAppFromDtx(new EventAggregator()).ReadApp(
                new AppModel { Guid = pelvodor, Name = "Pelvodor ICS", AppShortName = "Pelvodor", RevitVersion = "2021", InstallPathFinal = folder }, Path.Combine(folder, "Tool.dll"));

            // AppId.txt receives a fixed id that differs from the guid passed in.
            Assert.Equal("b414ae98-9b73-4411-8b1b-e4b700af1123", File.ReadAllText(Path.Combine(folder, "AppId.txt")).Trim());
            // ReadApp writes Package.dtx into the parent of the tool folder, while CreateDtxFile
            // below writes one into the tool folder itself.
            Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(folder), "Package.dtx")));
            Assert.Equal(pelvodor, app.Guid);
            // The guid comes from the model passed in; the version is a fixed value, since the
            // placeholder dll holds none.
            Assert.Equal("21.15.11026.0", app.Version);

            var provider = new GenericToolsProvider("Pelvodor", "Pelvodor ICS", "2021", pelvodor);
            // The manifest's Assembly path is ".\Tool.dll", but the generated dtx holds just
            // "Tool.dll", so the relative prefix is stripped.
            provider.SetAddinDllData(Path.Combine(folder, "Tool.addin"));
            provider.CreateDtxFile(folder);
            Assert.Contains("<Parameter Key=\"Assembly\" Value=\"Tool.dll\" />", File.ReadAllText(Path.Combine(folder, "Package.dtx")));
        }

        [Fact]
        public void S4_Uninstall_RemovesFilesFolderAndRegistryKey()
        {
            var folder = TestTools.NewFolder();
            var guid = Guid.NewGuid().ToString();
            RegisterTool(folder, guid);

            // Uninstalling from the InstallInfo.xml written at registration deletes the whole tool
            // folder as well as the guid's registry key.
            new UninstallService(Path.Combine(folder, "InstallInfo.xml"), folder).UninstallApp(null, false);

            Assert.False(Directory.Exists(folder));
            Assert.Null(Registry.CurrentUser.OpenSubKey(RegistyConstants.PathToKeys + "\\" + guid));
        }

        [Fact]
        public void S4_OlderVersionFolders_AreRemoved()
        {
            var root = TestTools.NewFolder();
            var app = Path.Combine(root, "Tools", "2021", "Smart Select");
            Directory.CreateDirectory(Path.Combine(app, "1.0.0"));
            Directory.CreateDirectory(Path.Combine(app, "1.1.0"));

            // With 1.1.0 as the version to keep, the other version folders under
            // root/Tools/2021/Smart Select are deleted: 1.0.0 goes and 1.1.0 stays.
            UninstallService.GetOlderVersionFoldersAndRemove(root, "Tools", "2021", "Smart Select", "1.1.0", null);

            Assert.Equal(new[] { Path.Combine(app, "1.1.0") }, Directory.GetDirectories(app));
        }

        [Fact]
        public void S8_DeactivatedLicenseKeys_AreKeptInTheirFile()
        {
            // The file sits under the common application data folder, in the Dock tools folder for
            // the current Revit version, and is named after that version; it is deleted first so
            // the test starts with no keys.
            var file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "PELRELIA", DockConstant.FolderDockTools, DockConstant.CurrentRevitVersion, DockConstant.CurrentRevitVersion + ".dat");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.Delete(file);

            DeactivationUtils.AddLicenseKeyToFile("AAAAA-BBBBB-CCCCC-DDDDD-EEEEE");
            DeactivationUtils.AddLicenseKeyToFile("FFFFF-GGGGG-HHHHH-IIIII-JJJJJ");
            // Adding two keys and removing the first leaves only the second.
            DeactivationUtils.RemoveLicenseKeyFromFile("AAAAA-BBBBB-CCCCC-DDDDD-EEEEE");
            Assert.Equal(new[] { "FFFFF-GGGGG-HHHHH-IIIII-JJJJJ" }, DeactivationUtils.GetDeactivatedLicensesKeys());

            // After three stray characters are appended, reading returns no keys at all, neither
            // the stored key nor an exception.
            File.AppendAllText(file, "XYZ");
            Assert.Empty(DeactivationUtils.GetDeactivatedLicensesKeys());
            File.Delete(file);
        }

        [Fact]
        public void S9_LogFile_TakesLinesAndExceptions()
        {
            // A fresh guid marks this run's lines, since the log file may already hold lines from
            // earlier runs.
            var marker = Guid.NewGuid().ToString();
            LoggerInternal.WriteLine("line " + marker);
            // In ErrorLog mode the exception is written as "EXCEPTION: " followed by its type name
            // and message.
            LoggerInternal.WriteLine("failure " + marker, new InvalidOperationException("boom " + marker), LoggerInternal.LogMode.ErrorLog);

            var log = File.ReadAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), DockConstant.FolderDockTools, DockConstant.CurrentRevitVersion, "LogT4BDock.txt"));
            Assert.Contains("line " + marker, log);
            Assert.Contains("EXCEPTION: System.InvalidOperationException: boom " + marker, log);
        }

        /// <summary>
        /// Public nested creator that LoadMenus can find by assembly location and full type name;
        /// it returns a menu with a fixed title.
        /// </summary>
        public class MenuCreator : Ac.AppApi.Controllers.Interfaces.IDocableMenuCreator
        {
            public Ac.AppApi.Models.Menu.DocableMenu CreateDocableAplicationMenus(Autodesk.Revit.UI.UIApplication uiApp) => new Ac.AppApi.Models.Menu.DocableMenu { Title = "Smart Select menu" };
        }

        [Fact]
        public void S10_DockableMenu_IsCreatedByTheAppsOwnClass()
        {
            var loader = new DockableMenuLoader(new EventAggregator(), new Autodesk.Revit.UI.UIApplication());
            // Points at the test assembly itself and the nested class's full name, so the loader
            // creates MenuCreator.
            var app = new AppModel { AssemblyLocation = typeof(MenuCreator).Assembly.Location, ClassName = typeof(MenuCreator).FullName };

            var menu = loader.LoadMenus(app);
            Assert.Equal("Smart Select menu", menu.Title);
            // LoadMenus also stores the menu on the AppModel; with an unknown class name it
            // returns null rather than throwing.
            Assert.Same(menu, app.Menu);
            app.ClassName = "NoSuch.Class";
            Assert.Null(loader.LoadMenus(app));
        }

        [Fact]
        public void S11_RibbonLookups_FindPanelsAndNewOnes()
        {
            // The first panel's id contains the tab name and "Select"; the snapshot is taken
            // before a second panel is added, so the difference holds only the new one.
            var tab = new Autodesk.Windows.RibbonTab { Id = "Smart Tools" };
            tab.Panels.Add(new Autodesk.Windows.RibbonPanel { Source = { Id = "CustomCtrl_%Smart Tools%Select", Title = "Smart Select" } });
            Autodesk.Windows.ComponentManager.Ribbon.Tabs.Add(tab);
            var before = RevitRibbonUtils.CollectCurrentTabNamesAndPanelIds();
            tab.Panels.Add(new Autodesk.Windows.RibbonPanel { Source = { Id = "Browser", Title = "Smart Browser" } });

            // The tab list is semicolon-separated; the empty entries and the absent tab add no
            // match, so exactly one tab comes back, with its one matching panel.
            var found = RevitRibbonUtils.Find("Smart Tools;;;Other", "Select", "Smart Select").Single();
            Assert.Same(tab, found.Item1);
            Assert.Equal("Smart Select", found.Item2.Single().Source.Title);
            // The difference is keyed by tab name and lists the ids of panels added since the
            // snapshot.
            Assert.Equal(new[] { "Browser" }, RevitRibbonUtils.CollectDifferenceTabNamesAndPanelIds(before)["Smart Tools"]);
            // The tab is taken off the shared ribbon so other tests do not see it.
            Autodesk.Windows.ComponentManager.Ribbon.Tabs.Remove(tab);
        }

        [Fact]
        public void S12_Translations_ComeFromTheMuiResource()
        {
            // A known key gives its translated text, an unknown key falls back to the default, and
            // ToUpper uppercases what TranslateExtension provides.
            Assert.Equal("About", MuiHelper.TranslateText("buttonAbout", "default"));
            Assert.Equal("default", MuiHelper.TranslateText("noSuchKey", "default"));
            Assert.Equal("WHAT'S NEW?", new TranslateExtension("whatsNewText", "default") { ToUpper = true }.ProvideValue(null));
        }
    }
}
