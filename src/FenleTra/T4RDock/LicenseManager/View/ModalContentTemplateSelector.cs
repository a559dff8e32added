/*
 * Picks the modal overlay template from LMWindowViewModel.ModalWindowType. Whenever that property
 * changes, it forces WPF to choose again, because WPF does not re-run a template selector on
 * property changes by itself.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace FenleTra.T4RDock.LicenseManager.View
{
    public class ModalContentTemplateSelector : DataTemplateSelector
    {
        public DataTemplate AwaitForServer { get; set; }

        public DataTemplate SystemNotification { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            try
            {
                if (item != null && item is LMWindowViewModel)
                {
                    var lmViewModel = item as LMWindowViewModel;

                    // One-shot handler: it removes itself on the first ModalWindowType change. The
                    // re-selection it triggers attaches a fresh handler, so one handler is active
                    // per selection.
                    PropertyChangedEventHandler lambda = null;
                    lambda = (o, args) =>
                    {
                        if (args.PropertyName == nameof(lmViewModel.ModalWindowType))
                        {
                            lmViewModel.PropertyChanged -= lambda;

                            var presenter = (ContentPresenter)container;

                            // Clearing the selector and assigning it again makes the presenter
                            // call SelectTemplate anew.
                            presenter.ContentTemplateSelector = null;

                            presenter.ContentTemplateSelector = this;
                        }
                    };

                    lmViewModel.PropertyChanged += lambda;

                    switch (lmViewModel.ModalWindowType)
                    {
                        case ModalContentWindowType.MessageBox:
                            return SystemNotification;

                        case ModalContentWindowType.AwaitForServer:
                            return AwaitForServer;
                    }
                }
            }
            catch
            {

            }

            // Any other item or enum value yields null, which leaves the presenter without a
            // template.
            return null;
        }
    }
}
