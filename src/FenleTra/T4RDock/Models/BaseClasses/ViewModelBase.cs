/*
 * Base view model that adds a settable Dispatcher slot to the bindable base.
 */
using System.Windows.Threading;

namespace FenleTra.T4RDock.Models.BaseClasses
{
    public class ViewModelBase : BindableBase, IViewModel
    {
        public Dispatcher ParentDispatcher { get; set; }
    }
}
