/*
 * Downloads the installer files for the apps of one or more products into a temporary folder, plus
 * an icon for each product and product group, and reports errors, progress and cancellation
 * through the Prism event aggregator. DownloadMultipleProducts picks the apps that need
 * downloading into the shared _appsForDownload list and sets _downloadingProduct. It then calls
 * DownloadAppsInternalAsync, which downloads each app through DownloadAppAsync and judges success
 * by whether the installer file exists afterwards. The current WebClient sits in _client so the
 * CancelDownloadEvent handler can cancel it. The progress handler reads _appsForDownload and
 * _downloadingProduct, so both must be set before an app download starts.
 */
using FenleTra.T4RDock.Services.Logger;
using FenleTra.MsiAppInstaller;
using FenleTra.T4RDock.Events;
using FenleTra.T4RDock.Models;
using FenleTra.T4RDock.Models.Constants;
using FenleTra.T4RDock.Models.ExtensionMethods;
using FenleTra.Utilities;
using Newtonsoft.Json;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using static FenleTra.MsiAppInstaller.AppInstallConstants;

namespace FenleTra.T4RDock.Services.Installation
{
    public class AppDownloader : IAppDownloader
    {
        /// <summary>
        /// Used both to receive cancel requests and to publish error and progress events.
        /// </summary>
        private IEventAggregator _eventAggregator;

        /// <summary>
        /// Set only for a product that has at least one app to download; the progress handler reads
        /// its Name for each progress event.
        /// </summary>
        private ProductModel _downloadingProduct;
        /// <summary>
        /// Replaced with a new list for each product. DownloadAppsInternalAsync reads it, and the
        /// progress handler uses it to match URLs; overlapping calls on one instance share this
        /// single field.
        /// </summary>
        private List<AppModel> _appsForDownload;

        /// <summary>
        /// Reassigned by every app and icon download. After its using block ends, the field still
        /// refers to that disposed client until the next download replaces it.
        /// </summary>
        private WebClient _client;

        /// <summary>
        /// Subscribing here means a cancel published at any later time reaches whichever client is
        /// then in _client.
        /// </summary>
        public AppDownloader(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            _eventAggregator.GetEvent<CancelDownloadEvent>().Subscribe(CancelDownload);
        }

        /// <summary>
        /// Wraps the product in a one-item list, so the result and side effects are the same as for
        /// DownloadMultipleProducts.
        /// </summary>
        public async Task<List<AppModel>> DownloadSingleProduct(ProductModel product, bool isAutoInstall)
        {
            return await DownloadMultipleProducts(new List<ProductModel> { product }, isAutoInstall);
        }

