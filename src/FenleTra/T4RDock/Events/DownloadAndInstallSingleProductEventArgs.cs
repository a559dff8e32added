/*
 * Names one product to install by GUID and name, plus a product group model.
 */
using FenleTra.T4RDock.Models;

namespace FenleTra.T4RDock.Events
{
    public class DownloadAndInstallSingleProductEventArgs
    {
        public string ProductGuid { get; set; }
        public string ProductName { get; set; }
        public ProductModel ProductGroup { get; set; }
    }
}
