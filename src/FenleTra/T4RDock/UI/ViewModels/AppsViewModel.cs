/*
 * Builds the product list for the apps page. The constructor runs LoadAllAppsView, so AllProducts
 * is filled before any other member is used. Loading drops licence-only products, has the
 * activation view model set each product's activation status, and then fills Products from
 * AllToolsVisible with either every product or only the installed ones. DisplayAllProducts and
 * ShowMyProducts flip that flag and refill Products, and GetProductByName looks in the loaded list
 * before it asks the repository.
 */
using FenleTra.MsiAppInstaller.Models;
using FenleTra.T4RDock.Activation;
using FenleTra.T4RDock.Data.DataProviders;
using FenleTra.T4RDock.Data.Interfaces;
using FenleTra.T4RDock.Models;
using FenleTra.T4RDock.Models.BaseClasses;
using FenleTra.T4RDock.Models.ExtensionMethods;
using FenleTra.T4RDock.Repositories;
using FenleTra.T4RDock.UI.Controllers;
using Prism.Events;
using System.Collections.Generic;
using System.Linq;

namespace FenleTra.T4RDock.UI.ViewModels
{
    public class AppsViewModel : ViewModelBase
    {
        private readonly IAllAppsRepository _allAppsRepository;
        private readonly IActivationViewModel _activationViewModel;
        private List<ProductModel> _products = new List<ProductModel>();

        public AppsViewModel(IAllAppsRepository allAppsRepository, IEventAggregator eventAggregator, RevitEventsController revitEventsController, RevitToolbarController revitToolbarController,
            IActivationViewModel activationViewModel, DockUpdateController dockUpdateController, IRepository<DockLoadingSettings> dockLoadingSettingsProvider)
        {
            _allAppsRepository = allAppsRepository;
            _activationViewModel = activationViewModel;
            LoadAllAppsView();
        }

        /// <summary>
        /// Each load replaces this list as a whole, so a list handed out earlier keeps the old
        /// products.
        /// </summary>
        public List<ProductModel> AllProducts { get; private set; }

        public List<ProductModel> Products
        {
            get { return _products; }
            private set { SetProperty(ref _products, value, nameof(Products)); }
        }

        public bool AllToolsVisible { get; set; } = true;

        public void LoadAllAppsView()
        {
            AllProducts = _allAppsRepository.AllProducts.Where(p => p.Type != ProductType.LicenseOnly).ToList();
            AllProducts.ForEach(_activationViewModel.SetAppActivationStatus);
            // The filter outlives reloads: after ShowMyProducts, a reload still shows installed
            // products only. When all are shown, Products is the same list instance as
            // AllProducts, not a copy.
            Products = AllToolsVisible ? AllProducts : AllProducts.Where(p => p.IsInstalled()).ToList();
        }

        public void DisplayAllProducts(object obj)
        {
            AllToolsVisible = true;
            Products = AllProducts;
        }

        public void ShowMyProducts(object obj)
        {
            AllToolsVisible = false;
            Products = AllProducts.Where(p => p.IsInstalled()).ToList();
        }

        public ProductModel GetProductByName(string guid, string name)
        {
            // Both guid and name must match. A product missing from AllProducts, such as a
            // licence-only one dropped at load, is asked of the repository instead.
            return AllProducts.FirstOrDefault(p => p.Guid == guid && p.Name == name) ?? _allAppsRepository.GetProductByName(guid, name);
        }

        public ProductModel CreateProductFromSingleApp(AppModel app)
        {
            // A new provider is made on each call.
            return new AppStoreSourceProvider().CreateProductFromSingleApp(app);
        }
    }
}
