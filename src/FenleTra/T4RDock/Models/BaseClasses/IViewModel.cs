/*
 * Defines a view model that raises property-change notifications and carries a settable parent
 * Dispatcher.
 */
using System.ComponentModel;
using System.Windows.Threading;

namespace FenleTra.T4RDock.Models.BaseClasses
{
    public interface IViewModel : INotifyPropertyChanged
    {
        Dispatcher ParentDispatcher { get; set; }
    }
}
