using FenleTra.T4RDock.Models;
using System.Collections.Generic;

namespace FenleTra.T4RDock.Data.DataProviders
{
    /// <summary>The recently used products, the latest first.</summary>
    public class RecentlyUsedAppsOrderProvider
    {
        public List<ProductModel> Products { get; set; } = new List<ProductModel>();
    }
}
