/*
 * Holds one catalogue product and its tree: the apps it contains in Features, nested products in
 * Products, and groups in ProductGroups. A constructor maps the scalar fields of a
 * ProductDescription. The lists start empty and are not taken from the description. The extension
 * methods walk Features and Products to derive install and licence state.
 */
using FenleTra.T4RDock.Models.DTO;
using System.Collections.Generic;

namespace FenleTra.T4RDock.Models
{
    public class ProductModel
    {
        public ProductModel() { }

        /// <summary>
        /// Renames ShortName to AppShortName, CommerceType to ProductCommerceType and IsRoot to
        /// IsRootProduct. The description's string lists are not copied, IconLocation stays null,
        /// and a null description throws.
        /// </summary>
        public ProductModel(ProductDescription description)
        {
            Guid = description.Guid;
            Name = description.Name;
            AppShortName = description.ShortName;
            Type = description.Type;
            Description = description.Description;
            Version = description.Version;
            IconUrl = description.IconUrl;
            BuyAppUrl = description.BuyAppUrl;
            WhatsNewUrl = description.WhatsNewUrl;
            HelpUrl = description.HelpUrl;
            AboutProductUrl = description.AboutProductUrl;
            Date = description.Date;
            Size = description.Size;
            ProductCommerceType = description.CommerceType;
            InstallerUrl = description.InstallerUrl;
            IsRootProduct = description.IsRoot;
        }

        public string Guid { get; set; }
        public string Name { get; set; }
        public string AppShortName { get; set; }
        public ProductType Type { get; set; }
        public string Description { get; set; }
        public string Version { get; set; }
        public string Date { get; set; }
        public long Size { get; set; }
        public string IconUrl { get; set; }
        public string IconLocation { get; set; }
        public string BuyAppUrl { get; set; }
        public string WhatsNewUrl { get; set; }
        public string HelpUrl { get; set; }
        public string AboutProductUrl { get; set; }
        public string InstallerUrl { get; set; }
        public bool IsRootProduct { get; set; }
        public AppCommercialType ProductCommerceType { get; set; }
        /// <summary>
        /// The product's own apps; GetSingleApps combines them with the apps of Products but never
        /// reads ProductGroups.
        /// </summary>
        public List<AppModel> Features { get; set; } = new List<AppModel>();
        public List<ProductModel> Products { get; set; } = new List<ProductModel>();
        public List<ProductModel> ProductGroups { get; set; } = new List<ProductModel>();

        /// <summary>
        /// Returns Name, which may be null.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
