/*
 * Holds an ordered list of product models, starting as an empty list.
 */
using FenleTra.T4RDock.Models;
using System.Collections.Generic;

namespace FenleTra.T4RDock.Data.DataProviders
{
    public class RecentlyUsedAppsOrderProvider
    {
        public List<ProductModel> Products { get; set; } = new List<ProductModel>();
    }
}
