/*
 * Implements WPF's ICommand by forwarding Execute and CanExecute to delegates supplied at
 * construction. CanExecuteChanged fires only when OnCanExecuteChanged is called explicitly.
 */
using System;
using System.Windows.Input;

namespace FenleTra.T4RDock.Models.BaseClasses
{

    public class RelayCommand : ICommand
    {
        private readonly Predicate<object> _canExecute;
        private readonly Action<object> _execute;

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Supplies a predicate that returns true for every parameter, so the command can always
        /// execute.
        /// </summary>
        public RelayCommand(Action<object> execute) : this(execute, o => { return true; })
        {
        }

        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        /// <summary>
        /// Call this whenever the state behind the predicate changes, so bound controls query
        /// CanExecute again.
        /// </summary>
        public void OnCanExecuteChanged()
        {
            if (CanExecuteChanged != null)
                CanExecuteChanged(this, new EventArgs());
        }

        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            return _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
        #endregion
    }
}
