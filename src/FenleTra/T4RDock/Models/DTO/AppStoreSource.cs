/*
 * Store catalogue root: a list of product descriptions, null until assigned.
 */
using System.Collections.Generic;

namespace FenleTra.T4RDock.Models.DTO
{
    public class AppStoreSource
    {
        public List<ProductDescription> Products { get; set; }
    }
}
