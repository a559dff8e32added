/*
 * Installs and registers the apps that belong to products. Each public entry point runs two
 * phases. First it picks the apps that are not at the latest version and installs the
 * AppGuid.ValrizoForRevit feature through msiexec. All other apps go to a single batch run of an
 * extractor executable, which also sets each app's InstallPathFinal. Then it scans each extracted
 * folder for .addin files, finds the assembly each one names, reads an app model from it and
 * writes that model to the registry. Failures for a single app are logged and skipped. Most
 * failures in the first phase publish ErrorOccuredEvent and return null. The class keeps only its
 * two injected fields, and per-call data travels on the AppModel and ProductModel objects.
 */
using FenleTra.T4RDock.Services.Installation.GenericTools;
using FenleTra.T4RDock.Services.Logger;
using FenleTra.T4RDock.Services.Utils;
using FenleTra.MsiAppInstaller;
using FenleTra.MsiAppInstaller.Models;
using FenleTra.MsiAppInstaller.Services;
using FenleTra.T4RDock.Events;
using FenleTra.T4RDock.Models;
using FenleTra.T4RDock.Models.Constants;
using FenleTra.T4RDock.Models.ExtensionMethods;
using FenleTra.T4RDock.Models.Helper;
using FenleTra.T4RDock.Mui;
using FenleTra.Utilities;
using Prism.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;

namespace FenleTra.T4RDock.Services.Installation
{
    /// <summary>
    /// Keeps no per-call state in fields; every call works on the models passed in and on the file
    /// system and registry.
    /// </summary>
    public class AppInstaller : IAppInstaller
    {
        /// <summary>
        /// Used to publish ErrorOccuredEvent messages for the user, and handed to every
        /// ReadAppFromDtx instance this class creates.
        /// </summary>
        private IEventAggregator _eventAggregator;
        /// <summary>
        /// Used only by RegisterInstalledApp; the AppConfiguration writes in the install methods
        /// build their own RegistryController instead.
        /// </summary>
        private RegistryController _registryController;

        #region public methods
        /// <summary>
        /// Stores both dependencies as given, without validation.
        /// </summary>
        public AppInstaller(IEventAggregator eventAggregator, RegistryController registryController)
        {
            _eventAggregator = eventAggregator;

            _registryController = registryController;
        }

