/*
 * Payload of FreeToolActivationCompleteEvent: a single ProductModel, null until set.
 */
using FenleTra.T4RDock.Models;

namespace FenleTra.T4RDock.Events
{
    public class FreeToolActivationCompleteEventArgs
    {
        public ProductModel ActivatedFreeTool { get; set; }
    }
}
