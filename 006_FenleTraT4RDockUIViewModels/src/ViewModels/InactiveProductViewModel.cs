using FenleTra.T4RDock.Activation;
using FenleTra.T4RDock.Data.Interfaces;
using FenleTra.T4RDock.Models;
using FenleTra.T4RDock.Models.BaseClasses;
using FenleTra.T4RDock.UI.Controllers;
using Prism.Events;

namespace FenleTra.T4RDock.UI.ViewModels
{
    /// <summary>A product the user has no licence for: buy, trial or activate.</summary>
    public class InactiveProductViewModel : ViewModelBase
    {
        public InactiveProductViewModel(ProductModel product, DockUpdateController dockUpdateController, IAppRepository appStoreRepository, IEventAggregator eventAggregator, IActivationViewModel activationViewModel)
        {
            CurrentProduct = product;
        }

        public ProductModel CurrentProduct { get; }
    }
}
