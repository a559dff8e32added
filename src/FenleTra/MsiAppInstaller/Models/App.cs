/*
 * Holds one tool entry in a form XmlSerializer reads and writes. Name is an XML attribute and the
 * other properties are child elements. Both lists start empty rather than null.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace FenleTra.MsiAppInstaller.Models
{
    public class App
    {
        [XmlAttribute]
        public string Name { get; set; }
        public string File { get; set; }
        public string Url { get; set; }
        public string FinalLocation { get; set; }
        public bool IncludeInFavoriteToolsTab { get; set; }
        public bool IncludeInRibbonMenu { get; set; }
        public bool IsFree { get; set; }
        public string VersionHash { get; set; }
        public List<string> BelongsToProducts { get; set; } = new List<string>();
        public List<string> BelongsToProductGroups { get; set; } = new List<string>();
    }
}
