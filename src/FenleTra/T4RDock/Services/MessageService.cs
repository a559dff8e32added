/*
 * Shows modal WPF message boxes with a single OK button, using the information icon for messages
 * and the error icon for errors.
 */
using System.Windows;
using System.Windows.Controls;

namespace FenleTra.T4RDock.Services
{
    public class MessageService : IMessageService
    {
        public void ShowMessage(string text, string caption)
        {
            MessageBox.Show(text, caption, MessageBoxButton.OK, MessageBoxImage.Information);
        }
        public void ShowError(string text, string caption)
        {
            MessageBox.Show(text, caption, MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
