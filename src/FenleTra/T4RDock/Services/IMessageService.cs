/*
 * Contract for showing an error or a plain message, each with a caption.
 */
using System.Windows;

namespace FenleTra.T4RDock.Services
{
    public interface IMessageService
    {
        void ShowError(string text, string caption);
        void ShowMessage(string text, string caption);
    }
}
