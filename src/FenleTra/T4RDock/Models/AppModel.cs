/*
 * Holds the data for one app: catalogue fields copied from a ProductModel, status and licence
 * flags, file paths, Revit toolbar settings, and lists linking it back to products. Its only
 * behaviour is a lowercase short name for case-blind matching, a lazily loaded assembly, and a
 * ToString that returns the name.
 */
using Ac.AppApi.Models.Menu;
using System.Collections.Generic;
using System.Reflection;

namespace FenleTra.T4RDock.Models
{
    public class AppModel
    {
        /// <summary>
        /// Cache behind the Assembly property; it stays null until the first successful read.
        /// </summary>
        private Assembly _assembly;

        /// <summary>
        /// Leaves every property at its default; the two membership lists still start empty.
        /// </summary>
        public AppModel() { }

        /// <summary>
        /// Copies the product's catalogue fields; ProductCommerceType becomes AppCommerceType and
        /// IsRootProduct becomes IsRoot. Status, licence data, paths, toolbar settings, VersionHash
        /// and IconLocation are not copied, and a null product throws.
        /// </summary>
        public AppModel(ProductModel product)
        {
            Guid = product.Guid;
            Name = product.Name;
            AppShortName = product.AppShortName;
            Description = product.Description;
            Version = product.Version;
            IconUrl = product.IconUrl;
            BuyAppUrl = product.BuyAppUrl;
            WhatsNewUrl = product.WhatsNewUrl;
            HelpUrl = product.HelpUrl;
            AboutProductUrl = product.AboutProductUrl;
            Date = product.Date;
            Size = product.Size;
            AppCommerceType = product.ProductCommerceType;
            InstallerUrl = product.InstallerUrl;
            IsRoot = product.IsRootProduct;
        }

        public string Guid { get; set; }
        public string Name { get; set; }
        public string AppShortName { get; set; }
        /// <summary>
        /// The lowercased short name that ProductListExtensions matches against; null when
        /// AppShortName is null. ToLower follows the current culture.
        /// </summary>
        public string AppShortNameInternal
        {
            get { return AppShortName?.ToLower(); }
        }
        public string Description { get; set; }
        public string Version { get; set; }
        public string VersionHash { get; set; }
        public string Status { get; set; }
        public string Date { get; set; }
        public long Size { get; set; }
        public string IconUrl { get; set; }
        public string IconLocation { get; set; }
        public string BuyAppUrl { get; set; }
        public string WhatsNewUrl { get; set; }
        public string HelpUrl { get; set; }
        public string AboutProductUrl { get; set; }
        public string InstallerUrl { get; set; }
        public bool IsRoot { get; set; }
        public AppCommercialType AppCommerceType { get; set; }
        public AppStoreStatus AppInstallStatus { get; set; }
        public bool IsAppActivated { get; set; }
        public LicenseType LicenseType { get; set; }
        /// <summary>
        /// Initialised empty so items can be added without a null check, though a setter can still
        /// replace them with null.
        /// </summary>
        public List<string> BelongsToProducts { get; set; } = new List<string>();
        public List<string> BelongsToProductGroups { get; set; } = new List<string>();

        public string TempInstallLocation { get; set; }
        public string AppInstallerLocation { get; set; }
        public string InstallPathFinal { get; set; }
        public string AppConfigLocation { get; set; }
        public string AssemblyLocation { get; set; }
        public string AssemblyName { get; set; }
        public string ClassName { get; set; }
        public string RevitVersion { get; set; }
        public string RevitToolbarTabName { get; set; }
        public string RevitToolbarPanelName { get; set; }
        public bool CreateRevitToolbar { get; set; }
        public bool IsVisibleInAppWindow { get; set; }
        public bool RecentlyInstalled { get; set; }
        public bool NeedsRestart { get; set; }
        public DocableMenu Menu { get; set; }

        /// <summary>
        /// Loads the assembly from AssemblyLocation on first access and reuses it afterwards, so
        /// changing AssemblyLocation later does not reload it. If LoadFrom throws, the cache stays
        /// null and the next read tries again.
        /// </summary>
        public Assembly Assembly
        {
            get { return _assembly ?? (_assembly = Assembly.LoadFrom(AssemblyLocation)); }
        }

        /// <summary>
        /// Returns Name, which may be null.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
