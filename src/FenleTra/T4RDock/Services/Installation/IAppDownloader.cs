/*
 * Asynchronous contract for downloading one product or a pack of products; each call yields a list
 * of app models, and isAutoInstall defaults to false.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using FenleTra.T4RDock.Models;

namespace FenleTra.T4RDock.Services.Installation
{
    public interface IAppDownloader
    {
        Task<List<AppModel>> DownloadMultipleProducts(List<ProductModel> pack, bool isAutoInstall = false);
        Task<List<AppModel>> DownloadSingleProduct(ProductModel product, bool isAutoInstall = false);
    }
}
