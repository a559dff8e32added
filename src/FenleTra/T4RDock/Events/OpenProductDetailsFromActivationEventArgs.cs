/*
 * Payload of OpenProductDetailsFromActivationEvent: a product and a license model, both null until
 * set.
 */
using FenleTra.T4RDock.Models;

namespace FenleTra.T4RDock.Events
{
    public class OpenProductDetailsFromActivationEventArgs
    {
        public ProductModel Product { get; set; }
        public LicenseItemModel License { get; set; }
    }
}
