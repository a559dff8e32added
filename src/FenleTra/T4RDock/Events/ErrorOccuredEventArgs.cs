/*
 * Payload of ErrorOccuredEvent; PackageReadUtils writes its Message to the session log.
 */
namespace FenleTra.T4RDock.Events
{
    public class ErrorOccuredEventArgs
    {
        public string Message { get; set; }
    }
}
