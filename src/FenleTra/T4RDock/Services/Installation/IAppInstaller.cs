/*
 * Contract for installing products or product updates, one at a time or in batches; every method
 * returns a list of app models.
 */
using FenleTra.T4RDock.Models;
using System.Collections.Generic;

namespace FenleTra.T4RDock.Services.Installation
{
    public interface IAppInstaller
    {
        List<AppModel> InstallProduct(ProductModel pack);
        List<AppModel> InstallMultipleProducts(IEnumerable<ProductModel> products);
        List<AppModel> InstallProductUpdate(ProductModel pack);
        List<AppModel> InstallMultipleProductUpdates(IEnumerable<ProductModel> products);
    }
}
