/*
 * Catalogue entry for one product as the store source supplies it; ProductModel's constructor maps
 * it, renaming ShortName, CommerceType and IsRoot.
 */
using System.Collections.Generic;

namespace FenleTra.T4RDock.Models.DTO
{
    public class ProductDescription
    {
        public string Guid { get; set; }
        public string Name { get; set; }
        public string ShortName { get; set; }
        public ProductType Type { get; set; }
        public string Description { get; set; }
        public string Version { get; set; }
        public string Date { get; set; }
        public long Size { get; set; }
        public string IconUrl { get; set; }
        public string BuyAppUrl { get; set; }
        public string WhatsNewUrl { get; set; }
        public string HelpUrl { get; set; }
        public string AboutProductUrl { get; set; }
        public string InstallerUrl { get; set; }
        public bool IsRoot { get; set; }
        public AppCommercialType CommerceType { get; set; }
        /// <summary>
        /// Unlike ProductModel's object lists, these hold strings; they start empty, and
        /// ProductModel's constructor copies neither.
        /// </summary>
        public List<string> Features { get; set; } = new List<string>();
        public List<string> Products { get; set; } = new List<string>();
    }
}
