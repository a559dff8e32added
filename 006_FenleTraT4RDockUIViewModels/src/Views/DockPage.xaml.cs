using FenleTra.T4RDock.Events;
using FenleTra.T4RDock.UI.ViewModels;
using Prism.Events;
using System.Windows.Controls;

namespace FenleTra.T4RDock.UI.Views
{
    /// <summary>The dock pane's page: the current view and the modal content over it; tells the Dock when it has loaded.</summary>
    public partial class DockPage : Page
    {
        public DockPage(MainViewModel mainViewModel, IEventAggregator eventAggregator)
        {
            InitializeComponent();
            DataContext = mainViewModel;
            Loaded += (sender, args) => eventAggregator.GetEvent<StartupWindowLoadedEvent>().Publish();
        }
    }
}
