/*
 * Factory for modal-content view models. Each method creates a ModalContentViewModel of one
 * content type, with an optional message, using the event aggregator stored by Init. Init must run
 * first; otherwise the models receive a null aggregator and ShowDownloadProgressBar throws.
 * Nothing is shown here; callers decide what to do with the returned model.
 */
using FenleTra.T4RDock.Events;
using FenleTra.T4RDock.UI.ViewModels;
using Prism.Events;
using System.Threading.Tasks;

namespace FenleTra.T4RDock.UI.Utils
{
    public static class ModalContentUtilities
    {
        /// <summary>
        /// Shared by all models created afterwards; a later Init replaces it for subsequent calls
        /// only.
        /// </summary>
        private static IEventAggregator _eventAggregator;

        public static void Init(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
        }

        private static ModalContentViewModel Create(ModalContentType type, string message = null)
        {
            return new ModalContentViewModel(_eventAggregator) { ContentType = type, Message = message };
        }

        public static ModalContentViewModel ShowMessage(string message)
        {
            return Create(ModalContentType.Message, message);
        }

        public static ModalContentViewModel ShowYesNoMessage(string message)
        {
            return Create(ModalContentType.YesNo, message);
        }

        public static ModalContentViewModel ShowDeactivationMessage(string message)
        {
            return Create(ModalContentType.Deactivation, message);
        }

        /// <summary>
        /// Returns the model's Answer completion-source task, which completes only once something
        /// sets the answer.
        /// </summary>
        public static Task<bool> GetYesNoResult(ModalContentViewModel model)
        {
            return model.Answer.Task;
        }

        public static ModalContentViewModel ShowProgressBarWaiting(string message)
        {
            return Create(ModalContentType.Progress, message);
        }

        public static ModalContentViewModel ShowLoadingIntroScreen()
        {
            return Create(ModalContentType.LoadingIntro);
        }

        public static ModalContentViewModel HideModalContent()
        {
            // Hiding is expressed as a model with content type None rather than as null.
            return Create(ModalContentType.None);
        }

        public static ModalContentViewModel ShowDockUpdateMessage(bool isUpdateCritical)
        {
            var model = Create(ModalContentType.DockUpdate);
            // Set after creation, so the model holds its default until this line runs.
            model.IsUpdateCritical = isUpdateCritical;
            return model;
        }

        public static ModalContentViewModel ShowDownloadProgressBar()
        {
            var model = Create(ModalContentType.DownloadProgress);
            // Each call adds another subscription that updates this model's Progress on every
            // DownloadProgressChangedEvent. keepSubscriberReferenceAlive keeps the handler, and
            // through it the model, referenced by the event.
            _eventAggregator.GetEvent<DownloadProgressChangedEvent>().Subscribe(args => model.Progress = args.Value, keepSubscriberReferenceAlive: true);
            return model;
        }
    }
}
