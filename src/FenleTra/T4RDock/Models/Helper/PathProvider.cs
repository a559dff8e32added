/*
 * Replaces each character that is invalid in a file name with the replacement string; for example,
 * 'a:b' with '_' gives 'a_b'.
 */
using System.IO;
using System.Linq;

namespace FenleTra.T4RDock.Models.Helper
{
    public static class PathProvider
    {
        public static string RemoveInvalidFilePathCharacters(string fileName, string replacement)
        {
            return string.Concat(fileName.Select(c => Path.GetInvalidFileNameChars().Contains(c) ? replacement : c.ToString()));
        }
    }
}
