/*
 * Payload of UninstallMultipleProductsEvent: a list of products, null until a publisher assigns
 * it.
 */
using FenleTra.T4RDock.Models;
using System.Collections.Generic;

namespace FenleTra.T4RDock.Events
{
    public class UninstallMultipleProductsEventArgs
    {
        public List<ProductModel> ProductsToUninstall { get; set; }
    }
}
