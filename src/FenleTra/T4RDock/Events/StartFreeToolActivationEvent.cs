/*
 * Prism pub-sub event whose payload is a StartFreeToolActivationEventArgs.
 */
using Prism.Events;

namespace FenleTra.T4RDock.Events
{
    public class StartFreeToolActivationEvent : PubSubEvent<StartFreeToolActivationEventArgs> { }
}
