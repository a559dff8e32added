/*
 * Payload of StartFreeToolActivationEvent: a pack name and a pack GUID, both unchecked strings.
 */
namespace FenleTra.T4RDock.Events
{
    public class StartFreeToolActivationEventArgs
    {
        public string FreePackName { get; set; }
        public string FreePackGuid { get; set; }
    }
}
