/*
 * Adapts two delegates to WPF's ICommand. Execute forwards to the required action, and CanExecute
 * to the optional predicate; with no predicate, the command is always executable.
 */
using System;
using System.Windows.Input;

namespace Telranix.Core
{
    public class RelayCommand : ICommand 
    {
        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;

        public RelayCommand(Action<object> execute)
            : this(execute, null) 
        {
        }

        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }

            _execute = execute;
            _canExecute = canExecute;
        }

        [System.Diagnostics.DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            return _canExecute == null ? true : _canExecute(parameter);
        }

        #region ICommand Members

        /// <summary>
        /// Subscriptions go to CommandManager.RequerySuggested, so WPF re-asks CanExecute whenever
        /// its command manager suggests a requery. That event holds handlers weakly, so subscribers
        /// must keep their delegate alive.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }

        #endregion
    }
}
