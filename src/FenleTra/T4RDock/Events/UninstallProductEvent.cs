/*
 * Prism pub-sub event whose payload is an UninstallProductEventArgs.
 */
using Prism.Events;

namespace FenleTra.T4RDock.Events
{
    public class UninstallProductEvent : PubSubEvent<UninstallProductEventArgs> { }
}
