/*
 * A two-valued activation outcome; Failed is zero, so it is the enum's default.
 */
namespace FenleTra.T4RDock.Activation.Services
{
    public enum ActivationResult
    {
        Failed,
        Succeed
    }
}
