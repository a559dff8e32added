/*
 * Holds a product page's data: the product, its parent group, its licence and CurrentTemplate, the
 * extra content shown beside them. The first constructor subscribes to ShowHelpForProductEvent,
 * and each published event replaces CurrentTemplate with a new help and support view model built
 * from the event's names and licences. The second constructor shows help at once and sets no
 * product. ProductInfoVisible turns true through OpenProductInfo and nothing in this class turns
 * it back.
 */
using FenleTra.T4RDock.Activation;
using FenleTra.T4RDock.Data.DataProviders;
using FenleTra.T4RDock.Data.Repositories.Interfaces;
using FenleTra.T4RDock.Events;
using FenleTra.T4RDock.Models;
using FenleTra.T4RDock.Models.BaseClasses;
using FenleTra.T4RDock.Repositories;
using FenleTra.T4RDock.UI.Controllers;
using Prism.Events;
using System.Collections.Generic;

namespace FenleTra.T4RDock.UI.ViewModels
{
    public class ProductDetailViewModel : ViewModelBase
    {
        private IViewModel _currentTemplate;

        public ProductDetailViewModel(LicenseItemModel license, ProductModel product, ProductModel productGroup, IInstalledAppRepository installedAppRepository, IEventAggregator eventAggregator,
            RevitEventsController revitEventsController, IActivationViewModel activationViewModel, RevitToolbarController revitToolbarController, RecentProductsViewModel recentProductsViewModel, IRepository<DockLoadingSettings> dockLoadingSettingsProvider)
        {
            License = license;
            CurrentProduct = product;
            ParentProduct = productGroup;
            // Each instance made this way subscribes on its own, so one published event updates
            // every page still subscribed.
            eventAggregator.GetEvent<ShowHelpForProductEvent>().Subscribe(args => CurrentTemplate = new HelpAndSupportViewModel(args.ProductNameList, args.ActiveLicenses));
        }

        public ProductDetailViewModel(IEventAggregator eventAggregator, List<string> productNames, List<LicenseItemModel> activeLicenses, RecentProductsViewModel recentProductsViewModel)
        {
            // License, CurrentProduct and ParentProduct stay null on this path.
            CurrentTemplate = new HelpAndSupportViewModel(productNames, activeLicenses);
        }

        public LicenseItemModel License { get; }

        public ProductModel CurrentProduct { get; }

        public ProductModel ParentProduct { get; set; }

        /// <summary>
        /// What the page shows besides the product: help and support, or nothing.
        /// </summary>
        public IViewModel CurrentTemplate
        {
            get { return _currentTemplate; }
            private set { SetProperty(ref _currentTemplate, value, nameof(CurrentTemplate)); }
        }

        public bool ProductInfoVisible { get; private set; }

        public bool OpenedFromLicenseList { get; set; }

        public void OpenProductInfo(object obj)
        {
            ProductInfoVisible = true;
            // The property has a plain auto setter, so its change notice is raised here by hand.
            OnPropertyChanged(nameof(ProductInfoVisible));
        }
    }
}
