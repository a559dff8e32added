/*
 * Keeps one merged product list, built by AppsRepositoryMergerByWeb from an installed source and a
 * store source. The list is loaded in the constructor and replaced only by Reload, so readers see
 * a cached snapshot between reloads.
 */
using FenleTra.T4RDock.Data.Interfaces;
using FenleTra.T4RDock.Data.Repositories.AppRepositoriesMerge;
using FenleTra.T4RDock.Models;
using System.Collections.Generic;
using System.Linq;

namespace FenleTra.T4RDock.Data.Repositories
{
    public class AllAppsRepository : IAllAppsRepository
    {
        private readonly List<IAppRepository> _repositories;
        private readonly AppsRepositoryMergerByWeb _merger;

        public AllAppsRepository(List<IAppRepository> repositories, AppsRepositoryMergerByWeb merger)
        {
            _repositories = repositories;
            _merger = merger;
            // Loads at construction so AllProducts is set before first use.
            Reload();
        }

        public List<ProductModel> AllProducts { get; private set; }

        public IEnumerable<ProductModel> GetAllProducts()
        {
            return AllProducts;
        }

        public void Reload()
        {
            // Order matters: the first repository is passed as the installed list and the second
            // as the store list. The result lists store products first, then installed non-group
            // products the store does not sell.
            AllProducts = _merger.Merge(_repositories[0].GetAllProducts().ToList(), _repositories[1].GetAllProducts().ToList());
        }

        public ProductModel GetProductByName(string guid, string name)
        {
            // An exact GUID and name match wins; otherwise the first product with that name is
            // returned, or null.
            return AllProducts.FirstOrDefault(p => p.Guid == guid && p.Name == name) ?? AllProducts.FirstOrDefault(p => p.Name == name);
        }
    }
}
