/*
 * Stores the licence distributor URL under the dock settings registry key during an installer
 * session. ActivationViewModel.GetNetworkLicenses reads back the same DistributorUrl value.
 */
using FenleTra.MsiAppInstaller.Controllers;
using FenleTra.MsiAppInstaller.Models;
using Microsoft.Deployment.WindowsInstaller;

namespace FenleTra.MsiAppInstaller.Services
{
    public static class DistributorRepository
    {
        public const string DistributorUrlValue = "DistributorUrl";

        /// <summary>
        /// Saves the server's address without asking the server.
        /// </summary>
        public static bool SaveWithoutCheck(string url, Session session)
        {
            // Returns false without writing when the settings key cannot be obtained.
            var key = OptionsController.GetDockSettingsKey(true, SettingsModel.GetRegistryHive(), session);
            if (key == null)
                return false;

            // Surrounding whitespace is trimmed, so url must not be null.
            OptionsController.CreateUpdateValueKey(key, DistributorUrlValue, url.Trim());
            return true;
        }
    }
}
