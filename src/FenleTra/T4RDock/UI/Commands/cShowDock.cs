/*
 * Revit command that shows the Dock's dockable pane, looked up by the id DockApplication
 * registers, and always reports success.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace FenleTra.T4RDock.UI.Commands
{
    [Regeneration(RegenerationOption.Manual)]
    [Transaction(TransactionMode.Manual)]
    public class cShowDock : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            commandData.Application.GetDockablePane(DockApplication.DockPaneId).Show();
            return Result.Succeeded;
        }
    }
}
