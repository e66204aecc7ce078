/*
 * Base for commands that act on the document of the shared EditorContext. Execute checks
 * CanExecute, runs OnExecute, and then commits the undo step that OnExecute opened through
 * CreateUndo. Because the commit is in a finally block, it also happens when OnExecute throws.
 * CanExecuteChanged handlers are kept both locally and on CommandManager.RequerySuggested, so
 * InvalidateCommand and document switches reach them directly, and WPF's own requery reaches them
 * as well.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Telranix.MediaExpert.Editor.Commands
{
    /// <summary>
    /// A command on the editor's current document (EditorContext.Current). A command that calls
    /// CreateUndo records its changes in one undo step, committed when it has run.
    /// </summary>
    public abstract class EditorContextCommand : DependencyObject, ICommand
    {
        private UndoTransaction _undo;
        private EventHandler _canExecuteChanged;

        protected EditorContextCommand()
        {
            // CanExecute depends on there being a document, so every document switch raises
            // CanExecuteChanged through OnDocumentChanged.
            EditorContext.Current.DocumentChanged += (s, e) => OnDocumentChanged(e.OldValue, e.NewValue);
        }

        public event EventHandler CanExecuteChanged
        {
            add
            {
                _canExecuteChanged += value;
                CommandManager.RequerySuggested += value;
            }
            remove
            {
                _canExecuteChanged -= value;
                CommandManager.RequerySuggested -= value;
            }
        }

        protected EditorContext EditorContext
        {
            get { return EditorContext.Current; }
        }

        public bool CanExecute(object parameter)
        {
            // When there is no document, the override is not called, so overrides can rely on
            // Document being set.
            return EditorContext.Document != null && CanExecuteOverride(parameter);
        }

        public void Execute(object parameter)
        {
            if (!CanExecute(parameter))
                return;
            // Clears any transaction left from an earlier run, so only one opened during this run
            // is committed.
            _undo = null;
            try
            {
                OnExecute(parameter);
            }
            finally
            {
                var undo = _undo;
                _undo = null;
                // A transaction already disposed inside OnExecute is not committed a second time.
                if (undo != null && !undo.IsDisposed)
                    undo.Commit();
            }
        }

        /// <summary>
        /// Opens the undo step that the changes of this run go into.
        /// </summary>
        protected void CreateUndo(string displayName)
        {
            var undo = EditorContext.Document.UndoService.CreateUndo();
            undo.DisplayName = displayName;
            // Only the first transaction of a run is kept for the commit. Later calls still open a
            // transaction on the undo service.
            undo.DisposeAction = UndoTransactionDisposeAction.Commit;
            if (_undo == null)
                _undo = undo;
        }

        protected void InvalidateCommand()
        {
            var handler = _canExecuteChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        protected virtual bool CanExecuteOverride(object parameter)
        {
            return true;
        }

        protected virtual void OnDocumentChanged(Document oldDocument, Document newDocument)
        {
            InvalidateCommand();
        }

        protected abstract void OnExecute(object parameter);
    }
}
