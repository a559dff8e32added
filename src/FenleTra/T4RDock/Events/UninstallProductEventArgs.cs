/*
 * Payload of UninstallProductEvent: a single ProductModel, null until set.
 */
using FenleTra.T4RDock.Models;

namespace FenleTra.T4RDock.Events
{
    public class UninstallProductEventArgs
    {
        public ProductModel Product { get; set; }
    }
}
