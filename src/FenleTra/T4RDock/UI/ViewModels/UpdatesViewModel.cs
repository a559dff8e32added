/*
 * Snapshots, at construction, which of AppsViewModel's loaded products need an update and whether
 * a Dock update is available. Neither value is refreshed later, so a new instance is needed to see
 * changes.
 */
using FenleTra.T4RDock.Activation;
using FenleTra.T4RDock.Models;
using FenleTra.T4RDock.Models.BaseClasses;
using FenleTra.T4RDock.Models.ExtensionMethods;
using FenleTra.T4RDock.UI.Controllers;
using Prism.Events;
using System.Collections.Generic;
using System.Linq;

namespace FenleTra.T4RDock.UI.ViewModels
{
    public class UpdatesViewModel : ViewModelBase
    {
        public UpdatesViewModel(IEventAggregator eventAggregator, AppsViewModel appsViewModel, IActivationViewModel activationViewModel, DockUpdateController dockUpdateController)
        {
            ProductsToUpdate = appsViewModel.AllProducts.Where(p => p.NeedsUpdate()).ToList();
            DockUpdateAvailable = dockUpdateController.DockUpdateAvailable;
        }

        public List<ProductModel> ProductsToUpdate { get; }

        public bool DockUpdateAvailable { get; }
    }
}
