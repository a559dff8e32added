namespace FenleTra.T4RDock.UI.Controllers
{
    /// <summary>Hands the Dock's views the Revit application's events.</summary>
    public class RevitEventsController
    {
    }
}
