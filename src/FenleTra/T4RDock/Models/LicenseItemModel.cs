/*
 * Plain pair of a license key and a product name.
 */
namespace FenleTra.T4RDock.Models
{
    public class LicenseItemModel
    {
        public string LicenseKey { get; set; }
        public string ProductName { get; set; }
    }
}
