/*
 * Enumerates an app's store and install state, including whether the installed copy needs
 * updating.
 */
namespace FenleTra.T4RDock.Models
{
    public enum AppStoreStatus
    {
        AvailableInAppStore = 0,
        InstalledOnPcLatest = 1,
        InstalledOnPcNeedsUpdate = 2,
        ComingSoon = 3
    }
}
