/*
 * Builds the ribbon entry for the license manager: a "License manager" panel, handed to
 * MenuCreator under the "TOOLS 4 BIM" name, with a drop-down button that holds one "Manage
 * licenses" command.
 */
using Ac.Revit.Menu;
using FenleTra.T4RDock.LicenseManager.Commands;
using FenleTra.T4RDock.Style;
using Autodesk.Revit.UI;
using System.Reflection;

namespace FenleTra.T4RDock.LicenseManager.Menu
{
    public class CreateMenu
    {
        public static bool InitializedFromRevitStartUp = false;
        public static bool IncludeExportOne = true;
        public static void Create(UIControlledApplication application)
        {
            string executingAssemblyLocation = Assembly.GetExecutingAssembly().Location;

            Panel panel = new Panel("License manager", "License manager");

            DropDownButton button = new DropDownButton("License manager", "License manager");
            button.LargeImage = ImageResources.Options_32x32_;
            panel.Items.Add(button);

            // The entry carries the full type name of cManageLicenses and the path of this
            // assembly, which together locate the command class to run.
            Command command = new Command(typeof(cManageLicenses).FullName, "Manage licenses", executingAssemblyLocation, typeof(cManageLicenses).FullName);
            button.Items.Add(command);

            MenuCreator.Create(application, panel, "TOOLS 4 BIM");
        }
    }
}
