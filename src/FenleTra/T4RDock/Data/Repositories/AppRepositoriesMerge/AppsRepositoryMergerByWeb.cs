using FenleTra.T4RDock.Models;
using FenleTra.T4RDock.Models.ExtensionMethods;
using System.Collections.Generic;
using System.Linq;

namespace FenleTra.T4RDock.Data.Repositories.AppRepositoriesMerge
{
    /// <summary>
    /// Takes the store's products as they are on the web and marks which of their apps are installed, and in which version;
    /// installed products the store does not sell stay as they are installed.
    /// </summary>
    public class AppsRepositoryMergerByWeb
    {
        public List<ProductModel> Merge(List<ProductModel> installed, List<ProductModel> store)
        {
            // ToDictionary throws if two installed apps share a GUID.
            var installedApps = installed.GetSingleApps().ToDictionary(a => a.Guid);
            var storeApps = store.GetSingleApps(false);
            // Store apps are updated in place, so the returned store products carry the installed
            // data.
            foreach (var app in storeApps)
            {
                if (!installedApps.TryGetValue(app.Guid, out var installedApp))
                {
                    app.AppInstallStatus = AppStoreStatus.AvailableInAppStore;
                    continue;
                }
                // Any difference in version counts as needing an update, even when the store
                // version is the older one.
                app.AppInstallStatus = installedApp.Version == app.Version ? AppStoreStatus.InstalledOnPcLatest : AppStoreStatus.InstalledOnPcNeedsUpdate;
                app.AppConfigLocation = installedApp.AppConfigLocation;
                app.AssemblyLocation = installedApp.AssemblyLocation;
                app.AssemblyName = installedApp.AssemblyName;
                app.IsVisibleInAppWindow = installedApp.IsVisibleInAppWindow;
                app.CreateRevitToolbar = installedApp.CreateRevitToolbar;
            }
            var storeGuids = new HashSet<string>(storeApps.Select(a => a.Guid));
            // An installed product is kept only if it is not a group and none of its apps are
            // sold. For example, with installed A (app x) and B (app y) and a store selling x, the
            // result is the store products plus B.
            return store.Concat(installed.Where(p => p.Type != ProductType.ProductGroup && !p.GetSingleApps().Any(a => storeGuids.Contains(a.Guid)))).ToList();
        }
    }
}