        /// <summary>
        /// Returns the apps whose installers reached disk, across all products. Null products are
        /// skipped. An app whose Guid was already returned for an earlier product is not downloaded
        /// again. A product whose download fails adds nothing, but the loop goes on to the next
        /// product.
        /// </summary>
        public async Task<List<AppModel>> DownloadMultipleProducts(List<ProductModel> products, bool isAutoInstall)
        {
            var downloadedSuccesfully = new List<AppModel>();
            foreach (var product in products)
            {
                if (product != null)
                {
                    // Icons come first, for the product and then each of its groups;
                    // DownloadProductIcon logs its own failures, so a missing icon never stops the
                    // app downloads.
                    await DownloadProductIcon(product);
                    if (product.ProductGroups?.Count > 0)
                    {
                        foreach (var group in product.ProductGroups)
                        {
                            await DownloadProductIcon(group);
                        }
                    }

                    // A fresh list per product, so the progress handler only matches URLs of the
                    // product being downloaded.
                    _appsForDownload = new List<AppModel>();
                    foreach (var app in product.GetSingleApps())
                    {
                        if (app != null && !downloadedSuccesfully.Any(x => x.Guid == app.Guid))
                        {
                            // An app qualifies if it is activated, Commercial or Free, or whenever
                            // isAutoInstall is true. For example, an app that is not activated and
                            // is neither Commercial nor Free is taken only on auto-install. The
                            // single | evaluates both sides but gives the same result as ||.
                            if ((app.IsAppActivated || app.AppCommerceType == AppCommercialType.Commercial || app.AppCommerceType == AppCommercialType.Free) | isAutoInstall)
                            {
                                // A qualifying app is skipped only when it is already at the
                                // latest version. The one exception is ValrizoForRevit at the
                                // latest version without its external tool installed, which is
                                // downloaded again.
                                if (app.AppInstallStatus != AppStoreStatus.InstalledOnPcLatest ||
                                    (app.Guid == AppGuid.ValrizoForRevit && app.AppInstallStatus == AppStoreStatus.InstalledOnPcLatest && !ExternalToolExtension.IsValrizoT4RExternalInstalled()) ||
                                    app.AppInstallStatus == AppStoreStatus.InstalledOnPcNeedsUpdate)
                                {
                                    _appsForDownload.Add(app);
                                }
                            }
                        }
                        else
                        {
                            // Null or duplicate apps are only logged. If app is null and earlier
                            // apps exist, the Any lambda reads app.Guid and throws, so the catch
                            // logs a second message instead.
                            try
                            {
                                LoggerInternal.WriteLine($"MessageId:7c0d7384e2aa4527ac704f04bd3b9816\nUnexpected error occurred\nApplication GUID: {app?.Guid ?? "null"}\nAppShortName: {app?.AppShortName ?? ""}\nApplication valid: { app != null }\nApplication already downloaded: {  downloadedSuccesfully.Any(x => x.Guid == app.Guid) }");
                            }
                            catch (Exception ex)
                            {
                                LoggerInternal.WriteLine("ErrId:beb6cac0dabb4896aa7995f0e948f898\nUnexpected error occurred", ex);
                            }
                        }
                    }

                    // A product with nothing left to download is logged and adds nothing to the
                    // result.
                    if (_appsForDownload.Count > 0)
                    {
                        _downloadingProduct = product;
                        // A null result means DownloadAppsInternalAsync already logged the
                        // failure, and in most cases published an error event.
                        var productDownloadedSuccesfully = await DownloadAppsInternalAsync();
                        if (productDownloadedSuccesfully?.Count > 0)
                        {
                            downloadedSuccesfully.AddRange(productDownloadedSuccesfully);
                        }
                        else
                        {
                            LoggerInternal.WriteLine($"ErrId:fe74cc616d58400b99cf5e72f623fb61\nProduct: {product.Name}\nDownloaded apps count {productDownloadedSuccesfully?.Count}\ndownloadedSuccesfully returns null");
                        }
                    }
                    else
                    {
                        LoggerInternal.WriteLine($"MessageId:fa8c1cdb3857427884071e543b7e89e2\nUnexpected error occurred\nProduct: {product.Name}\nApps For Download Count: {_appsForDownload.Count}");
                    }
                }
            }

            return downloadedSuccesfully;
        }

