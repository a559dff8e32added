/*
 * Keeps the recently used products in most-recent-first order. The stored order holds only guid
 * and name pairs. Each change loads that order, edits it, saves it and rebuilds RecentProducts by
 * resolving every pair through AppsViewModel.GetProductByName. A pair that resolves to null is
 * left out of the shown list but stays stored.
 */
using FenleTra.T4RDock.Activation;
using FenleTra.T4RDock.Data.DataProviders;
using FenleTra.T4RDock.Models;
using FenleTra.T4RDock.Models.BaseClasses;
using FenleTra.T4RDock.Repositories;
using Prism.Events;
using System.Collections.Generic;
using System.Linq;

namespace FenleTra.T4RDock.UI.ViewModels
{
    public class RecentProductsViewModel : ViewModelBase
    {
        private readonly AppsViewModel _appsViewModel;
        private readonly IRepository<RecentlyUsedAppsOrderProvider> _provider;

        public RecentProductsViewModel(IEventAggregator eventAggregator, AppsViewModel appsViewModel, IRepository<RecentlyUsedAppsOrderProvider> provider, IActivationViewModel activationViewModel)
        {
            _appsViewModel = appsViewModel;
            _provider = provider;
            Load(provider.Load());
        }

        public List<ProductModel> RecentProducts { get; private set; }

        public void AddPackToRecentlyUsedPacks(string guid, string name)
        {
            var order = _provider.Load();
            order.Products.RemoveAll(p => p.Guid == guid && p.Name == name);
            // Removing first and then inserting at index 0 moves an existing entry to the front
            // instead of duplicating it; order [A,B,C] with B added becomes [B,A,C].
            order.Products.Insert(0, new ProductModel { Guid = guid, Name = name });
            Save(order);
        }

        public void RemovePackFromRecentlyUsedPacks(string guid, string name)
        {
            var order = _provider.Load();
            order.Products.RemoveAll(p => p.Guid == guid && p.Name == name);
            Save(order);
        }

        private void Save(RecentlyUsedAppsOrderProvider order)
        {
            _provider.Save(order);
            // Rebuilding from the edited object just saved keeps RecentProducts in step with the
            // store, without reading it again.
            Load(order);
        }

        private void Load(RecentlyUsedAppsOrderProvider order)
        {
            // Keeps the stored order and skips pairs that neither the loaded apps nor the
            // repository can resolve.
            RecentProducts = order.Products.Select(p => _appsViewModel.GetProductByName(p.Guid, p.Name)).Where(p => p != null).ToList();
            OnPropertyChanged(nameof(RecentProducts));
        }
    }
}