        /// <summary>
        /// InstallProduct: extracts the apps from the product installer is if the product is not installed. Also gets the apps from the product and subproducts
        /// and if they are not installed extracts and installs them.
        /// </summary>
        /// <param name="product">the product model to install apps for</param>
        /// <returns>a list of all the apps that were installed for the given product and subproducts.</returns>
        public List<AppModel> InstallProduct(ProductModel product)
        {
            // A null product yields null rather than an empty list, so callers must check for null
            // before using the result.
            if (product == null)
            {
                LoggerInternal.WriteLine($"ErrId:9dcc9583-6777-4dde-bd79-a3c9bfdfa106\nInstallProduct -> product is null\n(nothing to install)");
                return null;
            }

            // add collects features for the batch extractor; addOutsideDock collects the
            // ValrizoForRevit feature, which msiexec installs instead and which never reaches add.
            var add = new List<AppModel>();
            var addOutsideDock = new List<AppModel>();

            try
            {
                // Partition pass: ValrizoForRevit is queued only when it is not already installed
                // externally, whatever its AppInstallStatus; every other feature is queued unless
                // it is already InstalledOnPcLatest.
                foreach (var feature in product.Features)
                {
                    if (feature.Guid == AppGuid.ValrizoForRevit)
                    {
                        if (!ExternalToolExtension.IsValrizoT4RExternalInstalled())
                        {
                            addOutsideDock.Add(feature);
                        }
                    }
                    else if (feature.AppInstallStatus != AppStoreStatus.InstalledOnPcLatest)
                    {
                        add.Add(feature);
                    }
                }

                if (addOutsideDock.Any())
                {
                    // Runs msiexec synchronously for each queued installer, so the check below
                    // sees the result of the install.
                    InstallAppsOutsideDockFromMsi(addOutsideDock);

                    // Only after the external install is detected is AppConfiguration written as
                    // an empty string under the registry key of the first outside-dock app, which
                    // here is always the ValrizoForRevit feature.
                    if (addOutsideDock.FirstOrDefault(f => f.Guid == AppGuid.ValrizoForRevit) != null && ExternalToolExtension.IsValrizoT4RExternalInstalled())
                    {
                        RegistryUtils.CreateUpdateValueKey(new RegistryController().GetAppRegistryKey(addOutsideDock.FirstOrDefault()), "AppConfiguration", string.Empty);
                    }
                }
                if (add.Any())
                {
                    // One extractor run handles all queued apps and sets each one's
                    // InstallPathFinal; the second phase below depends on those paths.
                    ExtractApps(add);
                }
            }
            catch (Exception ex)
            {
                LoggerInternal.WriteLine($"ErrId:d67e4ae2e80c4056b79b93e836648489\nInstallProduct failure", ex);
                // If the external ValrizoForRevit install is present despite the exception, the
                // error is only logged and the method falls through to the registration phase;
                // otherwise the user sees the error and the call returns null.
                if (product.Features.Any(x => x.Guid == AppGuid.ValrizoForRevit) && ExternalToolExtension.IsValrizoT4RExternalInstalled())
                {
                    LoggerInternal.WriteLine("Info:82bf571d-179d-4aa5-ad1c-4e48e4e54a19\nValrizo T4R External installed with Exception");
                }
                else
                {
                    _eventAggregator.GetEvent<ErrorOccuredEvent>().Publish(new ErrorOccuredEventArgs { Message = string.Format(MuiHelper.TranslateText("messageUnexpectedError", "Unexpected error occurred:\n{0}"), ex.Message) });
                    return null;
                }
            }

            try
            {
                var extractedApps = new List<AppModel>();
                // Chosen by AppInstallStatus, which nothing earlier in this method changes, so
                // these are features that were already at the latest version; they are registered
                // again and reported without reinstalling.
                var installedCollection = product.Features.Where(f => f.AppInstallStatus == AppStoreStatus.InstalledOnPcLatest).ToList();
                foreach (var installedApp in installedCollection)
                {
                    installedApp.CreateRevitToolbar = true;
                    RegisterInstalledApp(installedApp, product);
                    installedApp.RecentlyInstalled = true;
                    extractedApps.Add(installedApp);
                }

                // add never contains ValrizoForRevit, so that feature is never passed to
                // InstallFeature from here.
                if (!add.IsNullOrEmptyIList())
                {
                    foreach (var app in add)
                    {
                        if (app != null)
                        {
                            try
                            {
                                // Writes the AppId and dtx files that a generic tool lacks into
                                // the extracted folder before InstallFeature tries to read the
                                // app; the out path is discarded.
                                GenerateMissingFilesForUnsupportedTool(app, out var _);
                                // A null result means no .addin produced an app; that feature is
                                // skipped without a log line while the others continue.
                                var extractedApp = InstallFeature(app, product);
                                if (extractedApp == null)
                                {
                                    continue;
                                }
                                else
                                {
                                    extractedApp.RecentlyInstalled = true;
                                    extractedApps.Add(extractedApp);
                                }
                            }
                            catch (Exception ex)
                            {
                                // Catches per feature so that one failing app does not stop the
                                // rest; the failure is only logged.
                                LoggerInternal.WriteLine($"ErrId:2284ff1605cc47879ae074e7a1c60137\nInstallMultipleProducts feature install failure", ex);
                            }
                        }
                    }
                }
                // The list mixes the caller's own models for apps that were already installed with
                // the models newly read by InstallFeature.
                return extractedApps;
            }
            catch (Exception ex)
            {
                LoggerInternal.WriteLine($"ErrId:5afe451cb6954ba7923567d55de09b48\nInstallProduct failure", ex);
                _eventAggregator.GetEvent<ErrorOccuredEvent>().Publish(new ErrorOccuredEventArgs { Message = string.Format(MuiHelper.TranslateText("messageUnexpectedError", "Unexpected error occurred:\n{0}"), ex.Message) });
            }

            // Reached only when the second phase throws outside the per-feature catch, after the
            // user has been shown the error.
            return null;
        }

