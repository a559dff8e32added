/*
 * Extension queries over product collections: flatten them into their apps, find apps or products
 * by short name without regard to case, and drop repeated products in place. All name matching
 * compares AppShortNameInternal against a set of lowercased names.
 */
using System.Collections.Generic;
using System.Linq;

namespace FenleTra.T4RDock.Models.ExtensionMethods
{
    public static class ProductListExtensions
    {
        /// <summary>
        /// The products that hold apps of those short names: any of them, or with allApps, only such apps.
        /// </summary>
        public static List<ProductModel> GetProductsByAppShortNames(this IEnumerable<ProductModel> products, IEnumerable<string> appShortNames, bool allApps)
        {
            // Null names are dropped, so apps without a short name never match. With allApps a
            // product needs at least one app, and every app must match. For example, with names
            // {a} and apps a and b, the product matches in any-mode but not in all-mode.
            var names = new HashSet<string>(appShortNames.Where(n => n != null).Select(n => n.ToLower()));
            return products.Where(p => allApps
                ? p.GetSingleApps().Count > 0 && p.GetSingleApps().All(a => names.Contains(a.AppShortNameInternal))
                : p.GetSingleApps().Any(a => names.Contains(a.AppShortNameInternal))).ToList();
        }

        public static List<AppModel> GetSingleApps(this IEnumerable<ProductModel> products, bool distinct = true)
        {
            var apps = products.SelectMany(p => p.GetSingleApps(false));
            // Apps are deduplicated by Guid, keeping the first one seen; with distinct false, an
            // app shared by two products appears twice.
            return (distinct ? apps.GroupBy(a => a.Guid).Select(g => g.First()) : apps).ToList();
        }

        public static List<AppModel> GetAppsByAppShortNames(this IEnumerable<ProductModel> products, IEnumerable<string> appShortNames)
        {
            var names = new HashSet<string>(appShortNames.Where(n => n != null).Select(n => n.ToLower()));
            return products.GetSingleApps().Where(a => names.Contains(a.AppShortNameInternal)).ToList();
        }

        public static void RemoveDuplicateProducts(this List<ProductModel> products)
        {
            var seen = new HashSet<string>();
            // Keeps the first product for each Guid and Name pair, joined into one key; null parts
            // concatenate as empty strings.
            products.RemoveAll(p => !seen.Add(p.Guid + "|" + p.Name));
        }
    }
}
