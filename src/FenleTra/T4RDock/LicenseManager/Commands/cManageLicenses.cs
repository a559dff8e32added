/*
 * Revit external command behind the "Manage licenses" menu entry. Execute passes the Revit
 * application to Start, which hands the work to Core with the action key that opens the license
 * manager window, then returns Core's result to Revit.
 */
using System.Windows;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.ExtensibleStorage;


namespace FenleTra.T4RDock.LicenseManager.Commands
{
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class cManageLicenses : IExternalCommand
    {
        public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
        {
            return Start(commandData.Application);
        }
public Result Start(UIApplication UiApp)
        {
            // The action string must match a case label in Core.Start; with any other key no
            // action runs and no window opens.
            var main = new Core()
            {
                uiApp = UiApp,
                action = "cManageLicenses",
                TransactionName = "cManageLicenses",
                actionParam = ""
            };

            main.Start();
            return main.Result;
        }

        /// <summary>
        /// Reports the command as available in every context, whatever is selected.
        /// </summary>
        public bool IsCommandAvailable(Autodesk.Revit.UI.UIApplication applicationData, Autodesk.Revit.DB.CategorySet selectedCategories)
        {
            return true;
        }


    }


}
