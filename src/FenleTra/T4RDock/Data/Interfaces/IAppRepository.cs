/*
 * Contract for a product source that offers its products as a list and as a sequence.
 */
using FenleTra.T4RDock.Models;
using System.Collections.Generic;

namespace FenleTra.T4RDock.Data.Interfaces
{
    public interface IAppRepository
    {
        List<ProductModel> AllProducts { get; }

        IEnumerable<ProductModel> GetAllProducts();
    }
}
