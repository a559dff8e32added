/*
 * Drives one modal dialog. ContentType picks what is shown, and IsVisible is derived from it and
 * announced on every set. Yes and No complete the shared Answer task, so a caller awaiting it gets
 * the user's choice. OK and No hide the modal by setting ContentType to None. The cancel-download
 * and update commands only publish Prism events for other code to handle.
 */
using FenleTra.T4RDock.Events;
using FenleTra.T4RDock.Models.BaseClasses;
using Prism.Events;
using System.Threading.Tasks;
using System.Windows.Input;

namespace FenleTra.T4RDock.UI.ViewModels
{
    public class ModalContentViewModel : BindableBase
    {
        private int _progress;
        private ModalContentType _contentType;

        public ModalContentViewModel(IEventAggregator eventAggregator)
        {
            // Yes leaves the modal shown. TrySetResult lets only the first answer count, so a
            // later Yes or No no longer changes Answer.
            YesCommand = new RelayCommand(o => Answer.TrySetResult(true));
            NoCommand = new RelayCommand(o =>
            {
                // Hiding first means the modal is already closed when TrySetResult lets waiting
                // code go on.
                Hide(o);
                Answer.TrySetResult(false);
            });
            OkCommand = new RelayCommand(Hide);
            CancelDownloadCommand = new RelayCommand(o => eventAggregator.GetEvent<CancelDownloadEvent>().Publish());
            UpdateDockCommand = new RelayCommand(o => eventAggregator.GetEvent<DownloadAndInstallDockUpdate>().Publish());
        }

        public ModalContentType ContentType
        {
            get { return _contentType; }
            set
            {
                SetProperty(ref _contentType, value, nameof(ContentType));
                // IsVisible has no field of its own, so its change is raised by hand, even when
                // SetProperty found the value unchanged.
                OnPropertyChanged(nameof(IsVisible));
            }
        }

        public bool IsVisible
        {
            get { return ContentType != ModalContentType.None; }
        }

        public string Message { get; set; }

        public bool IsUpdateCritical { get; set; }

        public int Progress
        {
            get { return _progress; }
            set { SetProperty(ref _progress, value, nameof(Progress)); }
        }

        public ICommand YesCommand { get; }

        public ICommand NoCommand { get; }

        public ICommand OkCommand { get; }

        public ICommand CancelDownloadCommand { get; }

        public ICommand UpdateDockCommand { get; }

        /// <summary>
        /// Made once per instance; once answered, it stays completed for the life of this view
        /// model.
        /// </summary>
        public TaskCompletionSource<bool> Answer { get; } = new TaskCompletionSource<bool>();

        private void Hide(object obj)
        {
            ContentType = ModalContentType.None;
        }
    }
}
