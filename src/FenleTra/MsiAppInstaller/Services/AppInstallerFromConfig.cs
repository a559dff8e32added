/*
 * Installs add-in packages that arrive as Windows Installer files, from three sources: package
 * paths passed in directly, an XML install configuration found in a folder, or product keys
 * encoded in an installer file name whose apps are then downloaded. The direct and download paths
 * end in InstallApps. InstallApps works out a target folder for each package and runs one external
 * extractor process over all package/folder pairs. It then reads the .addin manifests found in
 * each folder and registers every app it can read through RegistryController. Status text and
 * progress go to the installer session as action-start and progress messages. The static fields
 * are shared between the download methods and their WebClient event handlers, and _session must be
 * set before downloads can report status.
 */
using FenleTra.Dock.Api.Model.Apps;
using FenleTra.Utilities;
using Microsoft.Deployment.WindowsInstaller;
using FenleTra.MsiAppInstaller.Models;
using FenleTra.MsiAppInstaller.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace FenleTra.MsiAppInstaller.Services
{
    public static class AppInstallerFromConfig
    {
        /// <summary>
        /// Set only by InstallAppsFromMsiFileName; read by the download methods, their event
        /// handlers and DownloadAndInstallApps. While it is null, their status and progress
        /// messages are dropped by the null-conditional calls.
        /// </summary>
        static Session _session;
        /// <summary>
        /// Status prefix such as "Downloading X". It is cleared at the start of each download and
        /// reused by HandleDownloadProgress to build the percentage text.
        /// </summary>
        static string _downloadedApp = "";
        /// <summary>
        /// Highest download percentage reported so far for the current file; reset to 0 per
        /// download so repeated progress events add no extra ticks.
        /// </summary>
        static int _progress = 0;

        /// <summary>
        /// Builds one App per package from the product name stored inside it. Each App is marked
        /// free, shown in the favorites tab but not the ribbon, and assigned a product list holding
        /// only its own name. The list then goes to InstallApps. A package that throws while being
        /// read is logged and skipped, and the others continue.
        /// </summary>
        public static void InstallAppsFromFolder(Session session, string[] msiFiles)
        {
            try
            {
                var allMsiApps = new List<App>();
                // The bar gets one step per file, and the increment below runs even after a failed
                // read, so the bar always reaches its end.
                ResetProgressBar(session, msiFiles.Length);
                int loopNo = 1;
                foreach (var msiFile in msiFiles)
                {
                    try
                    {
                        var name = GetAppName(msiFile);
                        var version = GetProductVersion(msiFile);
                        // Shows the position in the batch, e.g. the second of five files gives
                        // "Reading Tool... 2//5"; the double slash is printed literally.
                        StatusMessage(session, string.Format("Reading {0}... {1}//{2}", name, loopNo, msiFiles.Length));

                        // Strips the current version suffix so the same tool has one name across
                        // versions. With suffix V, "Tool V" becomes "Tool". Replace removes every
                        // occurrence of " V", not just the trailing one, so "Tool V Pro V" becomes
                        // "Tool Pro".
                        if (name.EndsWith(" " + AppInstallConstants.CurrentRevitVersion))
                        {
                            name = name.Replace(" " + AppInstallConstants.CurrentRevitVersion, "");
                        }

                        // FinalLocation holds the full package path, which InstallApps reads the
                        // product name and version from again; File is only the file name and is
                        // used in log messages.
                        var msiApp = new App()
                        {
                            Name = name,
                            FinalLocation = msiFile,
                            File = Path.GetFileName(msiFile),
                            IncludeInFavoriteToolsTab = true,
                            IncludeInRibbonMenu = false,
                            BelongsToProducts = new List<string>() { name },
                            IsFree = true
                        };

                        allMsiApps.Add(msiApp);
                    }
                    catch (Exception ex)
                    {
                        // A failure here stops only this file; the loop carries on with the next
                        // package.
                        session.Log(string.Format("ERROR : App read error message:\n{0}.\nStack trace:\n{1}\n{2}", ex.Message, ex.StackTrace, ex));
                    }
                    IncrementProgressBar(session, 1);
                    loopNo++;
                }
                // An empty status clears the last "Reading ..." text from the installer UI.
                StatusMessage(session, "");

                // Nothing is extracted or registered when no package could be read.
                if (!CollectionUtils.IsNullOrEmptyIList(allMsiApps))
                {
                    // The install root (ProgramData or per-user) comes from the global settings,
                    // not from a parameter.
                    InstallApps(SettingsModel.InstallAppsInProgramData, allMsiApps, new RegistryController(), session);
                }
            }
            catch (Exception ex)
            {
                session.Log(string.Format("ERROR : Installing additional apps error message:\n{0}.\nStack trace:\n{1}\n{2}", ex.Message, ex.StackTrace, ex));
            }
        }

        /// <summary>
        /// Looks only for *.xml files in the folder. The first one that deserializes to a non-null
        /// InstallOptions is applied, and the method returns at once, so any later configuration
        /// files are ignored. Files that fail to parse are logged and the next one is tried. A
        /// blank or missing folder is logged and nothing else happens.
        /// </summary>
        public static void InstallAppsFromMsiFilesInFolder(Session session, string folder, bool installInProgramData)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(folder) && Directory.Exists(folder))
                {
                    // Top-level search only; subfolders are not scanned, and which file wins
                    // depends on the order the file system returns them in.
                    var files = Directory.GetFiles(folder, "*.xml");
                    if (files != null && files.Length > 0)
                    {
                        foreach (var file in files)
                        {
                            session?.Log(string.Format("ZalbeTro DOCK : Trying to read installation configuration file:{0}", file));

                            try
                            {

                                var installList = XmlSerializerUtils.DeserializeXmlFromPath
                                  (typeof(InstallOptions), file) as InstallOptions;

                                if (installList != null)
                                {
                                    // ProceedOptions receives the configuration file path and the
                                    // install-root choice, and does the actual work for this
                                    // configuration.
                                    installList.ProceedOptions(session, file, installInProgramData);
                                    return;
                                }
                                else
                                {
                                    // The deserializer gave no InstallOptions object; the loop
                                    // moves on to the next XML file.
                                    session?.Log(string.Format("ERROR : Could not open installation configuration file {0}", file));
                                }
                            }
                            catch (Exception ex)
                            {
                                session?.Log(string.Format("ERROR : Could not open installation configuration file {0}. Error message:\n{1}.\nStack trace:\n{2}", file, ex.Message, ex.StackTrace));
                            }
                        }
                    }
                }
                else
                {
                    session?.Log(string.Format("ERROR : Installation call directory '{0}' could not be found", folder));
                }
            }
            catch (Exception ex)
            {
                session?.Log(string.Format("ERROR : Installing additional apps error message:\n{0}.\nStack trace:\n{1}", ex.Message, ex.StackTrace));
            }
        }

        /// <summary>
        /// Runs in two phases. First, each package is paired with a target folder and appended to
        /// one argument string. One elevated extractor run then unpacks all packages. Second, each
        /// target folder is scanned for .addin manifests, and each manifest's assembly is read and
        /// registered. Failures are logged at package, manifest and whole-call level, so one bad
        /// package does not stop the rest.
        /// </summary>
        public static void InstallApps(bool installAppsInProgramData, List<App> appsMsiFiles, RegistryController appRegisterController, Session session = null)
        {
            try
            {
                // Keeps each App paired with its target folder, in input order, so the second
                // phase can find where each package was extracted.
                var allMsiApps = new List<Tuple<App, string>>();
                string args = "";

                foreach (var msiApp in appsMsiFiles)
                {
                    try
                    {
                        // The folder name comes from the package's own ProductName, not from
                        // msiApp.Name. The folder and the registered name can differ, for example
                        // for downloaded apps whose Name came from the catalog.
                        var name = GetAppName(msiApp.FinalLocation);

                        if (name.EndsWith(" " + AppInstallConstants.CurrentRevitVersion))
                        {
                            name = name.Replace(" " + AppInstallConstants.CurrentRevitVersion, "");
                        }

                        var version = GetProductVersion(msiApp.FinalLocation);
                        // Target layout is root/tools folder/current version/product name/product
                        // version, e.g. name "Tool" and version "1.2.0" end in ...\Tool\1.2.0. A
                        // failed property read returns ".", which as a path segment just refers to
                        // the enclosing folder.
                        var folder = Path.Combine
                            (AppInstallConstants.GetRootFolderForInstall(installAppsInProgramData, Environment.SpecialFolderOption.None)
                            , AppInstallConstants.FolderDockTools
                            , AppInstallConstants.CurrentRevitVersion
                            , name
                            , version);

                        session?.Log(string.Format("ZalbeTro DOCK : Adding app install path {0}", folder));
                        // Arguments are quoted pairs of package path and target folder, e.g. two
                        // packages give "a.msi" "dirA" "b.msi" "dirB". Each path is quoted so
                        // spaces survive the command line.
                        if (string.IsNullOrWhiteSpace(args))
                        {
                            args = "\"" + msiApp.FinalLocation + "\" \"" + folder + "\"";
                        }
                        else
                        {
                            args = args + " \"" + msiApp.FinalLocation + "\" \"" + folder + "\"";
                        }

                       
                        // A package whose name, version or folder lookup throws never reaches this
                        // line. It is left out of both the argument string and the list.
                        allMsiApps.Add(new Tuple<App, string>(msiApp, folder));
                    }
                    catch (Exception ex)
                    {
                        session?.Log(string.Format("ERROR ZalbeTro DOCK : App read error message:\n{0}.\nStack trace:\n{1}", ex.Message, ex.StackTrace));
                    }
                }

                if (!CollectionUtils.IsNullOrEmptyIList(allMsiApps))
                {

                    // A single extractor run handles every package. The process is disposed at the
                    // end of the enclosing block.
                    using var p = new Process();
                    p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    // The extractor is expected next to the installed product files, in the folder
                    // given by ConstantsModel.InstallFolder.
                    p.StartInfo.FileName = ConstantsModel.InstallFolder.LocalPath + "FenleTra.MsiExtractor.exe";
                    session?.Log(string.Format("ZalbeTro DOCK : Starting extraction process with arguments\n {0}", args));
                    session?.Log(string.Format("ZalbeTro DOCK : Starting extraction process {0}", p.StartInfo.FileName));
                    p.StartInfo.Arguments = args;
                    // The "runas" verb asks for elevation, since targets may lie in a machine-wide
                    // folder.
                    p.StartInfo.Verb = "runas";
                    p.Start();
                    // Blocks until the extractor exits. Its exit code is not read, so success is
                    // judged later only by whether each target folder exists.
                    p.WaitForExit();
                    session?.Log(string.Format("ZalbeTro DOCK : Extraction process completed"));

                    if (!CollectionUtils.IsNullOrEmptyIList(allMsiApps))
                    {
                        // Restarts the progress bar for the registration phase, with one step per
                        // package.
                        ResetProgressBar(session, allMsiApps.Count);

                        int loopNo = 1;
                        foreach (var app in allMsiApps)
                        {
                            StatusMessage(session, string.Format("Installing {0}... {1}//{2}", app.Item1.Name, loopNo, allMsiApps.Count));

                            try
                            {
                                session?.Log(string.Format("ZalbeTro DOCK : Analyzing app directory : {0}", app.Item2));
                                // A missing folder means the extractor produced nothing for this
                                // package; it is logged and the package is skipped.
                                if (Directory.Exists(app.Item2))
                                {
                                    session?.Log(string.Format("ZalbeTro DOCK : App directory exist: {0}", app.Item2));
                                    // Searches recursively, so manifests in subfolders are found
                                    // too. Every manifest found is processed, and one package can
                                    // register several apps.
                                    var addinFiles = Directory.GetFiles(app.Item2, "*.addin", SearchOption.AllDirectories);

                                    if (addinFiles.Any())
                                    {
                                        try
                                        {
                                            foreach (var addinFile in addinFiles)
                                            {
                                                session?.Log(string.Format("ZalbeTro DOCK : App Addin file found: {0}", addinFile));
                                                // The manifest's Assembly element names the add-in
                                                // DLL, either as a bare file name or as a path
                                                // relative to the manifest.
                                                var assemblyName = XmlSerializerUtils.RetrieveXmlElementValue(System.Xml.XmlReader.Create(addinFile), "Assembly");
                                                var base_Path = Path.GetDirectoryName(addinFile);

                                                string[] possibleAssemblyPaths = null;

                                                try
                                                {
                                                    // The raw Assembly value is used as the search
                                                    // pattern under the manifest's folder and all its
                                                    // subfolders.
                                                    possibleAssemblyPaths = Directory.GetFiles(base_Path, assemblyName, SearchOption.AllDirectories);
                                                }
                                                catch { possibleAssemblyPaths = null; }

                                                // The retry with only the file-name part runs only
                                                // when the first search threw. A search that
                                                // succeeds but finds nothing is not retried.
                                                if (possibleAssemblyPaths == null)
                                                {
                                                    possibleAssemblyPaths = Directory.GetFiles(base_Path, Path.GetFileName(assemblyName), SearchOption.AllDirectories);
                                                }

                                                if (possibleAssemblyPaths != null && possibleAssemblyPaths.Length > 0)
                                                {
                                                    // When several copies match, the first file returned
                                                    // is used.
                                                    var assemblyPath = possibleAssemblyPaths.First();
                                                    session?.Log(string.Format("ZalbeTro DOCK : Reading app data: {0}", assemblyPath));
                                                    // Reads the app's descriptor from the assembly; a
                                                    // null result is logged and that manifest is
                                                    // skipped.
                                                    var appDesc = PackageReadUtils.ReadAppForDeployment(assemblyPath, session);
                                                    
                                                    if (appDesc != null)
                                                    {

                                                        // The visibility flags from the App entry replace
                                                        // whatever the assembly declares. For example, apps
                                                        // built by this class always get favorites-tab yes
                                                        // and ribbon no.
                                                        appDesc.IsVisibleInAppWindow = app.Item1.IncludeInFavoriteToolsTab;
                                                        appDesc.IsVisibleInRevitRibbon = app.Item1.IncludeInRibbonMenu;
                                                        session?.Log(string.Format("ZalbeTro DOCK : Registering app {0}", appDesc.AppName));
                                                        // The controller is told which session to use before
                                                        // RegisterApp is called.
                                                        appRegisterController.session = session;

                                                        // The model takes identity, version and descriptive
                                                        // fields from the assembly. Display name, product
                                                        // membership and version hash come from the App
                                                        // entry.
                                                        var appModel = new T4RDock.Models.AppModel();
                                                        appModel.Guid = appDesc.AppGUID;

                                                        appModel.Name = app.Item1.Name;
                                                        session?.Log(string.Format("ZalbeTro DOCK : Changed app name to:{0}", appModel.Name));
                                                        appModel.AppShortName = appDesc.AppShortName;

                                                        appModel.AppConfigLocation = appDesc.AppLocation;
                                                        session?.Log("ZalbeTro DOCK : " + appModel.AppConfigLocation);

                                                        appModel.BelongsToProducts = app.Item1.BelongsToProducts;
                                                        appModel.BelongsToProductGroups = app.Item1.BelongsToProductGroups;

                                                        appModel.VersionHash = app.Item1.VersionHash;

                                                        appModel.AssemblyName = appDesc.AssemblyName;
                                                        session?.Log("ZalbeTro DOCK : " + appModel.AssemblyName);

                                                        appModel.Description = appDesc.Description;
                                                        appModel.HelpUrl = appDesc.HelpUrl;

                                                        appModel.IsVisibleInAppWindow = appDesc.IsVisibleInAppWindow;
                                                        appModel.CreateRevitToolbar = appDesc.IsVisibleInRevitRibbon;
                                                        appModel.Status = appDesc.Status;

                                                        appModel.Version = appDesc.Version;

                                                        appModel.RevitToolbarTabName = appDesc.RevitRibbon;
                                                        // The toolbar panel is named after the app's display
                                                        // name, not a value from the assembly.
                                                        appModel.RevitToolbarPanelName = appModel.Name;

                                                        appModel.RevitVersion = appDesc.RevitVersion;

                                                        // Three specific free app names get special
                                                        // handling. Two are renamed, one also gets a new
                                                        // short name, and all three are placed in a fixed
                                                        // pair of product groups with a product list holding
                                                        // only their final name.
                                                        if (appModel.Name == "Smart Browser Free" || appModel.Name == "Cut Opening Free" || appModel.Name == "Smart Select Free")
                                                        {
                                                            if (appModel.Name == "Smart Browser Free")
                                                            {
                                                                appModel.Name = "Smart Browser Freelance";
                                                            }
                                                            else if (appModel.Name == "Smart Select Free")
                                                            {
                                                                appModel.Name = "Smart Select";
                                                                appModel.AppShortName = "Smart Select";
                                                            }

                                                            appModel.BelongsToProductGroups = new List<string>() { "T4R Apps", "T4R Free" };
                                                            appModel.BelongsToProducts = new List<string>() { appModel.Name };
                                                        }

                                                        // Only ever set to Free here. A non-free entry keeps
                                                        // whatever commerce type the model already holds.
                                                        if (app.Item1.IsFree)
                                                        {
                                                            appModel.AppCommerceType = T4RDock.Models.AppCommercialType.Free;
                                                        }


                                                        // The first entry of BelongsToProducts is passed as
                                                        // the main product. An empty list throws here, and
                                                        // the handler below then stops any remaining
                                                        // manifests of this package.
                                                        appRegisterController.RegisterApp(appModel,appModel.BelongsToProducts[0], appModel.BelongsToProductGroups);
                                                    }
                                                    else
                                                    {
                                                        session?.Log(string.Format("ZalbeTro DOCK : App could not be read {0}", app.Item1.FinalLocation));
                                                    }
                                                }
                                                else
                                                {
                                                    session?.Log(string.Format("ZalbeTro DOCK : Application's \"{0}\" install error.\nAssembly file \"{1}\" was not found.", app.Item1.File, assemblyName));
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            session?.Log(string.Format("ERROR : Installing additional apps error message:\n{0}.\nStack trace:\n{1}", ex.Message, ex.StackTrace));
                                        }
                                    }
                                    else
                                    {
                                        session?.Log(string.Format("ERROR : Extracted app:\n{0},\n'addin' file was not found in:\n{1}", app.Item1.File, app.Item2));
                                    }
                                }
                                else
                                {
                                    session?.Log(string.Format("ERROR : Extracted app:\n{0},\nfiles were not found in:\n{1}", app.Item1.File, app.Item2));
                                }
                            }
                            catch (Exception ex)
                            {
                                session?.Log(string.Format("ERROR : Installing additional apps error message:\n{0}.\nStack trace:\n{1}", ex.Message, ex.StackTrace));
                            }

                            // One progress step per package, whether it registered, failed or was
                            // skipped.
                            IncrementProgressBar(session, 1);
                            loopNo++;
                        }
                        StatusMessage(session, "");
                    }
                }
            }
            catch (Exception ex)
            {
                session?.Log(string.Format("ERROR : Installing additional apps error message:\n{0}.\nStack trace:\n{1}", ex.Message, ex.StackTrace));
            }
        }

        /// <summary>
        /// Reads the package's ProductName property; "." if it cannot be read.
        /// </summary>
        public static string GetAppName(string fullPathtoMSi)
        {
            return GetPropertyFromMSI(fullPathtoMSi, "ProductName");
        }

        /// <summary>
        /// Reads the package's ProductVersion property; "." if it cannot be read.
        /// </summary>
        public static string GetProductVersion(string fullPathtoMSi)
        {
            return GetPropertyFromMSI(fullPathtoMSi, "ProductVersion");
        }

        /// <summary>
        /// Opens the package database read-only and runs a one-row query on its Property table. A
        /// blank path, a missing property and any exception all return ".". The database, view and
        /// record are disposed when they go out of scope.
        /// </summary>
        public static string GetPropertyFromMSI(string fullPathtoMSi, string propertyName)
        {
            // The "." placeholder is what callers get whenever no value is read.
            var propertyValue = ".";

            try
            {
                if (!string.IsNullOrWhiteSpace(fullPathtoMSi))
                {
                    using (Database db = new Database(fullPathtoMSi, DatabaseOpenMode.ReadOnly))
                    {
                        // The ? marker is filled by the record passed to Execute, so the property
                        // name is bound as a value rather than spliced into the SQL.
                        string sql = "SELECT Value FROM Property WHERE Property=?";

                        using View view = db.OpenView(sql);
                        view.Execute(new Record(propertyName));

                        using Record rec = view.Fetch();

                        // Column 1 is the Value column; when no row matches, Fetch returns null
                        // and "." is kept.
                        if (rec != null) propertyValue = rec.GetString(1);
                    }
                }
            }
            catch { }

            return propertyValue;
        }

        /// <summary>
        /// Treats each underscore-separated part of the installer's file name as a product key. It
        /// looks each key up in the app store catalog and collects the apps of the matching
        /// product, or of every product in a matching group. Each key's apps are downloaded and
        /// installed before the next key is processed. Names with fewer than four parts are logged
        /// and ignored.
        /// </summary>
        public static void InstallAppsFromMsiFileName(Session session, string msiName)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(msiName))
                {
                    // E.g. "Setup_A_B_C.msi" splits into "Setup", "A", "B" and "C"; the extension
                    // is dropped first.
                    var msiFileSplit = Path.GetFileNameWithoutExtension(msiName).Split('_');

                    // Four or more parts are required, but every part, including the first, is
                    // then looked up as a key.
                    if (msiFileSplit.Length >= 4)
                    {
                        // Stored so the download methods and their event handlers can send status
                        // and progress to this session.
                        _session = session;
                        var appProvider = new AppStoreSourceProvider();
                        var products = appProvider.GetAllProducts();
                        List<T4RDock.Models.AppModel> appsToDownload = new List<T4RDock.Models.AppModel>();

                        foreach (var product in msiFileSplit)
                        {
                            session.Log("ZalbeTro DOCK : Looking for key: " + product);

                            var msiInstallKey = product;

                            // File names cannot carry "&", so two keys are mapped to catalog names
                            // that contain an ampersand.
                            if (msiInstallKey == "Curtain Walls Panels")
                            {
                                msiInstallKey = "Curtain Walls & Panels";
                            }
                            else if (msiInstallKey == "Sort And Cope")
                            {
                                msiInstallKey = "Sort & Cope";
                            }

                            // Exact, case-sensitive match on the catalog name; the first match
                            // wins.
                            var productToInstall = products.Where(p => p.Name == msiInstallKey).FirstOrDefault();

                            if (productToInstall != null)
                            {
                                List<T4RDock.Models.ProductModel> productGroups = null;
                                // A non-root product also gets the names of every group that lists
                                // it, so its apps are tied to those groups too.
                                if (!productToInstall.IsRootProduct)
                                {
                                    productGroups = products.Where(p => p.Type == T4RDock.Models.ProductType.ProductGroup
                                    && p.Products.Any(f => f.Name == msiInstallKey)).ToList();
                                }

                                // A single product contributes apps only if all of its features
                                // have an installer URL. An app is skipped if the list already has
                                // one with the same Guid or internal short name. The catalog's own
                                // feature objects are changed in place to record membership.
                                if (productToInstall.Type == T4RDock.Models.ProductType.Product)
                                {
                                    if (productToInstall != null)
                                    {
                                        if (CollectionUtils.IsNullOrEmptyIList(productToInstall.Features) == false)
                                        {
                                            if (productToInstall.Features.All(x => !string.IsNullOrWhiteSpace(x.InstallerUrl)))
                                            {
                                                session.Log("ZalbeTro DOCK : Install key :" + msiInstallKey + " found");
                                                foreach (var app in productToInstall.Features)
                                                {
                                                    if (!appsToDownload.Any(x => x.Guid == app.Guid || x.AppShortNameInternal == app.AppShortNameInternal))
                                                    {
                                                        app.BelongsToProducts.Add(productToInstall.Name);

                                                        if (productGroups != null && productGroups.Count > 0)
                                                        {
                                                            app.BelongsToProductGroups.AddRange(productGroups.Select(s => s.Name));
                                                        }

                                                        session.Log("ZalbeTro DOCK : Adding app :" + app.Name + " found");

                                                        appsToDownload.Add(app);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (productToInstall.Type == T4RDock.Models.ProductType.ProductGroup)
                                {
                                    // For a group, each child product is handled like a single
                                    // product, and each added app records both the child product
                                    // and the group name.
                                    foreach (var prod in productToInstall.Products)
                                    {
                                        if (prod != null)
                                        {
                                            if (CollectionUtils.IsNullOrEmptyIList(prod.Features) == false)
                                            {
                                                if (prod.Features.All(x => !string.IsNullOrWhiteSpace(x.InstallerUrl)))
                                                {
                                                    session.Log("ZalbeTro DOCK : Install key :" + prod + " found");
                                                    foreach (var app in prod.Features)
                                                    {
                                                        if (!appsToDownload.Any(x => x.Guid == app.Guid || x.AppShortNameInternal == app.AppShortNameInternal))
                                                        {
                                                            app.BelongsToProducts.Add(prod.Name);
                                                            app.BelongsToProductGroups.Add(productToInstall.Name);
                                                            appsToDownload.Add(app);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // Downloads and installs this key's apps right away and then empties
                            // the list. Duplicates are therefore only skipped within one key, and
                            // the "continue" skips the "no apps" log below.
                            if (!CollectionUtils.IsNullOrEmptyIList(appsToDownload))
                            {
                                if (appsToDownload.All(x => !string.IsNullOrWhiteSpace(x.InstallerUrl)))
                                {
                                    session.Log("ZalbeTro DOCK : Apps download start");
                                    DownloadAndInstallApps(appsToDownload, session);
                                    appsToDownload.Clear();
                                    continue;
                                }
                            }

                            // Reached when the key is unknown, or when none of its products had a
                            // full set of installer URLs.
                            session.Log("ZalbeTro DOCK : No apps were found");
                        }
                    }
                    else
                    {
                        session.Log("ZalbeTro DOCK : No key found in installer name");
                    }
                }
            }
            catch (Exception ex)
            {
                session?.Log(string.Format("ERROR : Installing additional apps error message:\n{0}.\nStack trace:\n{1}", ex.Message, ex.StackTrace));
            }
        }

        /// <summary>
        /// Downloads the apps, then turns each one whose file is on disk into an App entry. The
        /// entry carries the catalog name, product lists and version hash, so InstallApps registers
        /// it under those values. IsFree is not set here.
        /// </summary>
        public static void DownloadAndInstallApps(List<T4RDock.Models.AppModel> apps, Session session)
        {
            var downloadedApps = DownloadApps(session, apps);

            var allMsiApps = new List<App>();

            foreach (var downloadedApp in downloadedApps)
            {
                // A missing file means the download failed; that app is skipped.
                if (File.Exists(downloadedApp.TempInstallLocation))
                {
                    var msiApp = new App()
                    {
                        FinalLocation = downloadedApp.TempInstallLocation,
                        File = Path.GetFileName(downloadedApp.TempInstallLocation),
                        IncludeInFavoriteToolsTab = true,
                        IncludeInRibbonMenu = false,

                        Name = downloadedApp.Name,
                        Url = downloadedApp.InstallerUrl,

                        BelongsToProducts = downloadedApp.BelongsToProducts,
                        BelongsToProductGroups = downloadedApp.BelongsToProductGroups,
                        VersionHash = downloadedApp.VersionHash
                    };

                    allMsiApps.Add(msiApp);
                }
            }

            if (!CollectionUtils.IsNullOrEmptyIList(allMsiApps))
            {
                session.Log("ZalbeTro DOCK : Apps installation begins");
                // Status and installation report to the stored _session, not to the session
                // parameter.
                StatusMessage(_session, "Installing...");
                InstallApps(SettingsModel.InstallAppsInProgramData, allMsiApps, new RegistryController(), _session);
            }
        }

        /// <summary>
        /// Removes null entries and entries without an installer URL from the caller's list in
        /// place. The rest are downloaded one at a time into a fresh temporary folder. Only apps
        /// whose file exists afterwards are returned. An empty input, a folder that cannot be
        /// created or any exception outside the per-app handler gives an empty list.
        /// </summary>
        public static List<T4RDock.Models.AppModel> DownloadApps(Session session, List<T4RDock.Models.AppModel> apps)
        {
            if (!CollectionUtils.IsNullOrEmptyIList(apps))
            {
                apps.RemoveAll(x => x == null || string.IsNullOrWhiteSpace(x.InstallerUrl));
                if (!CollectionUtils.IsNullOrEmptyIList(apps))
                {
                    var tempFolder = InputOutputUtils.GetTemporaryPath();
                    try
                    {
                        Directory.CreateDirectory(tempFolder);

                        if (Directory.Exists(tempFolder))
                        {
                            var downloadedApps = new List<T4RDock.Models.AppModel>();
                            foreach (var app in apps)
                            {
                                try
                                {
                                    // TempInstallLocation is only set inside DownloadAppSync, so
                                    // this logs whatever value the model held before this
                                    // download.
                                    session.Log("ZalbeTro DOCK : Downloading app " + app.TempInstallLocation);
                                    var downloadedApp = DownloadAppSync(app, tempFolder);
                                    // Success is checked by file existence, not by an error from
                                    // the transfer.
                                    if (!string.IsNullOrWhiteSpace(downloadedApp.TempInstallLocation) &&
                                        InputOutputUtils.FileExists(downloadedApp.TempInstallLocation))
                                    {
                                        StatusMessage(_session, (app.TempInstallLocation + " downloaded successfully"));
                                        session.Log("ZalbeTro DOCK : App downloaded successfully " + app.Name);
                                        downloadedApps.Add(downloadedApp);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // One failed download is logged and the loop moves on to the
                                    // next app.
                                    session?.Log(string.Format("ERROR ZalbeTro DOCK : App download error message:\n{0}.\nStack trace:\n{1}", ex.Message, ex.StackTrace));
                                    continue;
                                }
                            }

                            if (!CollectionUtils.IsNullOrEmptyIList(downloadedApps))
                            {
                                return downloadedApps;
                            }
                        }
                    }
                    catch { }
                }
            }

            return new List<T4RDock.Models.AppModel>();
        }

        /// <summary>
        /// Downloads one installer to tempFolder under the file name taken from its URL, e.g.
        /// ".../Tool.msi" becomes tempFolder\Tool.msi. The asynchronous transfer is turned into a
        /// blocking call by waiting on a monitor that the completion handler pulses. The bar is
        /// reset to 100 steps for each download.
        /// </summary>
        public static T4RDock.Models.AppModel DownloadAppSync(T4RDock.Models.AppModel app, string tempFolder)
        {
            ResetProgressBar(_session, 100);
            _progress = 0;
            _downloadedApp = "";

            var downloadUrl = app.InstallerUrl;
            var localFile = Path.GetFileName(downloadUrl);
            var finalLocation = Path.Combine(tempFolder, localFile);

            // An old copy is deleted first, so the download below normally runs. The code after
            // this block is reached only if deletion left the file in place.
            if (InputOutputUtils.FileExists(finalLocation))
            {
                InputOutputUtils.DeleteFile(finalLocation);
            }

            if (!InputOutputUtils.FileExists(finalLocation))
            {
                using (var wc = new System.Net.WebClient())
                {
                    try
                    {
                        // The default system proxy is used with the current user's network
                        // credentials when UseDefaultProxy is set. Errors setting the proxy are
                        // ignored and the download goes ahead with the client's default settings.
                        if (AppStoreSourceProvider.UseDefaultProxy && !Equals(System.Net.WebRequest.DefaultWebProxy.GetProxy(new Uri(downloadUrl)), downloadUrl))
                        {
                            var proxy = new System.Net.WebProxy(System.Net.WebRequest.DefaultWebProxy.GetProxy(new Uri(downloadUrl)), false);
                            proxy.Credentials = System.Net.CredentialCache.DefaultNetworkCredentials;
                            wc.Proxy = proxy;
                        }
                    }
                    catch { }

                    _downloadedApp = "Downloading " + app.Name;
                    StatusMessage(_session, _downloadedApp);
                    wc.DownloadProgressChanged += HandleDownloadProgress;
                    wc.DownloadFileCompleted += HandleDownloadComplete;
                    // The same object serves as the monitor lock and as the UserState passed to
                    // DownloadFileAsync, which is how the completion handler finds it.
                    var syncObject = new object();

                    // Set before the transfer starts, so the caller checks the path for existence
                    // rather than trusting it.
                    app.TempInstallLocation = finalLocation;

                    // Monitor.Wait releases the lock while waiting, so the completion handler can
                    // acquire it and call Pulse. The lock is taken before the download starts, so
                    // this thread holds it by the time completion can fire.
                    lock (syncObject)
                    {

                        wc.DownloadFileAsync(new Uri(downloadUrl), finalLocation, syncObject);
                        System.Threading.Monitor.Wait(syncObject);
                        return app;
                    }
                }
            }
            app.TempInstallLocation = finalLocation;
            return app;
        }

        /// <summary>
        /// Wakes the thread blocked in DownloadAppSync. WebClient raises this event on success,
        /// error and cancellation alike, so the waiter is released in every case; the error itself
        /// is not inspected.
        /// </summary>
        public static void HandleDownloadComplete(object sender, System.ComponentModel.AsyncCompletedEventArgs args)
        {
            lock (args.UserState)
            {
                System.Threading.Monitor.Pulse(args.UserState);
            }
        }

        /// <summary>
        /// Adds one bar step and updates the percentage text only when the percentage rises, e.g.
        /// 0→5 gives a step, a repeated 5 gives none. A jump from 10 to 25 still adds a single
        /// step, so the 100-step bar may not fill completely.
        /// </summary>
        public static void HandleDownloadProgress(object sender, System.Net.DownloadProgressChangedEventArgs args)
        {
            try
            {
                if ((_progress - args.ProgressPercentage) < 0)
                {
                    _progress = args.ProgressPercentage;
                    StatusMessage(_session, string.Format("{0}... {1}%", _downloadedApp, args.ProgressPercentage));
                    IncrementProgressBar(_session, 1);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Blocking download for an AppDescription, with no monitor needed. Transfer errors from
        /// DownloadFile are not caught here and reach the caller. InstallTempFilePath is set only
        /// when the file exists afterwards.
        /// </summary>
        public static FenleTra.Dock.Api.Model.Apps.AppDescription DownloadAppSync(FenleTra.Dock.Api.Model.Apps.AppDescription app
       , string tempFolder)
        {
            using (var wc = new System.Net.WebClient())
            {
                var downloadUrl = app.InstallerUrl;
                var localFile = Path.GetFileName(downloadUrl);
                var finalLocation = Path.Combine(tempFolder, localFile);

                if (InputOutputUtils.FileExists(finalLocation))
                {
                    InputOutputUtils.DeleteFile(finalLocation);
                }

                if (!InputOutputUtils.FileExists(finalLocation))
                {
                    try
                    {
                        if (AppStoreSourceProvider.UseDefaultProxy && !Equals(System.Net.WebRequest.DefaultWebProxy.GetProxy(new Uri(downloadUrl)), downloadUrl))
                        {
                            var proxy = new System.Net.WebProxy(System.Net.WebRequest.DefaultWebProxy.GetProxy(new Uri(downloadUrl)), false);
                            proxy.Credentials = System.Net.CredentialCache.DefaultNetworkCredentials;
                            wc.Proxy = proxy;
                        }
                    }
                    catch { }

                    StatusMessage(_session, "Downloading " + app.AppName);
                    wc.DownloadProgressChanged += wc_DownloadProgressChangedTask;
                    wc.DownloadFile(new Uri(downloadUrl), finalLocation);
                    if (InputOutputUtils.FileExists(finalLocation))
                    {
                        app.InstallTempFilePath = finalLocation;
                    }
                    return app;
                }
                app.InstallTempFilePath = finalLocation;
            }
            return app;
        }

        /// <summary>
        /// Attached during downloads but does nothing, so the blocking overload reports no
        /// progress.
        /// </summary>
        public static void wc_DownloadProgressChangedTask(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
        }

        #region Messaging
        /// <summary>
        /// Sends an action-start style message. Field 1 is a fixed action label, field 2 carries
        /// the status text shown to the user, and field 3 is the template text. With a null session
        /// nothing is sent.
        /// </summary>
        public static void StatusMessage(Session session, string status, InstallMessage installMessageEnum = InstallMessage.ActionStart)
        {
            Record record = new Record(3);
            record[1] = "App download status";
            record[2] = status;
            record[3] = "Incrementing";
            session?.Message(installMessageEnum, record);
        }

        /// <summary>
        /// A progress record with field 1 = 0 resets the installer's bar. Field 2 is the total
        /// number of steps and field 3 = 0 makes it move forward.
        /// </summary>
        public static void ResetProgressBar(Session session, int totalStatements)
        {
            Record record = new Record(3);
            record[1] = 0;
            record[2] = totalStatements;
            record[3] = 0;
            session?.Message(InstallMessage.Progress, record);
        }

        /// <summary>
        /// Field 1 = 2 asks the installer to move the bar forward by field 2 steps. Despite the
        /// parameter name, the value is a step count, and every caller here passes 1.
        /// </summary>
        public static void IncrementProgressBar(Session session, int progressPercentage)
        {
            Record record = new Record(3);
            record[1] = 2;
            record[2] = progressPercentage;
            record[3] = 0;
            session?.Message(InstallMessage.Progress, record);
        }
        #endregion
    }
}
