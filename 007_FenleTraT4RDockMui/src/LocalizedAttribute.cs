using System;

namespace FenleTra.T4RDock.Mui
{
    /// <summary>The translation key, and its default text, of an enum member shown to the user.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class LocalizedAttribute : Attribute
    {
        public LocalizedAttribute(string key, string defaultValue)
        {
            Key = key;
            DefaultValue = defaultValue;
        }

        public string Key { get; }
        public string DefaultValue { get; }
    }
}
