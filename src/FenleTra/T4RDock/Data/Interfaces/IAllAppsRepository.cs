/*
 * Product repository extended with reloading and lookup by GUID and name.
 */
using FenleTra.T4RDock.Models;

namespace FenleTra.T4RDock.Data.Interfaces
{
    public interface IAllAppsRepository : IAppRepository
    {
        ProductModel GetProductByName(string guid, string name);

        void Reload();
    }
}
