using FenleTra.T4RDock.Events;
using FenleTra.T4RDock.Models.BaseClasses;
using Prism.Events;
using System.Threading.Tasks;
using System.Windows.Input;

namespace FenleTra.T4RDock.UI.ViewModels
{
    /// <summary>What the Dock shows over its current view: a message, a question, progress or the Dock's update.</summary>
    public class ModalContentViewModel : BindableBase
    {
        private int _progress;

        public ModalContentViewModel(IEventAggregator eventAggregator)
        {
            YesCommand = new RelayCommand(o => Answer.TrySetResult(true));
            NoCommand = new RelayCommand(o => Answer.TrySetResult(false));
            CancelDownloadCommand = new RelayCommand(o => eventAggregator.GetEvent<CancelDownloadEvent>().Publish());
            UpdateDockCommand = new RelayCommand(o => eventAggregator.GetEvent<DownloadAndInstallDockUpdate>().Publish());
        }

        public ModalContentType ContentType { get; set; }

        public bool IsVisible => ContentType != ModalContentType.None;

        public string Message { get; set; }

        public bool IsUpdateCritical { get; set; }

        public int Progress
        {
            get => _progress;
            set => SetProperty(ref _progress, value, nameof(Progress));
        }

        public ICommand YesCommand { get; }

        public ICommand NoCommand { get; }

        public ICommand CancelDownloadCommand { get; }

        public ICommand UpdateDockCommand { get; }

        /// <summary>The user's answer to a question.</summary>
        public TaskCompletionSource<bool> Answer { get; } = new TaskCompletionSource<bool>();
    }
}
