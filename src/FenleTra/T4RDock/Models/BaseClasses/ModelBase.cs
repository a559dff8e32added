/*
 * Implements INotifyPropertyChanged; OnPropertyChanged raises the event for one property name and
 * does nothing when there are no subscribers.
 */
using System.ComponentModel;

namespace FenleTra.T4RDock.Models.BaseClasses
{
    public class ModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
