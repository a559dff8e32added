using FenleTra.T4RDock.Events;
using FenleTra.T4RDock.Models;
using FenleTra.T4RDock.Models.ExtensionMethods;
using FenleTra.T4RDock.UI.ViewModels;
using Prism.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace FenleTra.T4RDock.UI.Views
{
    public partial class DockPage : Page
    {
        private readonly IEventAggregator _eventAggregator;

        public DockPage(MainViewModel mainViewModel, IEventAggregator eventAggregator)
        {
            InitializeComponent();
            DataContext = mainViewModel;
            _eventAggregator = eventAggregator;
            // Published on every Loaded, which WPF can raise more than once for the same page,
            // such as when it is navigated to again.
            Loaded += (sender, args) => eventAggregator.GetEvent<StartupWindowLoadedEvent>().Publish();
        }

        /// <summary>
        /// The sender must be a FrameworkElement whose DataContext is a T; a null DataContext
        /// passes through as null for reference types, anything else throws.
        /// </summary>
        private static T Context<T>(object sender)
        {
            return (T)((FrameworkElement)sender).DataContext;
        }

        /// <summary>
        /// The Tag must hold an IList of ProductModel: a null Tag throws, an empty list gives an
        /// empty result, and ToList copies, so later changes to that list are not published.
        /// </summary>
        private static List<ProductModel> SelectedProducts(object sender)
        {
            return ((IList)((FrameworkElement)sender).Tag).Cast<ProductModel>().ToList();
        }

        private void GoBackToAllApps_Click(object sender, RoutedEventArgs e)
        {
            _eventAggregator.GetEvent<GoBackToAllAppsEvent>().Publish();
        }

        private void LoadPreviousView_Click(object sender, RoutedEventArgs e)
        {
            _eventAggregator.GetEvent<LoadPreviousViewModelEvent>().Publish();
        }

        private void OpenProduct_Click(object sender, RoutedEventArgs e)
        {
            ProductModel product = Context<ProductModel>(sender);
            // Free products and products with any activation open ProductDetailViewModel; all
            // others open InactiveProductViewModel.
            Type viewModelType = product.IsFree() || product.IsAnyActivated() ? typeof(ProductDetailViewModel) : typeof(InactiveProductViewModel);

            _eventAggregator.GetEvent<AddToRecentlyUsedProductsEvent>().Publish(new AddToRecentlyUsedProductsEventArgs { ProductGuid = product.Guid, ProductName = product.Name });
            // The Tag is optional here: "as" gives null when it holds no ProductModel, and the
            // view then opens with no PackGroup.
            _eventAggregator.GetEvent<OpenViewEvent>().Publish(new OpenViewEventArgs { ViewModelType = viewModelType, Pack = product, PackGroup = ((FrameworkElement)sender).Tag as ProductModel });
        }

        private void OpenProductInfo_Click(object sender, RoutedEventArgs e)
        {
            Context<ProductDetailViewModel>(sender).OpenProductInfo(null);
        }

        private void InstallSelected_Click(object sender, RoutedEventArgs e)
        {
            _eventAggregator.GetEvent<DownloadAndInstallMultipleProductsEvent>().Publish(new DownloadAndInstallMultipleProductsEventArgs { ProductsToInstall = SelectedProducts(sender) });
        }

        private void UninstallSelected_Click(object sender, RoutedEventArgs e)
        {
            _eventAggregator.GetEvent<UninstallMultipleProductsEvent>().Publish(new UninstallMultipleProductsEventArgs { ProductsToUninstall = SelectedProducts(sender) });
        }

        private void InstallProduct_Click(object sender, RoutedEventArgs e)
        {
            ProductDetailViewModel details = Context<ProductDetailViewModel>(sender);
            _eventAggregator.GetEvent<DownloadAndInstallSingleProductEvent>().Publish(new DownloadAndInstallSingleProductEventArgs { ProductGuid = details.CurrentProduct.Guid, ProductName = details.CurrentProduct.Name, ProductGroup = details.ParentProduct });
        }

        private void UninstallProduct_Click(object sender, RoutedEventArgs e)
        {
            _eventAggregator.GetEvent<UninstallProductEvent>().Publish(new UninstallProductEventArgs { Product = Context<ProductDetailViewModel>(sender).CurrentProduct });
        }

        private void UpdateProduct_Click(object sender, RoutedEventArgs e)
        {
            // Sets only ProductToUpdate; UpdateAll_Click sends the same event with
            // ProductsToUpdate instead.
            _eventAggregator.GetEvent<StartUpdateEvent>().Publish(new StartUpdateEventArgs { ProductToUpdate = Context<ProductModel>(sender) });
        }

        private void UpdateAll_Click(object sender, RoutedEventArgs e)
        {
            // Sends the list UpdatesViewModel built when it was made, not a fresh filter of the
            // products.
            _eventAggregator.GetEvent<StartUpdateEvent>().Publish(new StartUpdateEventArgs { ProductsToUpdate = Context<UpdatesViewModel>(sender).ProductsToUpdate });
        }

        private void UpdateDock_Click(object sender, RoutedEventArgs e)
        {
            _eventAggregator.GetEvent<DownloadAndInstallDockUpdate>().Publish();
        }

        private void CancelActivation_Click(object sender, RoutedEventArgs e)
        {
            _eventAggregator.GetEvent<ActivationCancelledEvent>().Publish();
        }

        private void StartNlmManagement_Click(object sender, RoutedEventArgs e)
        {
            _eventAggregator.GetEvent<StartNlmManagementEvent>().Publish();
        }

        private void StartTrial_Click(object sender, RoutedEventArgs e)
        {
            InactiveProductViewModel inactiveProduct = Context<InactiveProductViewModel>(sender);
            // The trial is started on the view model before the event goes out, and it is always a
            // commercial trial.
            inactiveProduct.ActivationViewModel.StartTrial(inactiveProduct.CurrentProduct.Name, inactiveProduct.CurrentProduct.Guid, TrialType.Commercial);
            _eventAggregator.GetEvent<StartTrialActivationEvent>().Publish();
        }

        private void RegisterFreeTool_Click(object sender, RoutedEventArgs e)
        {
            ProductModel product = Context<ProductDetailViewModel>(sender).CurrentProduct;
            _eventAggregator.GetEvent<StartFreeToolActivationEvent>().Publish(new StartFreeToolActivationEventArgs { FreePackName = product.Name, FreePackGuid = product.Guid });
        }

        private void CancelFreeToolRegistration_Click(object sender, RoutedEventArgs e)
        {
            _eventAggregator.GetEvent<FreeToolRegistrationCancelledEvent>().Publish();
        }

        private void SaveSettings_Click(object sender, RoutedEventArgs e)
        {
            _eventAggregator.GetEvent<UpdateDockSettingsEvent>().Publish();
        }
    }
}
