using Ac.Dock.AppRemover.Model;

namespace FenleTra.T4RDock.Themes
{
    public static class ThemeManager
    {
        /// <summary>
        /// The vendor whose Dock this is, as the store and the mail service know it.
        /// </summary>
        public static string GetVendorValue()
        {
            // MainViewModel compares this value with a literal vendor code to choose its start
            // screens.
            return RegistyConstants.Vendor;
        }
    }
}
