/*
 * Payload of StartUpdateEvent: one ProductModel and a list of ProductModels, both null until a
 * publisher assigns them.
 */
using FenleTra.T4RDock.Models;
using System.Collections.Generic;

namespace FenleTra.T4RDock.Events
{
    public class StartUpdateEventArgs
    {
        public ProductModel ProductToUpdate { get; set; }
        public List<ProductModel> ProductsToUpdate { get; set; }
    }
}
