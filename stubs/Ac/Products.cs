// Stand-in for the maker's Ac.Products library: the Package.dtx XML that describes a tool package and its components.
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Ac.Products
{
    public class Package
    {
        public const string FileName = "Package.dtx";

        [XmlAttribute] public string Title { get; set; }
        [XmlAttribute] public int VersionMinor { get; set; }
        [XmlAttribute] public int VersionBuild { get; set; }
        public Definition Definition { get; set; }
        [XmlArrayItem("Parameter")] public List<Parameter> Parameters { get; set; } = new List<Parameter>();
        [XmlArrayItem("Component")] public ComponentCollection Components { get; set; } = new ComponentCollection();
        [XmlIgnore] public string LoadedFromFile { get; set; }

        public override string ToString() => Title;
    }

    public class Component
    {
        [XmlAttribute] public string Title { get; set; }
        [XmlAttribute] public int VersionMinor { get; set; }
        [XmlAttribute] public int VersionBuild { get; set; }
        public Definition Definition { get; set; }
        [XmlArrayItem("Parameter")] public List<Parameter> Parameters { get; set; } = new List<Parameter>();
    }

    public class ComponentCollection : List<Component>
    {
        public Component GetComponent(string id) =>
            Find(c => string.Equals(c.Definition?.Id, id?.Trim(), StringComparison.OrdinalIgnoreCase));
    }

    public class Definition
    {
        [XmlAttribute] public string Id { get; set; }
        [XmlAttribute] public string Owner { get; set; }
        [XmlAttribute] public string Solution { get; set; }
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public int VersionMajor { get; set; }
    }

    public class Parameter
    {
        [XmlAttribute] public string Key { get; set; }
        [XmlAttribute] public string Value { get; set; }
    }
}
