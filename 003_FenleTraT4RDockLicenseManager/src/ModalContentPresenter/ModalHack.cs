namespace FenleTra.ModalContentPresenter
{
    /// <summary>Made at start-up so that the assembly holding the modal content presenter is loaded before a window asks for it.</summary>
    public class ModalHack
    {
    }
}
