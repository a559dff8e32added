using FenleTra.Dock.Api.Model.Apps;
using FenleTra.MsiAppInstaller.Models;
using FenleTra.T4RDock.Models;
using FenleTra.T4RDock.Services.Utils;
using Microsoft.Win32;
using System.Collections.Generic;

namespace FenleTra.MsiAppInstaller.Services
{
    /// <summary>Registers an installed app, with the product and product groups it belongs to.</summary>
    public class RegistryController : RegisterAppToRegistryController
    {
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

        public RegistryKey GetAppRegistryKey(AppModel app)
        {
            return RegistryUtils.GetAppRegistryKey(SettingsModel.GetRegistryHive(), app.RevitVersion ?? AppInstallConstants.CurrentRevitVersion, app.Guid, true);
        }
    }
}
