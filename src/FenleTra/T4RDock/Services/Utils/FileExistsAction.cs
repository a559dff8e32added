/*
 * Choices for handling a file that already exists; None is the default.
 */
namespace FenleTra.T4RDock.Services.Utils
{
    public enum FileExistsAction
    {
        None = 0,
        Delete,
        DeleteOrAddIndex,
        RemoveOlderLines,
        AddIndex,
    }
}
