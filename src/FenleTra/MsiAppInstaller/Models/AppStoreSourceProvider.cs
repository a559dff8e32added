/*
 * Downloads the vendor's product catalogue as JSON and turns it into a list of products, products
 * built from a single app, and product groups. GetAllProducts drives the work: GetAppStoreSource
 * first probes SourceUrl with ServerConnectionAvailable and only then downloads and deserializes
 * it. Each flat description becomes a ProductModel, and those with no child products are also
 * wrapped as AppModels. Products are then filled with their feature apps before groups gather
 * their member products. The static UseDefaultProxy and SourceUrl are shared by all instances, and
 * SourceUrl is fixed when the type initializes, so a later change to ServerUrl does not alter it.
 */
using Ac.Dock.AppRemover.Model;
using FenleTra.T4RDock.Models;
using FenleTra.T4RDock.Models.DTO;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace FenleTra.MsiAppInstaller.Models
{
    public class AppStoreSourceProvider
    {
        /// <summary>
        /// Only ServerConnectionAvailable reads this flag; when it is false, the probe's WebClient
        /// proxy is cleared so the request goes direct.
        /// </summary>
        public static bool UseDefaultProxy = true;

        /// <summary>
        /// The vendor's web server; the setting T4RDOCK_SERVER_URL points the Dock at another one.
        /// </summary>
        public static string ServerUrl = System.Environment.GetEnvironmentVariable("T4RDOCK_SERVER_URL") ?? "https://api.dock.example";

        /// <summary>
        /// Static initializers run in declaration order, so ServerUrl is already set here; the year
        /// query parameter takes RegistyConstants.CurrentRevitVersion.
        /// </summary>
        public static string SourceUrl = $"{ServerUrl}/public/vendors/" +
            $"{RegistyConstants.Vendor}/products?year={RegistyConstants.CurrentRevitVersion}";

        /// <summary>
        /// Returns null when the probe fails, so callers must read null as an unreachable server.
        /// An exception during the second request itself is not caught here.
        /// </summary>
        public AppStoreSource GetAppStoreSource()
        {
            AppStoreSource appStoreSource = null;
            if (ServerConnectionAvailable())
            {
                appStoreSource = DeserializeJsonFromUrl(SourceUrl);
            }

            return appStoreSource;
        }

        /// <summary>
        /// Opening the response stream is enough to count as reachable. Any exception, such as a
        /// name lookup failure, an HTTP error status or a timeout, gives false instead of
        /// propagating.
        /// </summary>
        public static bool ServerConnectionAvailable()
        {
            var result = false;

            try
            {
                using (var webclient = new System.Net.WebClient())
                {
                    if (!UseDefaultProxy)
                    {
                        webclient.Proxy = null;
                    }
                    // The stream is disposed without being read; it only confirms that the request
                    // succeeded.
                    using (var stream = webclient.OpenRead(AppStoreSourceProvider.SourceUrl))
                    {
                        result = true;
                    }
                }
            }
            catch
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Plain products are built before groups, because groups look their members up in
        /// allproducts. For example, a group G listing products A and B first gives [A, B]; the
        /// group loop then drops any entry with G's Guid, puts A and B into G.Products and appends
        /// G, giving [A, B, G], with A and B still at the top level.
        /// </summary>
        public IEnumerable<ProductModel> GetAllProducts()
        {
            List<ProductModel> allproducts = new List<ProductModel>();

            var appStoreSource = GetAppStoreSource();

            if (appStoreSource != null)
            {
                var productsFromSource = appStoreSource.Products;

                if (productsFromSource != null)
                {
                    // Feature apps are matched only from the pool GetAllApps returns, which holds
                    // models with an empty Products list.
                    var productModels = GetProductModels(productsFromSource);
                    var apps = GetAllApps(productModels);
                    foreach (var product in productModels.Where(p => p.Type == ProductType.Product))
                    {
                        var productDescription = productsFromSource.Where(p => p.Guid == product.Guid).FirstOrDefault();
                        if (product.Type == ProductType.Product)
                        {
                            if (productDescription.Features.Count > 0)
                            {
                                // Feature ids are lowercased before comparing, so a feature "ABC"
                                // matches an app whose Guid is "abc"; the app Guid itself is
                                // compared as is.
                                var productApps = apps.Where(a => productDescription.Features.Any(n => n.ToLower() == a.Guid)).ToList();
                                UpdateProduct(product, productApps);
                                allproducts.Add(product);
                            }
                            else
                            {
                                // A product with no features is treated as an app: its own entry
                                // in apps, matched by the same Guid, is wrapped into a new
                                // ProductModel that replaces the original product object.
                                AppModel app = apps.Where(a => a.Guid == product.Guid).FirstOrDefault();
                                ProductModel appProduct = CreateProductFromSingleApp(app);
                                allproducts.Add(appProduct);
                            }
                        }
                    }

                    foreach (var productGroup in productModels.Where(p => p.Type == ProductType.ProductGroup))
                    {
                        // Removes any earlier entry with the group's Guid, so the group appears
                        // only once in the result.
                        allproducts.RemoveAll(p => p.Guid == productGroup.Guid);
                        var gr = productsFromSource.Where(t => t.Guid == productGroup.Guid).FirstOrDefault();
                        foreach (var productId in gr.Products)
                        {
                            // Member ids are lowercased; an id that matches no built product is
                            // skipped.
                            var prod = allproducts.Where(a => a.Guid == productId.ToLower()).FirstOrDefault();
                            if (prod != null)
                            {
                                productGroup.Products.Add(prod);
                            }
                        }
                        allproducts.Add(productGroup);
                    }
                }
            }
            return allproducts;
        }

        /// <summary>
        /// Returns null for null input. Otherwise it returns one AppModel per model whose Products
        /// list is empty, which includes groups that have no members.
        /// </summary>
        private IEnumerable<AppModel> GetAllApps(IEnumerable<ProductModel> productModels)
        {
            if (productModels != null)
            {
                var apps = productModels.Where(p => p.Products.Count == 0).ToList<ProductModel>();
                List<AppModel> models = new List<AppModel>();
                foreach (var productModel in apps)
                {
                    AppModel app = new AppModel(productModel);
                    models.Add(app);
                }

                return models;
            }

            return null;
        }

        private IEnumerable<ProductModel> GetProductModels(IEnumerable<ProductDescription> productsFromSource)
        {
            if (productsFromSource != null)
            {
                List<ProductModel> productModels = new List<ProductModel>();

                foreach (var product in productsFromSource)
                {
                    ProductModel productModel = new ProductModel(product);
                    productModels.Add(productModel);
                }

                return productModels;
            }
            return null;
        }

        /// <summary>
        /// Appends the apps and adds their sizes to product.Size. It then sets Date to the latest
        /// date that parses among all features, including features already present. If no date
        /// parses, Date is left unchanged. Parsing and formatting both use the current culture.
        /// </summary>
        private void UpdateProduct(ProductModel product, List<AppModel> apps)
        {
            product.Features.AddRange(apps);
            apps.ForEach(a => product.Size += a.Size);

            List<System.DateTime> newDates = new List<System.DateTime>();
            foreach (var app in product.Features)
            {
                if (System.DateTime.TryParse(app.Date, out System.DateTime appDate))
                {
                    newDates.Add(appDate);
                }
            }
            if (newDates.Count > 0)
            {
                var date = newDates.Max();
                product.Date = date.ToShortDateString();
            }
        }

        /// <summary>
        /// Copies the app's fields into a new model of type Product and records the product's name
        /// in the app's BelongsToProducts. The app becomes the product's only feature.
        /// </summary>
        public ProductModel CreateProductFromSingleApp(AppModel appModel)
        {
            ProductModel productModel = new ProductModel();
            productModel.Guid = appModel.Guid;
            productModel.Name = appModel.Name;
            productModel.Type = ProductType.Product;
            productModel.Description = appModel.Description;
            productModel.Version = appModel.Version;
            productModel.IconUrl = appModel.IconUrl;
            productModel.BuyAppUrl = appModel.BuyAppUrl;
            productModel.WhatsNewUrl = appModel.WhatsNewUrl;
            productModel.HelpUrl = appModel.HelpUrl;
            productModel.AboutProductUrl = appModel.AboutProductUrl;
            productModel.Date = appModel.Date;
            productModel.ProductCommerceType = appModel.AppCommerceType;
            productModel.InstallerUrl = appModel.InstallerUrl;
            productModel.IsRootProduct = appModel.IsRoot;
            appModel.BelongsToProducts.Add(productModel.Name);
            productModel.Features.Add(appModel);
            return productModel;
        }

        /// <summary>
        /// Exceptions from the download or from parsing the JSON propagate to the caller.
        /// </summary>
        public AppStoreSource DeserializeJsonFromUrl(string url)
        {
            using (WebClient wc = new WebClient())
            {
                string jsonString = wc.DownloadString(url);
                //Convert JSON String to Object
                return JsonConvert.DeserializeObject<AppStoreSource>(jsonString);
            }
        }
    }
}
