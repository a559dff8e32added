/*
 * Which modal is shown; None means no modal is visible.
 */
namespace FenleTra.T4RDock.UI.ViewModels
{
    public enum ModalContentType
    {
        None,
        Message,
        YesNo,
        Deactivation,
        Progress,
        DownloadProgress,
        DockUpdate,
        LoadingIntro
    }
}
