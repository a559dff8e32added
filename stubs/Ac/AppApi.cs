// Stand-in for the maker's Ac.AppApi library: the contract by which a tool hands the Dock its dockable menu.
using System.Collections.Generic;
using Autodesk.Revit.UI;

namespace Ac.AppApi.Models.Menu
{
    public class DocableMenu
    {
        public string Title { get; set; }
        public List<DocableMenu> Items { get; set; } = new List<DocableMenu>();
    }
}

namespace Ac.AppApi.Controllers.Interfaces
{
    public interface IDocableMenuCreator
    {
        Ac.AppApi.Models.Menu.DocableMenu CreateDocableAplicationMenus(UIApplication uiApp);
    }
}
