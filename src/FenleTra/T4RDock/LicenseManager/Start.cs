/*
 * Revit application entry point. At startup it runs the style, Mui and modal helper constructors,
 * then initializes DataLoader with a new event aggregator. It then flags that setup came from
 * Revit startup and builds the ribbon menu.
 */
using System.Windows;
using FenleTra.T4RDock;
using FenleTra.ModalContentPresenter;
using FenleTra.T4RDock.LicenseManager.Menu;
using FenleTra.T4RDock.Mui;
using FenleTra.T4RDock.Style;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Prism.Events;

namespace FenleTra.T4RDock.LicenseManager
{
    [Regeneration(RegenerationOption.Manual)]
    [Transaction(TransactionMode.Manual)]
    public class Start : IExternalApplication
    {
        public Result OnStartup(UIControlledApplication application)
        {
            new StylesHack();
            new MuiHack();
            new ModalHack();
            
            // Runs before the menu exists, so the shared data the command reads is ready whenever
            // the entry is clicked.
            DataLoader.Initialize(new EventAggregator());
            CreateMenu.InitializedFromRevitStartUp = true;


           CreateMenu.Create(application);
             
           return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }

       
    }
}
