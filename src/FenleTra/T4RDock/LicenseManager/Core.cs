/*
 * Runs one license-manager action inside a Revit transaction. Start stores the command name in a
 * static field, caches the active document, opens a transaction named after TransactionName, and
 * dispatches on the action key. It commits only when the action reported Succeeded, and rolls back
 * otherwise or when an exception escapes. ShowLicenseManager opens the modal license window using
 * the view model and event aggregator that DataLoader built at startup, so DataLoader.Initialize
 * must have run first.
 */
using System;
using Ac.Revit.Menu;
using FenleTra.T4RDock.LicenseManager.View;
using FenleTra.T4RDock.Services.Logger;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace FenleTra.T4RDock.LicenseManager
{
    public class Core
    {
        public Result Result;
        public UIApplication uiApp;
        public string TransactionName;

        public static string CommandName;
        private Document _doc;
        private UIDocument _uidoc;

        public string action;
        public string actionParam;
        private Transaction _transaction;

        public void Start()
        {
            CommandName = TransactionName;
            _doc = uiApp.ActiveUIDocument.Document;
            _uidoc = uiApp.ActiveUIDocument;
            // Needs an active document, because the transaction is bound to it, and
            // TransactionName must be set before Start is called.
            _transaction = new Transaction(uiApp.ActiveUIDocument.Document);
            _transaction.Start(TransactionName);
            try
            {
               switch (action)
                {
                    case "cManageLicenses":
                        Result = ShowLicenseManager();
                        break;
                }


                // The status check skips commit and rollback if the action has already ended the
                // transaction itself.
                if (_transaction.GetStatus() == TransactionStatus.Started)
                {
                    if (Result == Result.Succeeded)
                    _transaction.Commit();
                  else
                       _transaction.RollBack();
                }
            }
            catch (Exception ex)
            {
                if (_transaction.GetStatus() == TransactionStatus.Started) _transaction.RollBack();
         
            }
        }

        private Result ShowLicenseManager()
        {
            try
            {
                LicenseManagerWindow window = new LicenseManagerWindow(new LMWindowViewModel(DataLoader.ActivationViewModel, DataLoader.EventAggregator))
                {
                    Title = "TOOLS 4 BIM License manager"
                };
              
                // Blocks until the user closes the window; any ordinary close counts as success,
                // so the transaction is committed.
                window.ShowDialog();
                return Result.Succeeded;
            }
            catch (Exception e)
            {
                // A failure to build or show the window is logged and turned into Cancelled, which
                // makes Start roll back.
                LoggerInternal.WriteLine("License manager window failure.", e, LoggerInternal.LogMode.ErrorLog);
                return Result.Cancelled;
            }
        }
    }
}
