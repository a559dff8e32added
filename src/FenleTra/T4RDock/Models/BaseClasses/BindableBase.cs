/*
 * Adds SetProperty: it compares with the default equality comparer, assigns only on a change,
 * raises PropertyChanged, and reports whether anything changed.
 */
using System.Collections.Generic;

namespace FenleTra.T4RDock.Models.BaseClasses
{
    public class BindableBase : ModelBase
    {
        protected bool SetProperty<T>(ref T storage, T value, string propertyName)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;

            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
