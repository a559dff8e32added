/*
 * Plain record of a code, a refresh flag and a valid-until string.
 */
namespace FenleTra.T4RDock.Models
{
    public class MaintenanceLicenseModel
    {
        public string Code { get; set; }
        public bool Refresh { get; set; }
        public string ValidUntil { get; set; }
    }
}
