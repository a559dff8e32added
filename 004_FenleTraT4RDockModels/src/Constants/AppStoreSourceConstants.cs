using FenleTra.MsiAppInstaller.Models;

namespace FenleTra.T4RDock.Models.Constants
{
    public static class AppStoreSourceConstants
    {
        public static string GetProductGuidMapUrl() => AppStoreSourceProvider.ServerUrl + "/public/product-guid-map";

        public static string GetNewsFeedUrl() => AppStoreSourceProvider.ServerUrl + "/public/news";

        public static string GetTrialRequestUrl() => AppStoreSourceProvider.ServerUrl + "/public/trial";

        public static string GetMaintenanceDatesUrl() => AppStoreSourceProvider.ServerUrl + "/public/maintenance-dates?";
    }
}
