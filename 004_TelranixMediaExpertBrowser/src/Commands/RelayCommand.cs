/*
 * Adapts delegates to ICommand. Execute casts the parameter to T and calls the action, and
 * CanExecute combines an IsExecutable switch with an optional predicate. Change notification goes
 * through WPF's CommandManager requery rather than a per-instance event.
 */
using System;
using System.Windows.Input;

namespace Telranix.MediaExpert.Browser.Commands
{
    public class RelayCommand<T> : ICommand
    {
        #region Fields

        private readonly Predicate<T> _canExecute;
        private readonly Action<T> _execute;
        /// <summary>
        /// Master switch, true from construction; when it is false, CanExecute returns false
        /// without calling the predicate.
        /// </summary>
        private bool _isExecutable;

        #endregion Fields

        #region Constructors

        private RelayCommand()
        {
            _isExecutable = true;
        }

        public RelayCommand(Action<T> execute)
            : this()
        {
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }

            _execute = execute;
        }

        public RelayCommand(Action<T> execute, Predicate<T> canExecute)
            : this(execute)
        {
            _canExecute = canExecute;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Handlers attach to CommandManager.RequerySuggested, so they fire on WPF's global requery
        /// and not only when this command changes.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        [System.Diagnostics.DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            return _isExecutable && (_canExecute == null || _canExecute((T)parameter));
        }

        public void Execute(object parameter)
        {
            _execute((T)parameter);
        }

        public bool IsExecutable
        {
            get
            {
                // Returns the combined result, predicate included, evaluated with a null
                // parameter.
                return CanExecute(null);
            }
            set
            {
                if (_isExecutable == value)
                {
                    return;
                }

                _isExecutable = value;
                // Only an actual change triggers a global requery, so bound controls refresh their
                // enabled state.
                CommandManager.InvalidateRequerySuggested();
            }
        }

        #endregion Methods
    }

    /// <summary>
    /// Non-generic form for callers that take the parameter as object.
    /// </summary>
    public class RelayCommand : RelayCommand<object>
    {
        #region Constructors

        public RelayCommand(Action<object> execute) : base(execute) { }
        public RelayCommand(Action<object> execute, Predicate<object> canExecute) : base(execute, canExecute) { }

        #endregion Constructors
    }
}
