/*
 * Wraps a typed delegate as a WPF ICommand that is always enabled; CanExecuteChanged is declared
 * but never raised.
 */
using System;
using System.Windows.Input;

namespace FenleTra.T4RDock.Models.BaseClasses
{
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> _execute;

        public event EventHandler CanExecuteChanged;

        public RelayCommand(Action<T> execute)
        {
            _execute = execute;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            // The parameter is cast to T, so a value of another type throws InvalidCastException,
            // and null fails when T is a non-nullable value type.
            _execute((T)parameter);
        }
    }
}
