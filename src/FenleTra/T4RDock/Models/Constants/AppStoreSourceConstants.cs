/*
 * Builds store endpoint URLs by appending fixed paths to AppStoreSourceProvider.ServerUrl; the
 * server address is read again on each call.
 */
using FenleTra.MsiAppInstaller.Models;

namespace FenleTra.T4RDock.Models.Constants
{
    public static class AppStoreSourceConstants
    {
        public static string GetProductGuidMapUrl()
        {
            return AppStoreSourceProvider.ServerUrl + "/public/product-guid-map";
        }

        public static string GetNewsFeedUrl()
        {
            return AppStoreSourceProvider.ServerUrl + "/public/news";
        }

        public static string GetTrialRequestUrl()
        {
            return AppStoreSourceProvider.ServerUrl + "/public/trial";
        }

        /// <summary>
        /// Unlike the others, this URL ends with '?', so a query string goes directly after it.
        /// </summary>
        public static string GetMaintenanceDatesUrl()
        {
            return AppStoreSourceProvider.ServerUrl + "/public/maintenance-dates?";
        }
    }
}
