/*
 * Payload-free Prism event; the event type itself is the whole message.
 */
using Prism.Events;

namespace FenleTra.T4RDock.Events
{
    public class DownloadAndInstallDockUpdate : PubSubEvent { }
}
