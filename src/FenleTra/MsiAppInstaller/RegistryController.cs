/*
 * Connects the installer's AppModel to the inherited app registration. It maps an app into an
 * AppDescription for the base RegisterApp, and it keeps a per-app UninstallOnNextStart flag. Both
 * the flag setter and the flag reader address the key that GetAppRegistryKey picks from the
 * settings hive, the app's Revit version and its GUID.
 */
using FenleTra.Dock.Api.Model.Apps;
using FenleTra.MsiAppInstaller.Models;
using FenleTra.MsiAppInstaller.Services;
using FenleTra.T4RDock.Models;
using FenleTra.T4RDock.Services.Utils;
using Microsoft.Win32;
using System.Collections.Generic;

namespace FenleTra.MsiAppInstaller
{
    public class RegistryController : RegisterAppToRegistryController
    {
        /// <summary>
        /// Registry value name for the flag, which is stored as the text of true.ToString(),
        /// "True".
        /// </summary>
        private const string UninstallOnNextStart = "UninstallOnNextStart";

        /// <summary>
        /// ToolGroup takes the product name, and Groups joins the group names with ';', so
        /// ["G1","G2"] becomes "G1;G2" and an empty list becomes "". IsVisibleInRevitRibbon is
        /// copied from CreateRevitToolbar.
        /// </summary>
        public void RegisterApp(AppModel app, string productName, List<string> productGroups)
        {
            RegisterApp(new AppDescription
            {
                AppGUID = app.Guid,
                AppName = app.Name,
                AppShortName = app.AppShortName,
                Version = app.Version,
                Status = app.Status,
                RevitVersion = app.RevitVersion,
                AppCommerceType = app.AppCommerceType,
                AppLocation = app.AppConfigLocation,
                AppConfigLocation = app.AppConfigLocation,
                AssemblyName = app.AssemblyName,
                ToolGroup = productName,
                Groups = string.Join(";", productGroups),
                IsVisibleInAppWindow = app.IsVisibleInAppWindow,
                IsVisibleInRevitRibbon = app.CreateRevitToolbar,
                HelpUrl = app.HelpUrl,
                Description = app.Description
            });
        }

        /// <summary>
        /// Marks an installed app to be uninstalled at the next start, when Revit no longer holds its files.
        /// </summary>
        public void SetAppForUninstall(AppModel app, ProductModel product)
        {
            // Writes "True" under the app's key; IsAppSetForUninstall looks for exactly that text.
            RegistryUtils.CreateUpdateValueKey(GetAppRegistryKey(app), UninstallOnNextStart, true.ToString());
        }

        /// <summary>
        /// Whether the app was marked to be uninstalled now.
        /// </summary>
        public bool IsAppSetForUninstall(AppModel app)
        {
            // A missing value or any text other than "True" reads as false.
            return RegistryUtils.RetrieveRegisterValue(GetAppRegistryKey(app), UninstallOnNextStart) == true.ToString();
        }

        public RegistryKey GetAppRegistryKey(AppModel app)
        {
            // A null RevitVersion falls back to the current Revit version, so apps without one
            // share that version's key tree.
            return RegistryUtils.GetAppRegistryKey(SettingsModel.GetRegistryHive(), app.RevitVersion ?? AppInstallConstants.CurrentRevitVersion, app.Guid, true);
        }
    }
}
