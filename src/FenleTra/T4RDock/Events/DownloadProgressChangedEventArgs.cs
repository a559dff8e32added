/*
 * Progress payload: an integer Value paired with the product's name.
 */
namespace FenleTra.T4RDock.Events
{
    public class DownloadProgressChangedEventArgs
    {
        public int Value { get; set; }
        public string ProductName { get; set; }
    }
}
