/*
 * Implements a WPF ICommand that caches its CanExecute result and recomputes it lazily. A
 * CanExecute call with a new parameter re-runs CanExecuteOverride at once. InvalidateCommand only
 * marks the cache stale and queues the command in a per-thread evaluator, which posts one
 * Input-priority callback to re-evaluate every queued command. A changed result raises
 * CanExecuteChanged through _canExecuteChangedWeakEvent. Execute repeats the CanExecute check and
 * then calls OnExecute followed by OnExecuted.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Telranix.MediaExpert.Browser.Helpers;


namespace Telranix.MediaExpert.Browser.Commands
{
    public abstract class BaseCommand : DependencyObject, ICommand
    {
        #region Internal Classes

        /// <summary>
        /// Batches re-evaluation: commands invalidated on one dispatcher thread collect in a set
        /// until a single posted DoRefresh evaluates them all.
        /// </summary>
        private class CommandDelayedEvaluator
        {
            private readonly HashSet<BaseCommand> _commandQueue;
            private readonly Dispatcher _dispatcher;

            internal CommandDelayedEvaluator(Dispatcher dispatcher)
            {
                if (dispatcher == null)
                    throw new ArgumentNullException("dispatcher");

                _dispatcher = dispatcher;
                _commandQueue = new HashSet<BaseCommand>();
            }

            private void DoRefresh()
            {
                // Iterating a copy lets CanExecuteChanged handlers that invalidate commands add to
                // the emptied set instead of changing the collection being enumerated.
                var commands = new List<BaseCommand>(_commandQueue);
                // The set is cleared before the loop. A command invalidated while this loop runs
                // is queued again and posts a new pass.
                _commandQueue.Clear();
                foreach (var cmd in commands)
                    cmd.EvaluateCanExecute();
            }

            internal void QueueInvalidateCommand(BaseCommand command)
            {
                // VerifyAccess asserts is the current thread is the one that has containing the dispatcher... may throw...
                _dispatcher.VerifyAccess();

                // Add returns false for a command already waiting, and a callback is posted only
                // when the set goes from empty to one entry; for example, three commands
                // invalidated in a row cause one BeginInvoke, whose DoRefresh evaluates all three.
                if (_commandQueue.Add(command) && (_commandQueue.Count == 1))
                {
                    _dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(DoRefresh));
                }
            }
        }

        #endregion

        #region Protected Methods

        protected abstract void OnExecute(object parameter);

        #endregion

        #region Protected Constructors

        // Avoid newable instances of the class...
        protected BaseCommand()
        {
            // Starting as evaluated lets the InvalidateCommand call below get past its early
            // return, so a first evaluation is queued; with the default false it would return at
            // once.
            _isEvaluated = true;

            InvalidateCommand(null);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Null matches only when nothing is stored. A stored value type is compared with Equals,
        /// so a boxed 3 matches another boxed 3. A reference type matches only the same instance,
        /// and a collected weak target matches nothing.
        /// </summary>
        private bool AreParametersEquals(object parameter)
        {
            if (parameter == null)
                return (_canExecuteParameter == null) && (_canExecuteParameterWeak == null);

            if (_canExecuteParameter != null)
                return parameter.Equals(_canExecuteParameter); // two non null value

            return (_canExecuteParameterWeak != null) && (_canExecuteParameterWeak.Target == parameter);
        }

        bool ICommand.CanExecute(object parameter)
        {
            return CanExecuteInternal(parameter);
        }

        private bool CanExecuteInternal(object parameter)
        {
            // A different parameter makes the cached result stale, so it is recomputed
            // synchronously below rather than waiting for the queued pass.
            if (_isEvaluated && !AreParametersEquals(parameter))
                _isEvaluated = false;

            // Runs on every call; for reference types this replaces the WeakReference each time.
            StoreParameter(parameter);

            if (!_isEvaluated)
                EvaluateCanExecute();

            return CanExecute;
        }

        protected virtual bool CanExecuteOverride(object parameter)
        {
            return true;
        }

        internal void EvaluateCanExecute()
        {
            if (_isEvaluated)
                return;

            // Uses the stored parameter, not the caller's; if a weakly held object was collected,
            // Target is null and the override receives null.
            CanExecute = CanExecuteOverride(_canExecuteParameterWeak == null ? _canExecuteParameter : _canExecuteParameterWeak.Target);

            _isEvaluated = true;
        }

        public void Execute(object parameter)
        {
            // Re-checks with this parameter, which may run CanExecuteOverride again, so OnExecute
            // and OnExecuted run only while the command is enabled.
            if (!CanExecuteInternal(parameter))
                return;

            OnExecute(parameter);
            OnExecuted(parameter);
        }

        public void InvalidateCommand()
        {
            // VerifyAccess asserts is the current thread is the one that has containing the dispatcher... may throw...
            Dispatcher.VerifyAccess();

            // _isEvaluated is true, otherwise it means that the command is already invalid...
            if (!_isEvaluated)
                return;

            _isEvaluated = false;

            // _evaluator is ThreadStatic, so each thread lazily builds its own with this command's
            // Dispatcher; VerifyAccess above ensures the current thread owns that dispatcher.
            if (_evaluator == null)
                _evaluator = new CommandDelayedEvaluator(Dispatcher);

            _evaluator.QueueInvalidateCommand(this);
        }

        public void InvalidateCommand(object parameter)
        {
            // Storing a differing parameter first means the queued evaluation uses it.
            if (!AreParametersEquals(parameter))
                StoreParameter(parameter);

            InvalidateCommand();
        }

        protected virtual void OnExecuted(object parameter)
        {
        }

        private void StoreParameter(object parameter)
        {
            if (parameter == null)
            {
                _canExecuteParameter = null;
                _canExecuteParameterWeak = null;

                return;
            }

            // Value types are boxed and held strongly; reference types are held weakly so the
            // command does not keep them reachable.
            if (parameter.GetType().IsValueType)
            {
                _canExecuteParameter = parameter;
                _canExecuteParameterWeak = null;

                return;
            }

            _canExecuteParameter = null;
            _canExecuteParameterWeak = new System.WeakReference(parameter);
        }

        #endregion

        #region Private Properties

        private bool CanExecute
        {
            get { return _canExecute; }
            set
            {
                if (_canExecute == value)
                    return;

                _canExecute = value;
                _canExecuteChangedWeakEvent.InvokeEventHandler(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// Cached CanExecute result, false until the first evaluation completes.
        /// </summary>
        private bool _canExecute;
        private WeakEvent<EventHandler> _canExecuteChangedWeakEvent;
        private object _canExecuteParameter;
        private WeakReference _canExecuteParameterWeak;
        /// <summary>
        /// True while _canExecute is current for the stored parameter; false means an evaluation is
        /// queued or due on the next CanExecute call.
        /// </summary>
        private bool _isEvaluated;

        [ThreadStatic]
        private static CommandDelayedEvaluator _evaluator;

        #endregion

        #region ICommand

        public event EventHandler CanExecuteChanged
        {
            add { _canExecuteChangedWeakEvent.AddHandler(value); }
            remove { _canExecuteChangedWeakEvent.RemoveHandler(value); }
        }

        #endregion
    }
}