        /// <summary>
        /// Downloads every listed app into a new temporary folder. Apps with an empty InstallerUrl
        /// are skipped with a log entry. The first app whose file is missing after its download
        /// ends the whole product with null, which discards apps already fetched in this call. Any
        /// exception publishes its message and returns null.
        /// </summary>
        private async Task<List<AppModel>> DownloadAppsInternalAsync()
        {
            var downloadedSuccesfully = new List<AppModel>();
            if (!_appsForDownload.IsNullOrEmptyIList())
            {
                var tempFolder = InputOutputUtils.GetTemporaryPath();
                try
                {
                    LoggerInternal.WriteLine("MessageId:12faae9d-11de-4cba-b74f-33ce71f22641\nDownloading apps to " + tempFolder + "\nDownloading apps from the list:\n" + string.Join("\n", _appsForDownload.Select(x => x.Name)));

                    //Create folder for downloads
                    System.IO.Directory.CreateDirectory(tempFolder);
                    // The Exists check catches the case where CreateDirectory returned without the
                    // folder being usable; the product then fails with a translated error event.
                    if (Directory.Exists(tempFolder))
                    {
                        foreach (var app in _appsForDownload)
                        {
                            if (!string.IsNullOrEmpty(app.InstallerUrl))
                            {
                                await DownloadAppAsync(app, tempFolder);
                                // Success is judged only by the file at AppInstallerLocation.
                                // DownloadAppAsync swallows its own exceptions and returns the app
                                // either way, so its return value says nothing.
                                if (!string.IsNullOrWhiteSpace(app.AppInstallerLocation) && InputOutputUtils.FileExists(app.AppInstallerLocation))
                                {
                                    LoggerInternal.WriteLine($"InfoId:a2567e9a-e995-456a-8a62-f542084116bb\nApp downloaded - {app}");
                                    downloadedSuccesfully.Add(app);
                                }
                                else
                                {
                                    LoggerInternal.WriteLine($"Failed to download {app}");
                                    _eventAggregator.GetEvent<ErrorOccuredEvent>().Publish(new ErrorOccuredEventArgs { Message = FenleTra.T4RDock.Mui.MuiHelper.TranslateText("messageCouldNotCompleteDownload", "Could not complete download.") });
                                    LoggerInternal.WriteLine("InfoId:63459efa-1241-473e-981c-d38c25cf9ef8\nAppDownloader: Download failure, not all apps downloaded");

                                    return null;
                                }
                            }
                            else
                            {
                                LoggerInternal.WriteLine("ErrId:f83279e95e764ee397f291a8263f6071\nUnexpected error occurred\nInstaller Url for " + app.Name + " is empty");
                            }
                        }
                    }
                    else
                    {
                        LoggerInternal.WriteLine("Failed to create temporary download folder - " + tempFolder);
                        _eventAggregator.GetEvent<ErrorOccuredEvent>().Publish(new ErrorOccuredEventArgs { Message = FenleTra.T4RDock.Mui.MuiHelper.TranslateText("messageCouldNotCreateTemporaryFolder", "Could not create temporary folder for downloads") });
                        return null;
                    }
                }
                catch (Exception ex)
                {
                    LoggerInternal.WriteLine("ErrId:7b50431b67af41cd84e5b213dc6bcc70\nAppDownloader: Download failure", ex);
                    var message = "";
                    // A cancelled WebClient request surfaces as an exception with this exact text,
                    // which is replaced by a friendlier message. Any other exception message is
                    // published unchanged.
                    if (ex.Message == "The request was aborted: The request was canceled.")
                    {
                        message = "Operation cancelled by user";
                    }
                    else
                    {
                        message = ex.Message;
                    }
                    _eventAggregator.GetEvent<ErrorOccuredEvent>().Publish(new ErrorOccuredEventArgs { Message = message });
                    return null;
                }
            }
            else
            {
                LoggerInternal.WriteLine("No apps for download");
                _eventAggregator.GetEvent<ErrorOccuredEvent>().Publish(new ErrorOccuredEventArgs { Message = FenleTra.T4RDock.Mui.MuiHelper.TranslateText("messageNoValidUrlForApps", "No valid url for apps was found") });
                return null;
            }
            // Example: of three listed apps, one has an empty URL and two download. Then 2 differs
            // from 3, Any is true, "Downloaded 2/3 apps" is logged and the two apps are returned.
            // If every URL was empty, the result is null.
            if (_appsForDownload.Count == downloadedSuccesfully.Count)
            {
                return downloadedSuccesfully;
            }
            else if (downloadedSuccesfully.Any())
            {
                LoggerInternal.WriteLine($"Info:ad67375a-20da-43be-b52f-7c77de1f501f\nDownloaded {downloadedSuccesfully.Count}/{_appsForDownload.Count} apps");
                return downloadedSuccesfully;
            }
            else
            {
                LoggerInternal.WriteLine("Info:21a9b7e4-a396-4216-b3e4-04da1b13c760\nNo apps downloaded");
                return null;
            }
        }

