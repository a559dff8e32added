/*
 * Pairs one product with the activation view model so that a view can bind to both. Both are set
 * once in the constructor and never change.
 */
using FenleTra.T4RDock.Activation;
using FenleTra.T4RDock.Data.Interfaces;
using FenleTra.T4RDock.Models;
using FenleTra.T4RDock.Models.BaseClasses;
using FenleTra.T4RDock.UI.Controllers;
using Prism.Events;

namespace FenleTra.T4RDock.UI.ViewModels
{
    public class InactiveProductViewModel : ViewModelBase
    {
        public InactiveProductViewModel(ProductModel product, DockUpdateController dockUpdateController, IAppRepository appStoreRepository, IEventAggregator eventAggregator, IActivationViewModel activationViewModel)
        {
            CurrentProduct = product;
            ActivationViewModel = activationViewModel;
        }

        public ProductModel CurrentProduct { get; }

        public IActivationViewModel ActivationViewModel { get; }
    }
}
