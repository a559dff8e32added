/*
 * Enumerates product item kinds, from product group down to license-only items.
 */
namespace FenleTra.T4RDock.Models
{
    public enum ProductType
    {
        ProductGroup = 0,
        Product = 1,
        Feature = 2,
        Dock = 3,
        LicenseOnly = 4
    }
}
