/*
 * Decides once per process whether the app store server is reachable and caches the answer in
 * static properties. It first asks the Windows WinINet API whether any connection exists. It then
 * opens the store source URL with version headers, and only a successful open counts as available.
 * Every failure path is logged and leaves the cached result false.
 */
using FenleTra.T4RDock.Services.Logger;
using FenleTra.T4RDock.Models.Constants;
using FenleTra.T4RDock.Themes;
using System;
using System.Net;
using System.Runtime.InteropServices;

namespace FenleTra.T4RDock.Services
{
    public class InternetConnectionService
    {
        /// <summary>
        /// Native WinINet call. The connection-description flags written to the out parameter are
        /// ignored; only the boolean result is used.
        /// </summary>
        [DllImport("wininet.dll", CharSet = CharSet.Auto)]
        private static extern bool InternetGetConnectedState(out int connDescription, int ReservedValue);

        //Creating a function that uses the API function...
        private static bool IsConnectionAvailable()
        {
            int desc;
            return InternetGetConnectedState(out desc, 0);
        }
        /// <summary>
        /// Public and settable, so setting it back to false makes the next
        /// ServerConnectionAvailable call repeat the network check.
        /// </summary>
        public static bool WasChecked { get; set; } = false;
        private static bool ConnectionAvailable { get; set; } = false;

        public static bool ServerConnectionAvailable()
        {
            // Once checked, the cached result is returned even if it was false, so a failed first
            // check is not retried automatically.
            if (WasChecked)
                return ConnectionAvailable;

            ConnectionAvailable = false;
            // Marked as checked before any network work, so an exception anywhere below still
            // leaves a cached false rather than a recheck on every call.
            WasChecked = true;

            try
            {
                LoggerInternal.WriteLine($"InfoId:67fbf84a-b8f8-46a5-b4c5-2ea53d11b903\nCheck for internet connection state");

                if (IsConnectionAvailable())
                {
                    try
                    {
                        LoggerInternal.WriteLine($"InfoId:4cd83881-d965-455d-a431-a21aee2596c0\nCheck for internet connection state by store url");

                        using (WebClient webClient = new WebClient())
                        {
                            webClient.Headers.Add("RevitVersion", DockConstant.CurrentRevitVersion);
                            webClient.Headers.Add("DockVersion", DockConstant.DockVersion);
                            try
                            {
                                // When the default proxy is not wanted, clearing Proxy makes
                                // WebClient connect directly instead of through the system proxy
                                // settings.
                                if (!FenleTra.MsiAppInstaller.Models.AppStoreSourceProvider.UseDefaultProxy)
                                {
                                    webClient.Proxy = null;
                                }
                                var url = FenleTra.MsiAppInstaller.Models.AppStoreSourceProvider.SourceUrl;

                                // Opening the response stream is enough. No content is read, and
                                // the stream is disposed right away.
                                using (var stream = webClient.OpenRead(url))
                                {
                                    LoggerInternal.WriteLine($"InfoId:043a3ce3-c706-4695-b61a-71eae347001c\nCheck for internet connection state by store url - available");
                                    ConnectionAvailable = true;
                                }
                            }
                            catch (Exception ex)
                            {
                                LoggerInternal.WriteLine($"ErrId:591f23b56b20440a871a152d0a2a2368\nUnexpected error occurred\nCheck for internet connection state by store url - failed.", ex);
                                ConnectionAvailable = false;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LoggerInternal.WriteLine($"ErrId:89d3d1e8ba6c4f13938d72482337ebbc\nUnexpected error occurred\nCheck for internet connection state by store url failed", ex);
                        ConnectionAvailable = false;
                    }
                }
                else
                {
                    LoggerInternal.WriteLine($"Check for internet connection state - connection unavailable");
                }
            }
            catch (Exception ex)
            {
                LoggerInternal.WriteLine($"ErrId:390df827be0a478f9fad7a60177d4bdb\nUnexpected error occurred\nServer connection availability check error", ex);
                ConnectionAvailable = false;
            }

            return ConnectionAvailable;
        }
    }
}
