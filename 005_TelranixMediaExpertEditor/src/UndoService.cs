using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;

namespace Telranix.MediaExpert.Editor
{
    /// <summary>
    /// A class that provides undo/redo operations.
    /// </summary>
    public sealed class UndoService
    {
        private bool _canUndo;
        private bool _canRedo;
        private int _currentIndex;
        private bool _ignoreCurrentChange;
        /// <summary>
        /// ThreadStatic makes these flags per thread but shared by every UndoService on that
        /// thread, so the static IsUndoing and IsRedoing report state across all instances.
        /// </summary>
        [ThreadStatic]
        private static bool _isRedoing;
        [ThreadStatic]
        private static bool _isUndoing;
        private UndoStack _stack;

        /// <summary>
        /// Occurs when the value of the <see cref="Telranix.MediaExpert.Editor.UndoService.CanUndo">CanUndo</see> property changes.
        /// </summary>
        public event EventHandler CanUndoChanged;

        /// <summary>
        /// Occurs when the value of the <see cref="Telranix.MediaExpert.Editor.UndoService.CanRedo">CanRedo</see> property changes.
        /// </summary>
        public event EventHandler CanRedoChanged;


        /// <summary>
        /// Occurs when a new transaction is being created in the stack.
        /// </summary>
        public event EventHandler CreatingUndo;


        /// <summary>
        /// Occurs when a redo option is about to be removed.
        /// </summary>
        public event EventHandler RemovingRedo;

        /// <summary>
        /// Creates a new transaction in the stack. If a transaction is already under way, create a child transaction.
        /// </summary>
        /// <returns>The created transaction.</returns>
        public UndoTransaction CreateUndo()
        {
            if (IsRedoing)
            {
                throw new InvalidOperationException("Cannot create an UndoTransaction while redoing an action.");
            }
            if (IsUndoing)
            {
                throw new InvalidOperationException("Cannot create an UndoTransaction while undoing an action.");
            }

            // Raised before the check below, so listeners can commit and clear the monitor's
            // transaction before a top-level or child transaction is chosen.
            var creatingUndo = CreatingUndo;
            if (creatingUndo != null)
            {
                creatingUndo(this, EventArgs.Empty);
            }

            if (CurrentUndo == null)
            {
                // Starting a new branch discards the undone transactions ahead of the current
                // position.
                RemoveRedos();

                CurrentUndo = new UndoTransaction(null);
                CurrentUndo.Disposed += HandleTransactionDisposed;
                // Adding to the stack moves the view's current position; this flag makes that move
                // only update the index, without replaying anything.
                _ignoreCurrentChange = true;
                try
                {
                    UndoStack stack = Stack;
                    if (stack == null)
                    {
                        Stack = stack = new UndoStack();
                    }
                    stack.Add(CurrentUndo);
                }
                finally
                {
                    _ignoreCurrentChange = false;
                }

                return CurrentUndo;
            }

            // While a top-level transaction is open, nested calls return a child transaction that
            // merges into it on commit.
            return CurrentUndo.BeginTransaction();
        }

        private void HandleCurrentUndoChanged(object sender, EventArgs e)
        {
            var view = (ListCollectionView)sender;
            int position = view.CurrentPosition;
            if (_ignoreCurrentChange)
            {
                // Moves caused by adding or removing are bookkeeping only.
                _currentIndex = position;
                UpdateCanUndoOrRedo(view);
                return;
            }

            if (CurrentUndo != null)
            {
                // If there is an undo transaction in the middle of construction,
                // commit it before moving to the new position.
                CurrentUndo.Commit();
                CurrentUndo = null;
            }

            // Clamped because removals may leave the stored index past the end of the stack.
            _currentIndex = Math.Min(_currentIndex, view.Count - 1);
            if (position > _currentIndex)
            {
                // Redo.
                _isRedoing = true;
                try
                {
                    // Example: index 1 to position 3 redoes 2 and then 3. Undo goes downward, 3 to
                    // 1 undoes 3 and then 2, and the target position itself stays applied.
                    for (int i = _currentIndex + 1; i <= position; i++)
                    {
                        // CurrentUndo points at the replaying transaction during the loop and is
                        // cleared in the finally block.
                        CurrentUndo = (UndoTransaction)view.GetItemAt(i);
                        CurrentUndo.Redo();
                    }
                }
                finally
                {
                    _isRedoing = false;
                    CurrentUndo = null;
                }
            }
            else
            {
                // Undo.
                _isUndoing = true;
                try
                {
                    for (int i = _currentIndex; i > position; i--)
                    {
                        CurrentUndo = (UndoTransaction)view.GetItemAt(i);
                        CurrentUndo.Undo();
                    }
                }
                finally
                {
                    _isUndoing = false;
                    CurrentUndo = null;
                }
            }

            _currentIndex = position;
            UpdateCanUndoOrRedo(view);
        }

        private void HandleTransactionDisposed(object sender, EventArgs e)
        {
            // Cancelled or empty transactions are removed from the stack, so they never become
            // undo steps.
            if (CurrentUndo.IsCancelled || CurrentUndo.IsEmpty)
            {
                UndoStack stack = Stack;
                if (stack != null)
                {
                    _ignoreCurrentChange = true;
                    try
                    {
                        int index = stack.CurrentIndex;
                        stack.Remove(CurrentUndo);
                        // Removing the current item moves the view, so the position is set back
                        // explicitly to the entry before the removed one.
                        stack.CurrentIndex = index - 1;
                    }
                    finally
                    {
                        _ignoreCurrentChange = false;
                    }
                }
            }
            // CurrentUndo is assumed to be the sender here; only the top-level transaction is
            // subscribed.
            CurrentUndo.Disposed -= HandleTransactionDisposed;
            CurrentUndo = null;
        }

