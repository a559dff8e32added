/*
 * An XML-serializable group: Name is written as an attribute, and InstallProducts starts empty,
 * ready for adding.
 */
using System.Collections.Generic;

namespace FenleTra.MsiAppInstaller.Models
{
    public class ProductGroup
    {
        [System.Xml.Serialization.XmlAttribute]
        public string Name { get; set; }
        public List<Product> InstallProducts { get; set; } = new List<Product>();
    }
}
