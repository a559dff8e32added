/*
 * Wraps the Dock's temporary folder path and basic file checks and deletes.
 */
using System.IO;

namespace FenleTra.Utilities
{
    public static class InputOutputUtils
    {
        /// <summary>
        /// The Dock's own temporary folder, with a closing separator.
        /// </summary>
        public static string GetTemporaryPath()
        {
            // The folder is only named, not created; a temp path C:\Temp\ gives
            // C:\Temp\Tools4BimDock\.
            return Path.Combine(Path.GetTempPath(), "Tools4BimDock") + Path.DirectorySeparatorChar;
        }

        public static bool FileExists(string path)
        {
            return File.Exists(path);
        }

        public static void DeleteFile(string path)
        {
            // Any exception from the delete is swallowed, so the caller can't tell whether the
            // file was removed.
            try
            {
                File.Delete(path);
            }
            catch { }
        }
    }
}
