/*
 * Enumerates how an app is sold or activated, using explicit integer values.
 */
namespace FenleTra.T4RDock.Models
{
    public enum AppCommercialType
    {
        Commercial = 0,
        Free = 1,
        CommercialWithActivation = 2,
        ThirdPartyActivation = 3
    }
}
