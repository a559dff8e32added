using System.Collections.Generic;

namespace FenleTra.T4RDock.Models.DTO
{
    /// <summary>The store catalogue, as the store's JSON gives it.</summary>
    public class AppStoreSource
    {
        public List<ProductDescription> Products { get; set; }
    }
}
