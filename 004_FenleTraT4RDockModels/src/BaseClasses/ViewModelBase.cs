using System.Windows.Threading;

namespace FenleTra.T4RDock.Models.BaseClasses
{
    /// <summary>A view of the Dock, shown as its current view model.</summary>
    public class ViewModelBase : BindableBase, IViewModel
    {
        public Dispatcher ParentDispatcher { get; set; }
    }
}
