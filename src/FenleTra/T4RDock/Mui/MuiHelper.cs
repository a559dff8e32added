/*
 * Looks up a localized string by key, falling back to a default.
 */
using System.Text;


namespace FenleTra.T4RDock.Mui
{
    public class MuiHelper
    {

        public static string TranslateText(string key, string defaultValue)
        {
            // GetExecutingAssembly names this helper's own assembly, not the caller's.
            return Ac.Mui.Localization.GetString(System.Reflection.Assembly.GetExecutingAssembly(), key, defaultValue);
        }
    }
}
