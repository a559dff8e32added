/*
 * Holds a single constant GUID string for the Valrizo for Revit app.
 */
namespace FenleTra.T4RDock.Models.Constants
{
    public static class AppGuid
    {
        public const string ValrizoForRevit = "5a1e2c3d-7b8f-4e9a-9c0d-1f2e3a4b5c6d";
    }
}
