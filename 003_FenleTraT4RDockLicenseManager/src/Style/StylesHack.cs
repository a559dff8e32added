namespace FenleTra.T4RDock.Style
{
    /// <summary>Made at start-up so that the assembly holding the styles is loaded before a window asks for them.</summary>
    public class StylesHack
    {
    }
}
