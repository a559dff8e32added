/*
 * Instantiates an add-in's menu-creator class by reflection and asks it to build the dockable
 * application menu. The resulting menu is also stored on the AppModel. The class name comes from
 * the model's ClassName, which ReadAppFromDtx fills from the package's DocableMenuClass parameter.
 */
using Ac.AppApi.Controllers.Interfaces;
using Ac.AppApi.Models.Menu;
using FenleTra.T4RDock.Events;
using FenleTra.T4RDock.Models;
using Autodesk.Revit.UI;
using System;

namespace FenleTra.T4RDock.Services
{
    public class DockableMenuLoader
    {
        private Prism.Events.IEventAggregator _eventAggregator;

        private UIApplication _uiApp;

        public DockableMenuLoader(Prism.Events.IEventAggregator eventAggregator, UIApplication uiApp)
        {
            _eventAggregator = eventAggregator;
            _uiApp = uiApp;
        }

        /// <summary>
        /// Returns null when the type is not found or creation fails, including a cast failure when
        /// the type does not implement IDocableMenuCreator. Returns an empty menu when app is null,
        /// ClassName is empty or no UIApplication was supplied.
        /// </summary>
        public DocableMenu LoadMenus(AppModel app)
        {
            DocableMenu newMenu = new DocableMenu();
            if (app != null && app.ClassName != "")
            {
                try
                {
                    Type addinType = app.Assembly.GetType(app.ClassName);
                    if (addinType != null)
                    {
                        IDocableMenuCreator addin = (IDocableMenuCreator)Activator.CreateInstance(addinType);

                        if (_uiApp != null)
                        {
                            app.Menu = newMenu = addin.CreateDocableAplicationMenus(_uiApp);
                            return newMenu;
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
                catch
                {
                    return null;
                }
            }

            return newMenu;
        }
    }
}
