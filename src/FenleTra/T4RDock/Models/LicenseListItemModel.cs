/*
 * Plain pair of a license key and a display name.
 */
namespace FenleTra.T4RDock.Models
{
    public class LicenseListItemModel
    {
        public string LicenseKey { get; set; }
        public string Name { get; set; }
    }
}
