/*
 * Plain pair mapping a product GUID to a license GUID.
 */
namespace FenleTra.T4RDock.Models
{
    public class ProductGuidMapModel
    {
        public string ProductGuid { get; set; }
        public string LicenseGuid { get; set; }
    }
}
