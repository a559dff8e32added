/*
 * Returns the executing assembly's file path and its folder as URIs, storing each in static
 * fields.
 */
using System.IO;
using System.Reflection;

namespace FenleTra.T4RDock.Services.Utils
{
    public class PathLocator
    {
        private static Uri _fullAssemblyPath;
        private static Uri _installFolder;

        public static Uri GetAssemblyPath()
        {
            // This is recomputed on every call, not only when the field is empty.
            _fullAssemblyPath = new Uri(Assembly.GetExecutingAssembly().Location);
            return _fullAssemblyPath;
        }

        public static Uri GetInstallLocation()
        {
            if (_fullAssemblyPath == null)
                GetAssemblyPath();

            _installFolder =
                new Uri(Path.GetDirectoryName(_fullAssemblyPath.LocalPath) + "\\");
            return _installFolder;
        }
    }
}
