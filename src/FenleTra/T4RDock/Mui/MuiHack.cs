/*
 * Declares an empty public class with no members or behavior.
 */
namespace FenleTra.T4RDock.Mui
{
    public class MuiHack
    {
    }
}
