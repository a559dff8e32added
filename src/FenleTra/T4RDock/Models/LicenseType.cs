/*
 * Enumerates licensing modes: none, network, standalone, or multiple licenses.
 */
namespace FenleTra.T4RDock.Models
{
    public enum LicenseType
    {
        NoLicense = 0,
        NetworkLicense = 1,
        StandaloneLicense = 2,
        MultipleLicenses = 3
    }
}
