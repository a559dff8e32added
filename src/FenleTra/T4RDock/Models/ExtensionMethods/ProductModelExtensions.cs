/*
 * Extension helpers that derive a product's state from its apps. IsFree reads the product's own
 * commerce type. The other product checks flatten the tree with GetSingleApps and ask whether any
 * app is installed, outdated, activated or network-licensed.
 */
using System.Collections.Generic;
using System.Linq;

namespace FenleTra.T4RDock.Models.ExtensionMethods
{
    public static class ProductModelExtensions
    {
        /// <summary>
        /// The apps of a product and of its sub-products; with distinct, each app once.
        /// </summary>
        public static List<AppModel> GetSingleApps(this ProductModel product, bool distinct = true)
        {
            // Puts the product's own Features first, then recurses into Products with distinct
            // false, so deduplication by Guid happens once at the top and keeps the first
            // occurrence; ProductGroups are not walked.
            var apps = product.Features.Concat(product.Products.SelectMany(p => p.GetSingleApps(false)));
            return (distinct ? apps.GroupBy(a => a.Guid).Select(g => g.First()) : apps).ToList();
        }

        public static bool IsInstalled(this AppModel app)
        {
            // Counts as installed under either the latest or the needs-update status; any other
            // status counts as not installed.
            return app.AppInstallStatus == AppStoreStatus.InstalledOnPcLatest || app.AppInstallStatus == AppStoreStatus.InstalledOnPcNeedsUpdate;
        }

        public static bool IsInstalled(this ProductModel product)
        {
            // True as soon as one app anywhere in the tree is installed; false for a product with
            // no apps.
            return product.GetSingleApps().Any(a => a.IsInstalled());
        }

        public static bool NeedsUpdate(this ProductModel product)
        {
            return product.GetSingleApps().Any(a => a.AppInstallStatus == AppStoreStatus.InstalledOnPcNeedsUpdate);
        }

        public static bool IsFree(this ProductModel product)
        {
            return product.ProductCommerceType == AppCommercialType.Free;
        }

        public static bool IsAnyActivated(this ProductModel product)
        {
            return product.GetSingleApps().Any(a => a.IsAppActivated);
        }

        public static bool IsNetworkLicense(this ProductModel product)
        {
            return product.GetSingleApps().Any(a => a.LicenseType == LicenseType.NetworkLicense);
        }

        /// <summary>
        /// The sub-products of a product that hold the app.
        /// </summary>
        public static List<ProductModel> GetProductsByAppModel(this ProductModel product, AppModel app)
        {
            // Only direct sub-products are tested, but each one's app list includes its own nested
            // products; apps are matched by Guid.
            return product.Products.Where(p => p.GetSingleApps().Any(a => a.Guid == app.Guid)).ToList();
        }
    }
}
