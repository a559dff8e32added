/*
 * Builds the installed product list from the registry on every call, with no caching. Each subkey
 * under the apps key for the current Revit version is read as one app, and apps without a name are
 * dropped. Apps are grouped into products by tool group or app name. Group names from each app
 * become product-group models, linked both ways to their products.
 */
using FenleTra.MsiAppInstaller;
using FenleTra.MsiAppInstaller.Models;
using FenleTra.T4RDock.Data.Interfaces;
using FenleTra.T4RDock.Data.Repositories.Interfaces;
using FenleTra.T4RDock.Models;
using FenleTra.T4RDock.Services.Utils;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace FenleTra.T4RDock.Data.Repositories
{
    public class InstalledAppRepository : IInstalledAppRepository
    {
        private readonly IEventAggregator _eventAggregator;

        public InstalledAppRepository(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
        }

        public List<ProductModel> AllProducts
        {
            get { return GetAllProducts().ToList(); }
        }

        public IEnumerable<ProductModel> GetAllProducts()
        {
            string error = "";
            // The key is disposed when the method returns. This is safe because the app, product
            // and group lists are all materialised with ToList before then.
            using var appsKey = RegistryUtils.GetAppsRegistryKey(SettingsModel.GetRegistryHive(), AppInstallConstants.CurrentRevitVersion, false, ref error);
            // A missing apps key yields no apps. Each subkey is opened here and disposed inside
            // ReadApp.
            var apps = (appsKey?.GetSubKeyNames() ?? new string[0]).Select(guid => ReadApp(guid, appsKey.OpenSubKey(guid))).Where(a => !string.IsNullOrEmpty(a.Name)).ToList();

            // A product with one app takes that app's GUID, and a product with several apps uses
            // its name as the GUID. So two apps with tool group "Pack" form a product whose Guid
            // is "Pack". Version and commerce type come from the first app in the group.
            var products = apps.GroupBy(a => a.BelongsToProducts.First()).Select(g => new ProductModel
            {
                Guid = g.Count() == 1 ? g.First().Guid : g.Key,
                Name = g.Key,
                Type = ProductType.Product,
                Version = g.First().Version,
                ProductCommerceType = g.First().AppCommerceType,
                Features = g.ToList()
            }).ToList();
            // Each distinct group name becomes a group whose products include any app naming that
            // group.
            var groups = apps.SelectMany(a => a.BelongsToProductGroups).Distinct().Select(name => new ProductModel
            {
                Guid = name,
                Name = name,
                Type = ProductType.ProductGroup,
                Products = products.Where(p => p.Features.Any(a => a.BelongsToProductGroups.Contains(name))).ToList()
            }).ToList();
            // Back-links every product to the groups that contain it.
            groups.ForEach(g => g.Products.ForEach(p => p.ProductGroups.Add(g)));
            return products.Concat(groups);
        }

        private static AppModel ReadApp(string guid, Microsoft.Win32.RegistryKey key)
        {
            string Value(string name)
            {
                return RegistryUtils.RetrieveRegisterValue(key, name);
            }
            // An unparsable or missing commerce type leaves the enum's default value.
            Enum.TryParse(Value("AppCommerceType"), out AppCommercialType commerceType);
            // The booleans compare lower-cased text to "true", so "True" and "true" both count.
            // BelongsToProducts always holds exactly one name, falling back to AppName when
            // ToolGroup is empty, which keeps the First() in the grouping safe.
            var app = new AppModel
            {
                Guid = guid,
                Name = Value("AppName"),
                Version = Value("Version"),
                Status = Value("Status"),
                AppCommerceType = commerceType,
                AppConfigLocation = Value("AppConfiguration"),
                AssemblyName = Value("AssemblyName"),
                Description = Value("Description"),
                HelpUrl = Value("EHelpUrl"),
                IsVisibleInAppWindow = Value("IsVisibleInAppWindow").ToLower() == "true",
                CreateRevitToolbar = Value("RevitToolbarIsVisible").ToLower() == "true",
                RevitVersion = AppInstallConstants.CurrentRevitVersion,
                AppInstallStatus = AppStoreStatus.InstalledOnPcLatest,
                BelongsToProducts = new List<string> { string.IsNullOrEmpty(Value("ToolGroup")) ? Value("AppName") : Value("ToolGroup") },
                BelongsToProductGroups = Value("Groups").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList()
            };
            // Disposes the subkey that the caller opened for this app.
            key?.Dispose();
            // AssemblyLocation is set only when both the folder and the assembly name are present.
            if (!string.IsNullOrEmpty(app.AppConfigLocation) && !string.IsNullOrEmpty(app.AssemblyName))
                app.AssemblyLocation = Path.Combine(app.AppConfigLocation, app.AssemblyName);
            return app;
        }
    }
}
