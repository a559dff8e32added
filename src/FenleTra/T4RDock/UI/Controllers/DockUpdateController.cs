/*
 * Checks once, at construction, whether the store offers a Dock newer than the built-in version,
 * then downloads and runs that installer on request. The constructor reads the catalogue
 * synchronously and keeps the first Dock-type entry as LatestDock. DownloadDockUpdate saves into
 * the temporary folder and reports failures through ErrorOccuredEvent. InstallDockUpdate blocks
 * until msiexec exits. Pass the downloaded path to the installer, and treat an empty path as a
 * failed download.
 */
using FenleTra.MsiAppInstaller.Models;
using FenleTra.T4RDock.Events;
using FenleTra.T4RDock.Models;
using FenleTra.T4RDock.Models.Constants;
using FenleTra.Utilities;
using Prism.Events;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace FenleTra.T4RDock.UI.Controllers
{
    public class DockUpdateController
    {
        private readonly IEventAggregator _eventAggregator;

        public DockUpdateController(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            // A missing catalogue or product list yields no entry, which leaves LatestDock null
            // and no update available.
            var dock = new AppStoreSourceProvider().GetAppStoreSource()?.Products?.FirstOrDefault(p => p.Type == ProductType.Dock);
            LatestDock = dock == null ? null : new ProductModel(dock);
            DockUpdateAvailable = Version.TryParse(LatestDock?.Version, out var latest) && latest > CurrentVersion;
        }

        private static Version CurrentVersion
        {
            get { return new Version(DockConstant.DockVersion); }
        }

        public ProductModel LatestDock { get; }

        public bool DockUpdateAvailable { get; set; }

        /// <summary>
        /// A new major version must be installed before anything else.
        /// </summary>
        public bool IsUpdateCritical
        {
            get { return DockUpdateAvailable && new Version(LatestDock.Version).Major > CurrentVersion.Major; }
        }

        public bool CriticalUpdateSkipped { get; set; }

        /// <summary>
        /// Downloads the Dock's installer; its path, or empty when the download failed.
        /// </summary>
        public async Task<string> DownloadDockUpdate(string installerUrl)
        {
            // Takes the file name from the URL's path, so any query string is dropped. This line
            // runs outside the try, so a malformed URL throws to the caller instead of publishing
            // an error.
            var path = Path.Combine(InputOutputUtils.GetTemporaryPath(), Path.GetFileName(new Uri(installerUrl).LocalPath));
            try
            {
                // Creates the temporary folder first, because WebClient does not create missing
                // directories.
                Directory.CreateDirectory(InputOutputUtils.GetTemporaryPath());
                using (var client = new WebClient())
                {
                    await client.DownloadFileTaskAsync(installerUrl, path);
                }
                return path;
            }
            catch (Exception ex)
            {
                _eventAggregator.GetEvent<ErrorOccuredEvent>().Publish(new ErrorOccuredEventArgs { Message = ex.Message });
                return string.Empty;
            }
        }

        /// <summary>
        /// Runs the Dock's installer; its exit code.
        /// </summary>
        public int InstallDockUpdate(string installerLocation)
        {
            // Runs msiexec /i on the quoted path with no window, blocking the calling thread.
            // Windows Installer returns 0 for success and 3010 when a restart is required.
            using (var process = Process.Start(new ProcessStartInfo("msiexec", $"/i \"{installerLocation}\"") { UseShellExecute = false, CreateNoWindow = true }))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }
    }
}
