/*
 * Modal overlay kinds: a text message, or waiting for the server.
 */
namespace FenleTra.T4RDock.LicenseManager.View
{
    public enum ModalContentWindowType
    {
        MessageBox,
        AwaitForServer
    }
}