        /// <summary>
        /// Always returns the same app instance. Success shows only in AppInstallerLocation being
        /// set to a file that exists. Exceptions are logged, never rethrown.
        /// </summary>
        private async Task<AppModel> DownloadAppAsync(AppModel app, string tempFolder)
        {
            // Stored in the field rather than a local, so CancelDownload can reach this client
            // while the download is awaited.
            using (_client = new WebClient())
            {
                // Both headers go with every installer request.
                _client.Headers.Add("RevitVersion", DockConstant.CurrentRevitVersion);
                _client.Headers.Add("DockVersion", DockConstant.DockVersion);

                try
                {
                    //add proxy settings if required
                    _client.DownloadFileCompleted += OnDownloadCompleted;
                    var productDownloadUrl = app.InstallerUrl;
                    try
                    {
                        // When no proxy applies, GetProxy returns the destination itself, which
                        // Uri.Equals treats as equal to the URL string, so the client keeps its
                        // default proxy. Otherwise an explicit proxy with the default network
                        // credentials is set. Any failure here is logged and the download goes
                        // ahead without one.
                        if (!Equals(WebRequest.DefaultWebProxy.GetProxy(new Uri(productDownloadUrl)), productDownloadUrl))
                        {
                            var proxyObject = new WebProxy(WebRequest.DefaultWebProxy.GetProxy(new Uri(productDownloadUrl)), false);
                            proxyObject.Credentials = CredentialCache.DefaultNetworkCredentials;
                            _client.Proxy = proxyObject;
                        }
                    }
                    catch (Exception ex)
                    {
                        LoggerInternal.WriteLine($"ErrId:4851f3deb54e418c844289f1bc029e74\nDownload app - {app} failure", ex);
                    }
                    // The local name is the last segment of the URL, so an installer URL ending in
                    // setup.msi is saved as setup.msi inside tempFolder.
                    var fileName = System.IO.Path.GetFileName(productDownloadUrl);
                    var fullPathToInstaller = System.IO.Path.Combine(tempFolder, fileName);

                    //Delete already Downloaded file
                    if (InputOutputUtils.FileExists(fullPathToInstaller))
                    {
                        // An old file is removed so that it cannot pass the existence check after
                        // a failed download. If it cannot be deleted, that is only logged and the
                        // download still runs.
                        InputOutputUtils.DeleteFile(fullPathToInstaller);

                        if (InputOutputUtils.FileExists(fullPathToInstaller))
                        {
                            LoggerInternal.WriteLine($"ErrId:626f8de6c1d44200b2429d6959004ab4\nCan not delete file\n{fullPathToInstaller}");
                        }
                    }

                    // Both handlers are attached to a client created just for this call, so each
                    // progress event is handled once.
                    _client.DownloadProgressChanged += OnDownloadProgressChangedTask;
                    await _client.DownloadFileTaskAsync(new Uri(productDownloadUrl), fullPathToInstaller);

                    if (InputOutputUtils.FileExists(fullPathToInstaller))
                    {
                        app.AppInstallerLocation = fullPathToInstaller;
                    }
                    else
                    {
                        LoggerInternal.WriteLine("ErrId:321eaa60c1154e28a0382f1b3a3a453e\nFile download  failed\nServer path:\n" + productDownloadUrl + "\nLocal installer path:\n" + fullPathToInstaller);
                    }
                }
                catch (Exception ex)
                {
                    LoggerInternal.WriteLine($"ErrId:03cc6e6ffacc469d93999b181cd7d51a\nDownload app - {app} failure", ex);
                }
                return app;
            }
        }


