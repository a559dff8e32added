/*
 * Fixed vendor, name and version strings, held as constants visible only inside this assembly.
 */
namespace Sp.Agent
{
    internal static class SpProduct
    {
        public const string Vendor = "PELRELIA";
        public const string Name = "TOOLS 4 BIM";
        public const string Version = "2021";
    }
}
