/*
 * Payload of ShowMessageEvent: one Message string, null until set.
 */
using FenleTra.T4RDock.Models;

namespace FenleTra.T4RDock.Events
{
    public class ShowMessageEventArgs
    {
        public string Message { get; set; }
    }
}
