/*
 * Enumerates the actions for an existing file: none, delete, or add an index.
 */
namespace FenleTra.T4RDock.Models
{
    public enum FileExistsAction1
    {
        None = 0,
        Delete = 1,
        DeleteOrAddIndex = 2,
        AddIndex = 3
    }
}
