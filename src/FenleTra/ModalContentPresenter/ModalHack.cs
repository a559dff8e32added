/*
 * Empty class; it declares no members and no behaviour.
 */
namespace FenleTra.ModalContentPresenter
{
    public class ModalHack
    {
    }
}
