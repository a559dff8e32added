/*
 * Enumerates a feature's install, ribbon and activation states, using explicit integer values.
 */
namespace FenleTra.T4RDock.Models
{
    public enum FeatureStateEnum
    {
        NotInstalled = 0,
        Installed = 1,
        AvailableInRibbon = 2,
        NotActivated = 3
    }

}