        /// <summary>
        /// InstallMultipleProducts gets all the apps from the products and sub products and 
        /// </summary>
        /// <param name="products"></param>
        /// <returns>
        /// It extracts the apps for the products if the product is not installed (versions mismatch).
        /// Then returns a list of all the apps that were installed
        /// </returns>
        public List<AppModel> InstallMultipleProducts(IEnumerable<ProductModel> products)
        {
            var apps = new List<AppModel>();

            try
            {
                // Flattens every product's single apps into one list of those not at the latest
                // version; there is no grouping by Guid, so an app listed by two products appears
                // once per product.
                apps = products.SelectMany(a => a.GetSingleApps(false).Where(p => p.AppInstallStatus != AppStoreStatus.InstalledOnPcLatest)).ToList();

                // An empty list skips the extractor run entirely.
                if (apps.Count != 0)
                {
                    ExtractApps(apps);
                }
            }
            catch (Exception ex)
            {
                LoggerInternal.WriteLine($"ErrId:365d0a69a3594252bfe2e897c4da569a\nInstallMultipleProducts failure", ex);
                _eventAggregator.GetEvent<ErrorOccuredEvent>().Publish(new ErrorOccuredEventArgs { Message = string.Format(MuiHelper.TranslateText("messageUnexpectedError", "Unexpected error occurred:\n{0}"), ex.Message) });
                // Any failure before or during extraction aborts the whole call with null after
                // notifying the user.
                return null;
            }

            try
            {
                var list = new List<AppModel>();

                foreach (var product in products)
                {
                    // Apps already at the latest version are registered again for each product
                    // that lists them, with CreateRevitToolbar set; RecentlyInstalled keeps its
                    // value.
                    foreach (var app in product.GetSingleApps(false).Where(f => f.AppInstallStatus == AppStoreStatus.InstalledOnPcLatest).ToList())
                    {
                        app.CreateRevitToolbar = true;
                        RegisterInstalledApp(app, product);
                        list.Add(app);
                    }

                    if (!apps.IsNullOrEmptyIList())
                    {
                        // Picks the extracted apps that belong to this product by Guid, so each
                        // one is registered under the product being iterated.
                        foreach (var app in apps.Where(a => product.GetSingleApps(false).Any(f => f.Guid == a.Guid)).ToList())
                        {
                            try
                            {
                                if (app != null)
                                {
                                    // No missing-file generation runs before InstallFeature on
                                    // this path, unlike InstallProduct.
                                    AppModel extractedApp = InstallFeature(app, product);

                                    if (extractedApp != null)
                                    {
                                        extractedApp.RecentlyInstalled = true;
                                        list.Add(extractedApp);
                                    }
                                    else
                                    {
                                        LoggerInternal.WriteLine($"InfoId:e7e6fb3f-e72a-4dc0-81ce-48f06fabdd6a\nInstal feature failed\n" + app.AppShortName);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                LoggerInternal.WriteLine($"ErrId:d386a9b6ce1e44ce8565dab913ca6287\nInstallMultipleProducts feature install failure", ex);
                            }
                        }
                    }
                }
                // Per-app failures are only logged, so the list may hold fewer entries than apps;
                // null comes back only when the outer loop itself throws.
                return list;
            }
            catch (Exception ex)
            {
                LoggerInternal.WriteLine($"ErrId:923b8c1ddba54a27bfb35096fd478b44\nInstallMultipleProducts failure", ex);
            }

            return null;
        }

        /// <summary>
        /// InstallAppsForProduct: gets all the apps in the product that should be installed update for the product. 
        ///                        For each app in apps gets the appropriate data from Model.appsettings.json file and
        ///                        extract each app to \appFolder\dockTools\product specific master path data
        /// </summary>
        /// <param name="product">model of the product to get the apps from</param>
        /// <returns>if succefull returns a list of all the installed apps else returns null</returns>
        public List<AppModel> InstallProductUpdate(ProductModel product)
        {
            var apps = new List<AppModel>();
            try
            {
                // Selects every app not at the latest version, so new and outdated apps alike are
                // extracted; InstallMultipleProductUpdates takes only InstalledOnPcNeedsUpdate.
                apps = product.GetSingleApps(false).Where(f => f.AppInstallStatus != AppStoreStatus.InstalledOnPcLatest).ToList();

                // Both log lines record the state before extraction, so the InstallPathFinal
                // values shown are the ones the models arrived with.
                LoggerInternal.WriteLine($"MessageId:5b4eebd48776496da67f8db9677bc57e\nappsTo Install names list:\n " +
                    $"{string.Join("\n", apps.Select(x => string.IsNullOrEmpty(x.Name) ? "name = null or empty" : x.Name))}");
                LoggerInternal.WriteLine($"MessageId:edcd70374d8841ec992dbed55faedb01\nappsTo Install Install Path Final list:\n " +
                    $"{string.Join("\n", apps.Select(x => string.IsNullOrEmpty(x.InstallPathFinal) ? "InstallPathFinal = null or empty" : x.InstallPathFinal))}");

                // No ValrizoForRevit split is made here; every selected app goes to the extractor.
                ExtractApps(apps);
            }
            catch (Exception ex)
            {
                LoggerInternal.WriteLine($"ErrId:fec437f621934cf3a62b4866078bd7ee\nUnexpected error occurred", ex);
                _eventAggregator.GetEvent<ErrorOccuredEvent>().Publish(new ErrorOccuredEventArgs { Message = string.Format(MuiHelper.TranslateText("messageUnexpectedError", "Unexpected error occurred:\n{0}"), ex.Message) });
                return null;
            }

            try
            {
                var extractedApps = new List<AppModel>();
                if (!apps.IsNullOrEmptyIList())
                {
                    foreach (var extractedApp in apps)
                    {
                        if (extractedApp != null)
                        {
                            // Runs after extraction so that generic-tool files exist in the new
                            // folder before the .addin scan below.
                            GenerateMissingFilesForUnsupportedTool(extractedApp, out var _);
                            // The placeholders keep the messages below readable when the model
                            // lacks a name or a path.
                            var appName = extractedApp.Name ?? "appName is null";
                            var installFolderFinal = extractedApp.InstallPathFinal ?? "Install_Path_Final_is_null";

                            #region debug info
                            if (string.IsNullOrEmpty(extractedApp.Name))
                            {
                                LoggerInternal.WriteLine($"ErrId:bc2a73751e6344e3a0ba45af6ffe7874\nUnexpected error occurred\nextracted App.Name ->Null Or Empty");
                            }
                            if (string.IsNullOrEmpty(extractedApp.InstallPathFinal))
                            {
                                LoggerInternal.WriteLine($"ErrId:6e30307ad2d349c28120582d2ab03b59\nUnexpected error occurred\nInstallPathFinal ->Null Or Empty");
                            }
                            #endregion

                            // For a generic tool with several .addin files, GetAddinFiles may
                            // return only the current version's file; otherwise it returns every
                            // .addin under InstallPathFinal.
                            var addins = GetAddinFiles(extractedApp, out GenericToolsProvider genericToolsProvider);
                            if (addins != null && addins.Any())
                            {
                                try
                                {
                                    // Unlike InstallFeature, this loop does not stop at the first
                                    // success: each .addin whose assembly is found adds its own
                                    // entry, so one app can contribute several models.
                                    foreach (string addin in addins)
                                    {
                                        try
                                        {
                                            using XmlReader xmlReader = XmlReader.Create(addin);
                                            // Only the file name of the Assembly value is kept;
                                            // for example, a value of Sub\Tool.dll searches for
                                            // Tool.dll.
                                            var assemblyLocation = XmlSerializerUtils.RetrieveXmlElementValue(xmlReader, "Assembly");
                                            var fileName = assemblyLocation.Split('\\').Last().ToString();
                                            var directoryPath = Path.GetDirectoryName(addin);
                                            // Searches recursively from the .addin's folder
                                            // because the Assembly value may point into a
                                            // subfolder.
                                            var files = Directory.GetFiles(directoryPath, fileName, SearchOption.AllDirectories);
                                            if (files != null && files.Length > 0)
                                            {
                                                // Sorting by full-path length picks the match
                                                // nearest the top of the tree; for example,
                                                // C:\A\Tool.dll (13 characters) wins over
                                                // C:\A\Old\Tool.dll (17).
                                                files = files.OrderBy(x => x.Length).ToArray();
                                                var appReader = new ReadAppFromDtx(_eventAggregator);
                                                var app = appReader.ReadApp(extractedApp, files[0]);
                                                if (app != null)
                                                {
                                                    // This path neither sets CreateRevitToolbar nor
                                                    // calls SetAddinDllData, both of which
                                                    // InstallFeature does.
                                                    RegisterInstalledApp(app, product);
                                                    app.RecentlyInstalled = true;
                                                    extractedApps.Add(app);
                                                }
                                            }
                                            else
                                            {
                                                // A missing assembly is both logged and shown to the
                                                // user, and then the next .addin is tried.
                                                LoggerInternal.WriteLine($"ErrId:75a2642ea23244a0a188eed7f28361a8\nUnexpected error occurred" +
                                                                                            $"\nApplication's {appName} install error.\nAssembly file {fileName} was not found.");
                                                _eventAggregator.GetEvent<ErrorOccuredEvent>().Publish(new ErrorOccuredEventArgs { Message = string.Format(MuiHelper.TranslateText("messageAppDllFileNotFound", "Application's \"{0}\" install error.\nAssembly file \"{1}\" was not found."), appName, fileName) });
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // Errors from one .addin, including unreadable XML,
                                            // are logged and the loop moves on to the next file.
                                            LoggerInternal.WriteLine($"ErrId:1a0bb15ccf3a447dae75f7991b39e901\nUnexpected error occurred", ex);
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    LoggerInternal.WriteLine($"ErrId:149e71bcef0847caaeecc5a4f5809935\nUnexpected error occurred", ex);
                                    _eventAggregator.GetEvent<ErrorOccuredEvent>().Publish(new ErrorOccuredEventArgs { Message = string.Format(MuiHelper.TranslateText("messageUnexpectedError", "Unexpected error occurred:\n{0}"), ex.Message) });
                                }
                            }
                            else
                            {
                                #region debugging info for addins not found case
                                // Reached when no .addin was found, including when
                                // InstallPathFinal is empty or the folder does not exist.
                                LoggerInternal.WriteLine($"ErrId:902bbdd46b3b4d84b57e095d4a14fdb3\nUnexpected error occurred\naddin file was not found " + appName + "\n" + installFolderFinal);
                                _eventAggregator.GetEvent<ErrorOccuredEvent>().Publish(new ErrorOccuredEventArgs { Message = string.Format(MuiHelper.TranslateText("messageInstalledAppFilesNotFound", "Extracted app:\n{0},\naddin file was not found in:\n{1}"), appName, installFolderFinal) });
                                #endregion
                            }
                        }
                    }
                }
                return extractedApps;
            }
            catch (Exception ex)
            {
                LoggerInternal.WriteLine($"ErrId:88ce8ba83a7a413e878404936119dc05\nUnexpected error occurred", ex);
            }

            // Only an exception outside the inner catches leads here, and the apps registered so
            // far are then not returned.
            return null;
        }

        /// <summary>
        /// InstallMultipleProducts gets all the apps form the products that need updates extracts and installs them
        /// </summary>
        /// <param name="products">the list of products</param>
        /// <returns>a list of all the successfully extracted apps</returns>
        public List<AppModel> InstallMultipleProductUpdates(IEnumerable<ProductModel> products)
        {
            var apps = new List<AppModel>();
            var appsEx = new List<AppModel>();

            try
            {
                // Takes only apps flagged InstalledOnPcNeedsUpdate and keeps the first model per
                // Guid; for example, two products that both list Guid G yield one entry, the first
                // product's model, so G is extracted once.
                apps = products.SelectMany(a => a.GetSingleApps(false).Where(p => p.AppInstallStatus == AppStoreStatus.InstalledOnPcNeedsUpdate)).GroupBy(x => x.Guid).Select(f => f.First()).ToList();

                if (apps.Count != 0)
                {
                    // Moves ValrizoForRevit into appsEx for msiexec and removes it from apps, so
                    // it is neither extracted nor passed to InstallFeature.
                    if (apps.Any(x => x.Guid == AppGuid.ValrizoForRevit))
                    {
                        appsEx = apps.Where(x => x.Guid == AppGuid.ValrizoForRevit).ToList();
                        apps = apps.Where(x => x.Guid != AppGuid.ValrizoForRevit).ToList();
                    }

                    if (appsEx.Any())
                    {
                        InstallAppsOutsideDockFromMsi(appsEx);

                        // appsEx holds only ValrizoForRevit entries, so this check passes whenever
                        // appsEx is not empty; the registry write still waits on the
                        // external-install check.
                        if (appsEx.FirstOrDefault(f => f.Guid == AppGuid.ValrizoForRevit) != null)
                        {
                            if (ExternalToolExtension.IsValrizoT4RExternalInstalled())
                            {
                                RegistryUtils.CreateUpdateValueKey(new RegistryController().GetAppRegistryKey(appsEx.FirstOrDefault()), "AppConfiguration", string.Empty);
                            }
                        }
                    }
                    if (apps.Any())
                    {
                        ExtractApps(apps);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerInternal.WriteLine($"ErrId:4b5b1e1374314c8ca35eb9c6dc46b615\nUnexpected error occurred", ex);
                _eventAggregator.GetEvent<ErrorOccuredEvent>().Publish(new ErrorOccuredEventArgs { Message = string.Format(MuiHelper.TranslateText("messageUnexpectedError", "Unexpected error occurred:\n{0}"), ex.Message) });
                // A first-phase failure returns null, while the second phase returns whatever it
                // has collected.
                return null;
            }

            var extractedApps = new List<AppModel>();

            try
            {
                foreach (var product in products)
                {
                    if (!apps.IsNullOrEmptyIList())
                    {
                        // Filtered again per product by Guid; because apps is already unique by
                        // Guid, an app shared by two products is installed and registered once for
                        // each of them.
                        var appsForProduct = apps.Where(a => product.GetSingleApps(false)
                        .Any(f => f.Guid == a.Guid))
                        .GroupBy(x => x.Guid)
                        .Select(f => f.First())
                        .ToList();

                        #region debugging info product installing to Updae
                        // Records which apps each product will install before any InstallFeature
                        // call.
                        LoggerInternal.WriteLine($"ErrId:d671b848be64441bb088b3a3f7b909e1\n" +
                            $"Installing Updates for product:\n{product?.Name ?? "product is null"}\n" +
                            $"\nextractedAppsForProduct list:\n{string.Join("\n", appsForProduct.Select(x => x.Name))}");
                        #endregion

                        foreach (AppModel app in appsForProduct)
                        {
                            try
                            {
                                if (app != null)
                                {
                                    AppModel extractedApp = InstallFeature(app, product);

                                    if (extractedApp != null)
                                    {
                                        extractedApp.RecentlyInstalled = true;
                                        extractedApps.Add(extractedApp);
                                    }
                                    else
                                    {
                                        // A null result is only logged, and the app is left out of
                                        // the returned list.
                                        LoggerInternal.WriteLine($"ErrId:6a88fc791a8644e484d14a666645028f\n" +
                                            $"InstallFeature()  failed\n" +
                                            $"Extracted app: {(app?.Name ?? "null")}\n" +
                                            $"Product: {(product?.Name ?? "null")}\n" +
                                            $"app = null");
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                LoggerInternal.WriteLine($"ErrId:c241c27280b447da9b052020f5ad10d8\nInstallMultipleProducts feature install failure", ex);
                            }
                        }
                    }
                }
                // Per-app exceptions are caught inside the loop, so this list can be partial.
                return extractedApps;
            }
            catch (Exception ex)
            {
                LoggerInternal.WriteLine($"ErrId:e71aed50d23d4b3ca51acb1c8dc21cb8\nInstallMultipleProducts Module exeption", ex);
            }
            // Also returned after an outer exception, so the caller gets the apps collected up to
            // that point rather than null.
            return extractedApps;
        }

        #endregion
        #region private methods

        /// <summary>
        /// InstallFeature: installs a feature for a given product
        /// </summary>
        /// <param name="appExtractedInfo">model of the information extracted by the extractor</param>
        /// <param name="product">the app's product</param>
        /// <returns>
        /// returns the model of the app that cand be saved or null if not installed
        /// </returns>
        private AppModel InstallFeature(AppModel extractedApp, ProductModel product)
        {

            // A null app or an empty InstallPathFinal returns null without any message to the
            // user.
            if (!string.IsNullOrEmpty(extractedApp?.InstallPathFinal))
            {
                var appName = extractedApp.Name;
                var addins = GetAddinFiles(extractedApp, out GenericToolsProvider genericToolsProvider);

                if (addins != null && addins.Any())
                {
                    try
                    {
                        // Tries each .addin in order and returns on the first that yields an app
                        // model; once one succeeds, the later files are ignored.
                        foreach (string addin in addins)
                        {
                            try
                            {
                                using XmlReader xmlReader = XmlReader.Create(addin);
                                var assemblyLocation = XmlSerializerUtils.RetrieveXmlElementValue(xmlReader, "Assembly");
                                // The search pattern is the text after the last backslash in the
                                // Assembly value.
                                var fileName = assemblyLocation.Split('\\').Last().ToString();
                                var directoryPath = Path.GetDirectoryName(addin);
                                var files = Directory.GetFiles(directoryPath, fileName, SearchOption.AllDirectories);
                                if (files != null && files.Length > 0)
                                {
                                    // Shortest full path first, so the least deeply nested match
                                    // is read.
                                    files = files.OrderBy(x => x.Length).ToArray();
                                    var appReader = new ReadAppFromDtx(_eventAggregator);
                                    // The model returned by ReadApp, not extractedApp, is the one
                                    // flagged, registered and returned.
                                    var app = appReader.ReadApp(extractedApp, files[0]);
                                    if (app != null)
                                    {
                                        // For a generic tool, the chosen assembly path goes to the
                                        // provider created by GetAddinFiles; the null-coalescing
                                        // treats a missing provider as non-generic.
                                        if (genericToolsProvider?.IsToolGeneric() ?? false)
                                        {
                                            genericToolsProvider.SetAddinDllData(files[0]);
                                        }

                                        app.CreateRevitToolbar = true;
                                        app.RecentlyInstalled = true;
                                        RegisterInstalledApp(app, product);
                                        return app;
                                    }
                                }
                                else
                                {
                                    // A missing assembly is reported to the user but not logged,
                                    // and the loop continues with the next .addin.
                                    _eventAggregator.GetEvent<ErrorOccuredEvent>().Publish(new ErrorOccuredEventArgs { Message = string.Format(MuiHelper.TranslateText("messageAppDllFileNotFound", "Application's \"{0}\" install error.\nAssembly file \"{1}\" was not found."), appName, fileName) });
                                }
                            }
                            catch (Exception ex)
                            {
                                LoggerInternal.WriteLine($"ErrId:4594561522d144c08578a6942aa7fa6d\nInstallFeature failure", ex);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LoggerInternal.WriteLine($"ErrId:690c8263578e4501ac3023768df7e80a\nInstall Feature failure", ex);
                        _eventAggregator.GetEvent<ErrorOccuredEvent>().Publish(new ErrorOccuredEventArgs { Message = string.Format(MuiHelper.TranslateText("messageUnexpectedError", "Unexpected error occurred:\n{0}"), ex.Message) });
                    }
                }
                else
                {
                    // No .addin was found under InstallPathFinal; the message names the folder
                    // that was searched.
                    _eventAggregator.GetEvent<ErrorOccuredEvent>().Publish(new ErrorOccuredEventArgs { Message = string.Format(MuiHelper.TranslateText("messageInstalledAppFilesNotFound", "Extracted app:\n{0},\naddin file was not found in:\n{1}"), appName, extractedApp.InstallPathFinal) });
                }
            }

            // Null covers every failure here: no path, no .addin, no assembly or no model.
            return null;
        }

        /// <summary>
        /// RegisterInstalledApp: saves app in registry to be able to find it later should we need to remove it or get more informations from it
        /// </summary>
        /// <param name="app">app conataining information to be registered</param>
        /// <param name="product">the product that instance the the app belogs to. (parent - child)?</param>
        public void RegisterInstalledApp(AppModel app, ProductModel product)
        {
            // ValrizoForRevit is never passed to the registry controller; in this class its only
            // registry write is the AppConfiguration value set by the install methods.
            if (app.Guid == AppGuid.ValrizoForRevit)
            {
                return;
            }

            // The ribbon tab name is read from the app's assembly; a null or empty result keeps
            // the tab name the model already had.
            var revitTabName = new ReadAppFromDtx(_eventAggregator)?.ReadRibbonTabName(app.AssemblyLocation);
            app.RevitToolbarTabName = string.IsNullOrEmpty(revitTabName) ? app.RevitToolbarTabName : revitTabName;

            // For a product group, the app is registered under the member product that contains
            // it, with that member's group names plus this group's name.
            if (product.Type == ProductType.ProductGroup)
            {
                var productGruops = new List<string>();
                var parentProductName = app.Name;

                // If no member product contains the app, the app's own name serves as the product
                // name and the group list starts empty.
                var parentProdact = product.GetProductsByAppModel(app)?.FirstOrDefault();
                if (parentProdact != null)
                {
                    parentProductName = parentProdact.Name;
                    if (parentProdact.ProductGroups.Count != 0)
                        productGruops.AddRange(parentProdact.ProductGroups.Select(s => s.Name));
                }

                // Adds the group's own name unless it is already listed; for example, group Suite
                // whose member Design lists groups Suite and Other registers Design with Suite and
                // Other, while a member with no groups gives just Suite.
                if (productGruops.Count == 0 || !productGruops.Any(g => g == product.Name))
                {
                    productGruops.Add(product.Name);
                }

                _registryController.RegisterApp(app, parentProductName, productGruops);
            }
            else
            {
                // A plain product registers under its own name with its group names, which may be
                // an empty list.
                List<string> productGroups = new List<string>();
                if (product.ProductGroups.Count != 0)
                    productGroups.AddRange(product.ProductGroups.Select(s => s.Name));

                _registryController.RegisterApp(app, product.Name, productGroups);
            }
        }

        /// <summary>
        /// ExtractApps: passes the installer location and the target install path of each app to the extractor executable and waits for it to finish
        /// </summary>
        /// <param name="apps">apps to extract - model of AppModel functionality</param>
        private void ExtractApps(List<AppModel> apps)
        {
            using Process proc = new Process();
            // One hidden process serves all apps: the loop only builds its argument string, and
            // the process is started once after the loop.
            proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            // The extractor path is a plain concatenation onto GetInstallLocation().LocalPath, so
            // that path has to end with a separator for the file to be found.
            proc.StartInfo.FileName = PathLocator.GetInstallLocation().LocalPath + "FenleTra.MsiExtractor.exe";
            foreach (AppModel app in apps)
            {
                try
                {
                    var appName = app.Name;
                    // The version read from the installer names the target folder, so two versions
                    // of one app extract into separate folders.
                    var appVersion = AppInstallerFromConfig.GetProductVersion(app.AppInstallerLocation);
                    // A version of "." leaves the app out of the arguments and leaves its
                    // InstallPathFinal unchanged.
                    if (appVersion != ".")
                    {
                        // The target is root, FolderDockTools, CurrentRevitVersion, cleaned app
                        // name and version, with the root chosen by
                        // SettingsModel.InstallAppsInProgramData; the name goes through
                        // RemoveInvalidFilePathCharacters with "-" so it can serve as a folder
                        // name.
                        var appInstallPath = Path.Combine(AppInstallConstants.GetRootFolderForInstall(SettingsModel.InstallAppsInProgramData), DockConstant.FolderDockTools, DockConstant.CurrentRevitVersion, PathProvider.RemoveInvalidFilePathCharacters(appName, "-"), appVersion);
                        // Arguments are space-separated quoted pairs, installer then target; for
                        // two apps the string reads "a.msi" "pathA" "b.msi" "pathB", so n apps
                        // give 2n arguments.
                        if (string.IsNullOrWhiteSpace(proc.StartInfo.Arguments))
                            proc.StartInfo.Arguments = "\"" + app.AppInstallerLocation + "\" \"" + appInstallPath + "\"";
                        else
                            proc.StartInfo.Arguments += " \"" + app.AppInstallerLocation + "\" \"" + appInstallPath + "\"";

                        // InstallPathFinal is set before extraction runs; callers in this class
                        // read it only after WaitForExit returns.
                        app.InstallPathFinal = appInstallPath;
                    }
                }
                catch (Exception ex)
                {
                    // A failure for one app drops only that app from the batch.
                    LoggerInternal.WriteLine($"ErrId:c0ecf88ea67149a6a55212503bf0470e\nExtractApps install path failure for " + app.Name, ex);
                }
            }
            proc.StartInfo.Verb = "runas";
            proc.Start();
            // Blocks until the extractor ends; its exit code is not read, so success is judged
            // later by whether .addin files are found.
            proc.WaitForExit();
        }

        /// <summary>
        /// Install Apps That are not visible in the Revit UI by msi directly
        /// </summary>
        private void InstallAppsOutsideDockFromMsi(List<AppModel> apps)
        {
            // Installers run one after another, each waiting for msiexec to exit before the next
            // one starts.
            foreach (var item in apps)
            {
                string msiPath = item.AppInstallerLocation;

                // Only /i and the quoted path are passed, so msiexec uses its default UI level;
                // the exit code is not checked, and callers confirm the result through
                // IsValrizoT4RExternalInstalled.
                string msiArguments = $"/i \"{msiPath}\"";

                using Process msiProcess = Process.Start(new ProcessStartInfo("msiexec", msiArguments)
                {
                    UseShellExecute = false,
                    CreateNoWindow = true
                });

                msiProcess.WaitForExit(); // Wait for installation to complete
            }
        }

        private string[] GetAddinFiles(AppModel extractedApp, out GenericToolsProvider genericToolsProvider)
        {
            // The out provider stays null only for a null app; otherwise it is created before the
            // path checks, so a caller can get a provider together with an empty file list.
            genericToolsProvider = null;

            if (extractedApp == null)
            {
                return new string[0];
            }

            genericToolsProvider = new GenericToolsProvider(extractedApp);

            string installPathFinal = extractedApp.InstallPathFinal;

            // A missing or empty install folder gives an empty array rather than null.
            if (string.IsNullOrEmpty(installPathFinal) || !Directory.Exists(installPathFinal))
            {
                return new string[0];
            }

            var addinFilesFound = Directory.GetFiles(installPathFinal, "*.addin", SearchOption.AllDirectories);

            // Version filtering applies only to generic tools with more than one .addin; a single
            // file or a non-generic tool returns every match.
            if (addinFilesFound.ToList().Count > 1 && genericToolsProvider.IsToolGeneric())
            {
                //---> take only the path that has the same version with the version the application is installed in
                extractedApp.NeedsRestart = genericToolsProvider.RestartAfterInstallRequired;
                foreach (string addinPath in addinFilesFound)
                {
                    // Compares only the part of the path below InstallPathFinal, so version
                    // numbers in the root cannot match; for example, with root C:\R\Tool\1.0 and
                    // file C:\R\Tool\1.0\Tool\2023\Tool.addin, the tail \Tool\2023\Tool.addin
                    // matches when the current version is 2023.
                    if (addinPath.Substring(extractedApp.InstallPathFinal.Length).Contains(@"\" + AppInstallConstants.CurrentRevitVersion + @"\"))
                    {
                        return new string[] { addinPath };
                    }
                }
            }

            // If no file sits in a folder named for the current version, all files are returned.
            return addinFilesFound ?? new string[0];
        }
        #endregion
        #region private helpers
        /// <summary>
        /// GetValueFromXml method for the deserializer that reads the install path for a given app from an existing file
        /// </summary>
        /// <param name="path">file path in format string</param>
        /// <param name="propertyName">name of the app to read in format string</param>
        /// <returns>install path in format string</returns>
        public string GetValueFromXml(string path, string propertyName)
        {
            using XmlReader xmlReader = XmlReader.Create(path);
            // The reader is disposed when the method returns; the lookup starts from the beginning
            // of the file.
            return XmlSerializerUtils.RetrieveXmlElementValue(xmlReader, propertyName);
        }

        /// <summary>
        /// For generic tools, reads the first .addin, points the provider at the assembly it names,
        /// and writes the AppId text file and dtx file next to it; non-generic tools and
        /// ValrizoForRevit are left untouched, with an empty out path.
        /// </summary>
        public void GenerateMissingFilesForUnsupportedTool(AppModel extractedApp, out string addinPath)
        {
            addinPath = string.Empty;

            if (extractedApp.Guid == AppGuid.ValrizoForRevit)
            {
                return;
            }

            var addins = GetAddinFiles(extractedApp, out GenericToolsProvider genericToolsProvider);
            // The provider is null only when GetAddinFiles got a null app, and that case counts as
            // non-generic.
            bool isGenericTool = genericToolsProvider?.IsToolGeneric() ?? false;

            addinPath = string.Empty;

            if (isGenericTool)
            {
                //needs restart after install?
                extractedApp.NeedsRestart = genericToolsProvider.RestartAfterInstallRequired;

                try
                {
                    // Only the first .addin is used; for a generic tool with several,
                    // GetAddinFiles has already narrowed the list to the current version's file
                    // when one exists.
                    if (addins.Any())
                    {
                        addinPath = addins[0];

                        #region find required data paths
                        string appDirectory = Path.GetDirectoryName(addins[0]);
                        string addInRevitAssemblyDllPath = addins[0];

                        using (XmlReader reader = XmlReader.Create(addinPath))
                        {
                            Dictionary<string, string> dict = new Dictionary<string, string>();
                            // Collects every start element's name and text; a repeated element
                            // name makes Add throw, the general catch logs it, and no files are
                            // generated for that tool.
                            while (reader.Read())
                                if (reader.IsStartElement())
                                    dict.Add(reader.Name, reader.ReadString());

                            // A missing Assembly element throws KeyNotFoundException, which the
                            // general catch also logs.
                            var assemblyLocation = dict["Assembly"]; // --> AppName\2023\AppName.dll
                            // Keeps the value from index 2 onward; a value shorter than two
                            // characters throws.
                            assemblyLocation = assemblyLocation[2..]; // --> 2023\AppName.dll

                            // The dll path is resolved relative to the .addin's folder, and the
                            // dll's folder becomes appDirectory for the generated files.
                            addInRevitAssemblyDllPath = Path.Combine(Path.GetDirectoryName(addinPath), assemblyLocation);// MasterPath/AppName/2023/AppName.dll
                            appDirectory = Path.GetDirectoryName(addInRevitAssemblyDllPath);
                        }

                        genericToolsProvider.SetAddinDllData(addInRevitAssemblyDllPath);
                        #endregion

                        #region Generate missing files
                        // The AppId text file goes into the dll's folder and the dtx file one
                        // level above it; GetParent returns null at a drive root, and that null is
                        // passed on as it is.
                        string parentToAppDirectory = Directory.GetParent(appDirectory)?.FullName; // MasterPath/AppName
                        genericToolsProvider.CreateAppIdTxtFile(appDirectory);
                        genericToolsProvider.CreateDtxFile(parentToAppDirectory);
                        #endregion
                    }
                }
                catch (NullReferenceException ex)
                {
                    // Null references are logged apart from other failures; neither case rethrows,
                    // so callers carry on with whatever files exist.
                    LoggerInternal.WriteLine($"ErrId:e784e343-adc1-4014-b808-c94c67c1e398\nNull Reference Exception occurred", ex);
                }
                catch (Exception ex)
                {
                    LoggerInternal.WriteLine($"ErrId:a3318b2b-3fd1-495b-adc4-a9385cab1554\nUnexpected error occurred", ex);
                }
            }
        }
        #endregion
    }
}
