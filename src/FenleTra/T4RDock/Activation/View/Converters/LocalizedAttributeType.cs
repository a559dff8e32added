/*
 * Two named choices for localized attributes; Current is zero and so the default.
 */
namespace FenleTra.T4RDock.Activation.View.Converters
{
    public enum LocalizedAttributeType
    {
        Current,
        AcMsiAppInstaller
    }
}
