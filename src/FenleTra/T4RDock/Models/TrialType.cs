/*
 * Distinguishes free trials from commercial trials, using explicit integer values.
 */
namespace FenleTra.T4RDock.Models
{
    public enum TrialType
    {
        Free = 0,
        Commercial = 1
    }

}
