// Stand-in for Autodesk.Revit.UI (Revit's UI API, RevitAPIUI.dll): the application objects the add-ins are handed.
namespace Autodesk.Revit.UI
{
    public class UIApplication
    {
    }
}