        /// <summary>
        /// Saves the icon as the product name plus .png under the dock tools folder for the current
        /// Revit version. It is skipped when there is no IconUrl or IconLocation is already set.
        /// IconLocation is set only if the file exists afterwards. Every exception is caught and
        /// logged, so callers are never interrupted.
        /// </summary>
        private async Task DownloadProductIcon(ProductModel product)
        {
            try
            {
                //download product icon if exist
                var iconUrl = product.IconUrl;
                if (!string.IsNullOrEmpty(iconUrl))
                {
                    if (string.IsNullOrEmpty(product.IconLocation))
                    {
                        // The root folder depends on the InstallAppsInProgramData setting.
                        var tempFolder = Path.Combine(GetRootFolderForInstall(FenleTra.MsiAppInstaller.Models.SettingsModel.InstallAppsInProgramData),
                        DockConstant.FolderDockTools,
                        DockConstant.CurrentRevitVersion,
                        PackIconFolder);

                        // Also assigned to _client, so a cancel during an icon download cancels
                        // this request.
                        using (_client = new WebClient())
                        {
                            _client.Headers.Add("RevitVersion", DockConstant.CurrentRevitVersion);
                            _client.Headers.Add("DockVersion", DockConstant.DockVersion);


                            _client.DownloadFileCompleted += OnDownloadCompleted;

                            //add proxy settings if required
                            try
                            {
                                if (!Equals(WebRequest.DefaultWebProxy.GetProxy(new Uri(iconUrl)), iconUrl))
                                {
                                    var proxyObject = new WebProxy(WebRequest.DefaultWebProxy.GetProxy(new Uri(iconUrl)), false);
                                    proxyObject.Credentials = CredentialCache.DefaultNetworkCredentials;
                                    _client.Proxy = proxyObject;
                                }
                            }
                            catch
                            {
                                //ignore any exception in creating proxy
                            }

                            var fileName = $"{product.Name}.png";
                            var fullPathToIcon = System.IO.Path.Combine(tempFolder, fileName);

                            //Delete already Downloaded file
                            if (InputOutputUtils.FileExists(fullPathToIcon))
                            {
                                InputOutputUtils.DeleteFile(fullPathToIcon);
                            }

                            try
                            {
                                System.IO.Directory.CreateDirectory(tempFolder);

                                if (Directory.Exists(tempFolder))
                                {
                                    // If the earlier delete failed, the existing file is kept and
                                    // used as the icon rather than downloaded again.
                                    if (!File.Exists(fullPathToIcon))
                                    {
                                        await _client.DownloadFileTaskAsync(new Uri(iconUrl), fullPathToIcon);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                LoggerInternal.WriteLine("ErrId:62041c5815c34e8bac790583263b400b\nAppDownloader: Download failure", ex);
                            }

                            if (InputOutputUtils.FileExists(fullPathToIcon))
                            {
                                product.IconLocation = fullPathToIcon;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerInternal.WriteLine($"ErrId:e04cc4d9f45e408ba033540bf8fce07e\nAppDownloader: Product - {product}, Icon Download failure", ex);
            }
        }

        /// <summary>
        /// Reacts only to cancellation. It is attached to app and icon clients alike, so a
        /// cancelled icon download also publishes the cancellation message.
        /// </summary>
        private void OnDownloadCompleted(Object sender, AsyncCompletedEventArgs e)
        {
            // Operation cancelled by user
            if (e.Cancelled)
            {
                _eventAggregator.GetEvent<ErrorOccuredEvent>().Publish(new ErrorOccuredEventArgs { Message = FenleTra.T4RDock.Mui.MuiHelper.TranslateText("messageOperationCancelledByUser", "Operation cancelled by user") });
            }
        }

        /// <summary>
        /// Expects UserState to be a TaskCompletionSource whose task state is the request Uri.
        /// Progress is published only when that Uri's AbsoluteUri equals some app's InstallerUrl
        /// exactly, so a URL that normalizes differently raises no progress. userState is read
        /// before the null checks, so a missing state ends in the catch and is logged.
        /// </summary>
        private void OnDownloadProgressChangedTask(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            try
            {
                var userState = e.UserState as TaskCompletionSource<object>;
                var taksAbsoluteUri = (userState.Task.AsyncState as Uri).AbsoluteUri;
                if (userState != null && userState.Task != null && userState.Task.AsyncState != null && _appsForDownload.Count > 0 && !string.IsNullOrEmpty(taksAbsoluteUri) && _appsForDownload.Find(x => x.InstallerUrl == taksAbsoluteUri) != null)
                {
                    _eventAggregator.GetEvent<DownloadProgressChangedEvent>().Publish(new FenleTra.T4RDock.Events.DownloadProgressChangedEventArgs
                    {
                        Value = e.ProgressPercentage,
                        ProductName = _downloadingProduct.Name
                    });
                }
            }
            catch (Exception ex)
            {
                LoggerInternal.WriteLine("ErrId:406ccbc3c26846ee9f61fb54e500181e\nUnexpected error occurred", ex);
            }
        }

        /// <summary>
        /// Cancels only the client currently in _client and does nothing if no client has been
        /// created yet. A client created after the cancel runs normally.
        /// </summary>
        private void CancelDownload()
        {
            if (_client != null)
            {
                _client.CancelAsync();
            }
        }
    }
}
