using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace Telranix.MediaExpert.Editor
{
    /// <summary>
    /// Represents a single transaction in the undo service.
    /// </summary>
    public sealed class UndoTransaction : DependencyObject, IDisposable, ICollection<UndoUnit>, System.Collections.ICollection
    {
        /// <summary>
        /// Identifies the <see cref="Telranix.MediaExpert.Editor.UndoTransaction.DisplayName">UndoTransaction.DisplayName</see> 
        /// dependency property.
        /// </summary>
        public static readonly DependencyProperty DisplayNameProperty = DisplayInfo.DisplayNameProperty.AddOwner(typeof(UndoTransaction));

        private bool _isRedoing;
        private bool _isUndoing;
        private readonly UndoTransaction _parent;
        private UndoTransaction _transaction;
        /// <summary>
        /// Units are keyed by MergeKey, so each instance and property pair has at most one unit per
        /// transaction.
        /// </summary>
        private readonly Dictionary<object, UndoUnit> _units;

        /// <summary>
        /// Occurs when the instance is disposed either by calling 
        /// <see cref="Telranix.MediaExpert.Editor.UndoTransaction.Cancel">Cancel</see> or <see cref="Telranix.MediaExpert.Editor.UndoTransaction.Dispose">Dispose</see> method.
        /// </summary>
        public event EventHandler Disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="UndoTransaction"/> class.
        /// </summary>
        public UndoTransaction()
        {
            _units = new Dictionary<object, UndoUnit>();
            DisposeAction = UndoTransactionDisposeAction.Cancel;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UndoTransaction"/> class constructed under other undo
        /// transaction.
        /// </summary>
        /// <param name="parent">The parent undo transaction.</param>
        internal UndoTransaction(UndoTransaction parent)
            : this()
        {
            _parent = parent;
        }

        /// <summary>
        /// Adds specified undo unit to this instance.
        /// </summary>
        /// <param name="item">The undo unit to be added to this instance.</param>
        public void Add(UndoUnit item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            // DependencyObject ties the transaction to its creating thread, so this throws when
            // called from any other thread.
            Dispatcher.VerifyAccess();

            // Adds are allowed during a cancel's undo, because undoing may raise changes that
            // reach this transaction after it is marked disposed.
            if (!_isUndoing && IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            if (_isRedoing)
            {
                throw new InvalidOperationException("Cannot add something to the transaction while redoing.");
            }

            // Units go to the innermost open child and reach this level only when that child
            // commits.
            if (_transaction != null)
            {
                _transaction.Add(item);
                return;
            }

            object key = item.MergeKey;
            UndoUnit oldValue;
            if (_units.TryGetValue(key, out oldValue))
            {
                // During undo a key that already exists keeps its unit untouched, so replayed
                // changes cannot alter it.
                if (_isUndoing)
                {
                    return;
                }

                // The new unit absorbs the earlier one, taking over its old value, and then
                // replaces it in the dictionary.
                UndoUnitMergeResult result = item.Merge(oldValue);
                if (UndoUnitMergeResult.MergedToNothing == result)
                {
                    _units.Remove(key);
                    return;
                }
            }

            // A new key during undo is dropped too, since Undo is still enumerating the units.
            if (_isUndoing)
            {
                return;
            }

            // Dictionary order is not guaranteed, so undo and redo should not depend on the order
            // in which units apply.
            _units[key] = item;
        }

        /// <summary>
        /// Begins the transaction.
        /// </summary>
        /// <returns>The newly created transaction.</returns>
        public UndoTransaction BeginTransaction()
        {
            Dispatcher.VerifyAccess();
            if (_transaction == null)
            {
                _transaction = new UndoTransaction(this);
                return _transaction;
            }
            // Always nests under the deepest open child, so the returned transaction is the
            // innermost one.
            return _transaction.BeginTransaction();
        }

        /// <summary>
        /// Cancels this instance. This will make the instance completely removed from the stack.
        /// </summary>
        public void Cancel()
        {
            Dispatcher.VerifyAccess();
            if (IsCommited)
            {
                throw new InvalidOperationException("Transaction commited.");
            }
            if (IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
            if (_transaction != null && !_transaction.IsDisposed)
            {
                throw new InvalidOperationException("Child transaction not disposed.");
            }
            CancelInternal();
        }

        private void CancelInternal()
        {
            if (IsCancelled)
            {
                return;
            }

            // Marked disposed before undoing; units raised by the undo are accepted by Add and
            // dropped.
            IsCancelled = true;
            IsDisposed = true;
            Undo();

            _units.Clear();
            if (null != _parent)
            {
                // Detaching from the parent lets the parent commit or open another child.
                _parent._transaction = null;
            }

            if (null != Disposed)
            {
                Disposed(this, EventArgs.Empty);
            }
        }
     
        void ICollection<UndoUnit>.Clear()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Commits this transaction.
        /// </summary>
        public void Commit()
        {
            Dispatcher.VerifyAccess();
            if (IsCancelled)
            {
                throw new InvalidOperationException("Transaction cancelled.");
            }
            if (IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
            if (IsCommited)
            {
                return;
            }
            if (_transaction != null)
            {
                throw new InvalidOperationException("Child transaction not disposed.");
            }

            // Pending IUndoAware updates run before sealing, while changes are still being
            // recorded.
            UndoAwareUpdater.Current.UpdateAll();

            IsCommited = true;
            IsDisposed = true;

            if (_parent != null)
            {
                // Child units are merged into the parent exactly as sequential Adds would merge
                // them, with the child as the later change.
                foreach (var item in _units)
                {
                    UndoUnit parentValue;
                    if (_parent._units.TryGetValue(item.Key, out parentValue))
                    {
                        UndoUnitMergeResult result = item.Value.Merge(parentValue);
                        if (UndoUnitMergeResult.MergedToNothing == result)
                        {
                            _parent._units.Remove(item.Key);
                        }
                        else
                        {
                            _parent._units[item.Key] = item.Value;
                        }
                    }
                    else
                    {
                        _parent._units.Add(item.Key, item.Value);
                    }
                }

                _units.Clear();
                _parent._transaction = null;
            }

            if (null != Disposed)
            {
                Disposed(this, EventArgs.Empty);
            }
        }
        bool ICollection<UndoUnit>.Contains(UndoUnit item)
        {
            throw new NotSupportedException();
        }

        void System.Collections.ICollection.CopyTo(Array array, int index)
        {
            throw new NotSupportedException();
        }

        void ICollection<UndoUnit>.CopyTo(UndoUnit[] array, int arrayIndex)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }

            if (UndoTransactionDisposeAction.Commit == DisposeAction)
            {
                Commit();
            }
            else
            {
                CancelInternal();
            }
        }

        /// <summary>
        /// Returns an enumerator that iterates through the undo units of this transaction.
        /// </summary>
        /// <returns>An enumerator over the undo units.</returns>
        public IEnumerator<UndoUnit> GetEnumerator()
        {
            return _units.Values.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal void Redo()
        {
            // Both calls are non-reentrant; a nested replay of the same transaction throws.
            if (_isRedoing || _isUndoing)
            {
                throw new InvalidOperationException();
            }

            _isRedoing = true;
            try
            {
                foreach (var item in _units)
                {
                    item.Value.Redo();
                }

                // Refreshes IUndoAware items once, after all values are restored.
                UndoAwareUpdater.Current.UpdateAll();
            }
            finally
            {
                _isRedoing = false;
            }
        }

        bool ICollection<UndoUnit>.Remove(UndoUnit item)
        {
            throw new NotSupportedException();
        }

        internal void Undo()
        {
            if (_isRedoing || _isUndoing)
            {
                throw new InvalidOperationException();
            }

            _isUndoing = true;
            try
            {
                // Undo walks the units in the same order as Redo, not in reverse.
                foreach (var item in _units)
                {
                    item.Value.Undo();
                }

                UndoAwareUpdater.Current.UpdateAll();
            }
            finally
            {
                _isUndoing = false;
            }
        }

        int System.Collections.ICollection.Count
        {
            get
            {
                return _units.Count;
            }
        }

        int ICollection<UndoUnit>.Count
        {
            get
            {
                return _units.Count;
            }
        }

        /// <summary>
        /// Gets or sets the human-readable text that can represent this instance. This is a dependency property.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return (string)GetValue(DisplayNameProperty);
            }
            set
            {
                SetValue(DisplayNameProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the action of Dispose method.
        /// </summary>
        [DefaultValue(UndoTransactionDisposeAction.Cancel)]
        public UndoTransactionDisposeAction DisposeAction
        {
            get;
            set;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is cancelled.
        /// </summary>
        public bool IsCancelled
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is commited.
        /// </summary>
        public bool IsCommited
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is disposed.
        /// </summary>
        public bool IsDisposed
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a value indicating whether this transaction is empty.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return _units.Count == 0;
            }
        }

        bool ICollection<UndoUnit>.IsReadOnly
        {
            get
            {
                return false;
            }
        }

        bool System.Collections.ICollection.IsSynchronized
        {
            get
            {
                return false;
            }
        }

        object System.Collections.ICollection.SyncRoot
        {
            get
            {
                return this;
            }
        }
    }
}
