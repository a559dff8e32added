/*
 * An XML-serializable product: Name is written as an attribute, and InstallTools starts empty,
 * ready for adding.
 */
using System.Collections.Generic;

namespace FenleTra.MsiAppInstaller.Models
{
    public class Product
    {
        [System.Xml.Serialization.XmlAttribute]
        public string Name { get; set; }
        public List<App> InstallTools { get; set; } = new List<App>();
    }
}