        /// <summary>
        /// Redoes the last undone transaction.
        /// </summary>
        /// <exception cref="InvalidOperationException">If there is nothing to redo or it is in the middle of
        /// <see cref="Telranix.MediaExpert.Editor.UndoService.Undo">Undo</see> or 
        /// <see cref="Telranix.MediaExpert.Editor.UndoService.Redo">Redo</see> operation.</exception>
        public void Redo()
        {
            if (IsRedoing)
            {
                throw new InvalidOperationException("Cannot redo while redoing.");
            }
            if (IsUndoing)
            {
                throw new InvalidOperationException("Cannot redo while undoing");
            }
            if (!CanRedo)
            {
                throw new InvalidOperationException("Nothing to redo.");
            }

            // Moving the view position triggers HandleCurrentUndoChanged, which performs the
            // actual redo.
            _stack.CurrentIndex += 1;
        }

        private void RemoveRedos()
        {
            UndoStack stack = Stack;
            // Nothing to remove when the position is already at the last entry.
            if (stack == null || stack.CurrentIndex >= stack.Count - 1)
            {
                return;
            }

            var removingRedo = RemovingRedo;
            if (removingRedo != null)
            {
                removingRedo(this, EventArgs.Empty);
            }
            // Removed from the end backwards, so the indexes still to be removed stay valid.
            for (int i = stack.Count - 1; i > stack.CurrentIndex; i--)
            {
                stack.RemoveAt(i);
            }
            // A revert target that now lies beyond the current position no longer exists, so it is
            // reset to -1.
            if (stack.CurrentIndex < stack.RevertAllIndex)
            {
                stack.RevertAllIndex = -1;
            }
        }

        /// <summary>
        /// Undoes the last transaction.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">Nothing to undo, or already in the middle of undo or redo operation.</exception>
        public void Undo()
        {
            if (IsRedoing)
            {
                throw new InvalidOperationException("Cannot undo while redoing.");
            }
            if (IsUndoing)
            {
                throw new InvalidOperationException("Cannot undo while undoing");
            }
            if (!CanUndo)
            {
                throw new InvalidOperationException("Nothing to undo.");
            }

            if (CurrentUndo != null)
            {
                // If there is an undo transaction in the middle of construction, dispose it first
                // and then move the current undo index back.
                CurrentUndo.Dispose();
                _stack.CurrentIndex -= 1;
            }
            else
            {
                _stack.CurrentIndex -= 1;
            }
        }

        private void UpdateCanUndoOrRedo(ListCollectionView view)
        {
            if (view == null || view.IsEmpty)
            {
                CanUndo = false;
                CanRedo = false;
            }
            else
            {
                int position = view.CurrentPosition;
                // -1 means before the first transaction, so a position of 0 still allows undoing
                // transaction 0.
                CanUndo = position > -1;
                CanRedo = position < view.Count - 1;
            }
        }

        /// <summary>
        /// Gets a value indicating whether redo is available.
        /// </summary>
        /// <value>True if redo is available; otherwise false.</value>
        public bool CanRedo
        {
            get
            {
                return _canRedo;
            }
            private set
            {
                if (_canRedo == value)
                {
                    return;
                }
                _canRedo = value;

                EventHandler canRedoChanged = CanRedoChanged;
                if (canRedoChanged != null)
                {
                    canRedoChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether undo is available.
        /// </summary>
        /// <value>True if undo is available; false otherwise.</value>
        public bool CanUndo
        {
            get
            {
                return _canUndo;
            }
            private set
            {
                if (_canUndo == value)
                {
                    return;
                }
                _canUndo = value;

                EventHandler canUndoChanged = CanUndoChanged;
                if (canUndoChanged != null)
                {
                    canUndoChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets the under-construction transaction in the stack. May be null when stack is under initialize state.
        /// </summary>
        public UndoTransaction CurrentUndo
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a value indicating whether the undo service is currently redoing.
        /// </summary>
        /// <value>True if the stack is currently in middle of redo operation; otherwise false.</value>
        public static bool IsRedoing
        {
            get
            {
                return _isRedoing;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the undo service is currently undoing.
        /// </summary>
        /// <value>True if the stack is currently in middle of undo operation; otherwise false.</value>
        public static bool IsUndoing
        {
            get
            {
                return _isUndoing;
            }
        }

        /// <summary>
        /// Gets or sets the undo stack.
        /// </summary>
        public UndoStack Stack
        {
            get
            {
                return _stack;
            }
            set
            {
                if (_stack == value)
                {
                    return;
                }

                if (_stack != null)
                {
                    var oldView = (ListCollectionView)CollectionViewSource.GetDefaultView(_stack);
                    oldView.CurrentChanged -= HandleCurrentUndoChanged;
                }
                ListCollectionView view = null;
                if (value != null)
                {
                    view = (ListCollectionView)CollectionViewSource.GetDefaultView(value);
                    // The default view is shared per collection, so this is the same view that
                    // UndoStack moves internally.
                    view.CurrentChanged += HandleCurrentUndoChanged;
                }
                
                // Computed from the new view before the field is assigned; a null stack disables
                // both undo and redo.
                UpdateCanUndoOrRedo(view);
                _stack = value;
            }
        }
    }
}
