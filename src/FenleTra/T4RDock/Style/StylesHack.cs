/*
 * Declares an empty public class with no members.
 */
namespace FenleTra.T4RDock.Style
{
    public class StylesHack
    {
    }
}
