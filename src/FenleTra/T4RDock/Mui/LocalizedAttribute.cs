/*
 * Field-only attribute pairing a translation key with a fallback text; both are fixed at
 * construction.
 */
using System;

namespace FenleTra.T4RDock.Mui
{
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
