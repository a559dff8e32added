// Stand-in for the maker's Ac.Mui library: looks translations up in the .resources embedded in an assembly.
using System.Linq;
using System.Reflection;
using System.Resources;

namespace Ac.Mui
{
    public static class Localization
    {
        public static string GetString(string key) => GetString(Assembly.GetCallingAssembly(), key, key);

        public static string GetString(string key, string defaultValue) => GetString(Assembly.GetCallingAssembly(), key, defaultValue);

        public static string GetString(Assembly assembly, string key, string defaultValue)
        {
            foreach (var name in assembly.GetManifestResourceNames().Where(n => n.EndsWith(".resources")))
            {
                var value = new ResourceManager(name.Substring(0, name.Length - ".resources".Length), assembly).GetString(key);
                if (value != null) return value;
            }
            return defaultValue;
        }
    }
}
