/*
 * Declares an empty controller class; DockApplication passes a new instance to MainViewModel.
 */
namespace FenleTra.T4RDock.UI.Controllers
{
    public class RevitEventsController
    {
    }
}
