/*
 * Identifies a product by GUID and name for the recent list.
 */
using FenleTra.T4RDock.Models;

namespace FenleTra.T4RDock.Events
{
    public class AddToRecentlyUsedProductsEventArgs
    {
        public string ProductGuid { get; set; }
        public string ProductName { get; set; }
    }
}
