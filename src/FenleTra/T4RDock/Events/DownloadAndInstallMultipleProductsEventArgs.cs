/*
 * Payload listing the product models to download and install together.
 */
using FenleTra.T4RDock.Models;
using System.Collections.Generic;

namespace FenleTra.T4RDock.Events
{
    public class DownloadAndInstallMultipleProductsEventArgs
    {
        public List<ProductModel> ProductsToInstall { get; set; }
    }
}
