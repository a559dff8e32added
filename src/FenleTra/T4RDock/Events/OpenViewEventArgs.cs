/*
 * Payload of OpenViewEvent: a view-model Type plus two ProductModel values, Pack and PackGroup,
 * none of them checked.
 */
using FenleTra.T4RDock.Models;

namespace FenleTra.T4RDock.Events
{
    public class OpenViewEventArgs
    {
        public System.Type ViewModelType { get; set; }
        public ProductModel Pack { get; set; }
        public ProductModel PackGroup { get; set; }
    }
}
