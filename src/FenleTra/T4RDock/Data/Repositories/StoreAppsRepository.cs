/*
 * Reads store products, fetching the catalogue only once. The result is cached in the static
 * RepositoryOptionProvider.AppsStore, which every instance shares. Later calls reuse it until that
 * property is cleared, and AllProducts copies it into a new list on each access.
 */
using FenleTra.MsiAppInstaller.Models;
using FenleTra.T4RDock.Data.Interfaces;
using FenleTra.T4RDock.Models;
using FenleTra.T4RDock.Services;
using System.Collections.Generic;
using System.Linq;

namespace FenleTra.T4RDock.Data.Repositories
{
    public class StoreAppsRepository : IAppRepository
    {
        public List<ProductModel> AllProducts
        {
            get { return GetAllProducts().ToList(); }
        }

        public IEnumerable<ProductModel> GetAllProducts()
        {
            return RepositoryOptionProvider.AppsStore ?? (RepositoryOptionProvider.AppsStore = new AppStoreSourceProvider().GetAllProducts());
        }
    }
}
