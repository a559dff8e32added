/*
 * Outcome of an install or uninstall step; Undefined is the default value.
 */
namespace FenleTra.T4RDock.Services.Installation
{
    public enum InstallResult { Undefined, Completed, Failed, Canceled };    
}
