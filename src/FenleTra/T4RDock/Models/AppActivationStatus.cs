/*
 * Enumerates an app's activation states, each pinned to an explicit integer value.
 */
namespace FenleTra.T4RDock.Models
{
    public enum AppActivationStatus
    {
        NonActivated = 0,
        Trial = 1,
        Free = 2,
        PerpetualLicense = 3,
        Subscription = 4,
        Expired = 5,
        ThirdPartyActivation = 6
    }
}
