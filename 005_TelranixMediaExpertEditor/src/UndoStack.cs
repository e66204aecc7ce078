using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;

namespace Telranix.MediaExpert.Editor
{
    /// <summary>
    /// A data structure that stores undo transactions.
    /// </summary>
    public sealed class UndoStack : ObservableCollection<UndoTransaction>, ISupportInitialize
    {
        private int _currentIndex;
        private bool _isInitializing;
        private readonly ICollectionView _view;

        /// <summary>
        /// Initializes a new instance of the <see cref="UndoStack"/> class.
        /// </summary>
        public UndoStack()
        {
            _view = CollectionViewSource.GetDefaultView(this);
            // -1 means no revert target is set.
            RevertAllIndex = -1;
        }

        /// <summary>
        /// Begins the initialization.
        /// </summary>
        public void BeginInit()
        {
            _isInitializing = true;
        }

        /// <summary>
        /// Ends the initialization.
        /// </summary>
        public void EndInit()
        {
            if (!_isInitializing)
            {
                return;
            }
            _isInitializing = false;
            // Applies the index that was buffered while initializing, so loading a stack does not
            // replay its transactions one by one.
            _view.MoveCurrentToPosition(_currentIndex);
        }

        /// <summary>
        /// Inserts the item.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="item">The item.</param>
        protected override void InsertItem(int index, UndoTransaction item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            base.InsertItem(index, item);
            // Every insert makes the new item current, which drives HandleCurrentUndoChanged.
            CurrentIndex = index;
        }

        /// <summary>
        /// Sets the item.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="item">The item.</param>
        /// <exception cref="NotSupportedException">This collection does not support SetItem operation.</exception>
        protected override void SetItem(int index, UndoTransaction item)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Gets the current undo transaction.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public UndoTransaction Current
        {
            get
            {
                return (UndoTransaction)_view.CurrentItem;
            }
        }

        /// <summary>
        /// Gets or sets the index of the undo transaction in this collection that the current position is pointing to.
        /// This property resembles <see cref="System.Windows.Data.CollectionView.CurrentPosition">CollectionView.CurrentPosition</see> 
        /// property.
        /// </summary>
        public int CurrentIndex
        {
            get
            {
                return _view.CurrentPosition;
            }
            set
            {
                // Values below -1 are ignored silently; -1 means before the first transaction.
                if (value < -1)
                {
                    return;
                }
                // Buffered so that EndInit can apply it after loading.
                _currentIndex = value;
                if (!_isInitializing)
                {
                    _view.MoveCurrentToPosition(value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the index to which the undo operation should revert all of the changes from current index.
        /// This property is useful to give a feedback to the application during revert operation.
        /// <b>The undo service only resets this property to -1 when it removes redo transactions.
        /// The revert operation should be handled by the affiliate such as revert button.
        /// </b>
        /// </summary>
        /// <example>
        /// <para>Suppose that there are 5 undo transactions created in the undo service, where each transaction is 
        /// indexed from 0 to 4, and the undo service is currently pointing to the last undo transaction.</para>
        /// <para>When the affiliate wants to revert all of the changes to the point of index 2, then the revert method
        /// should establish something like "RevertAllIndex = 2".</para>
        /// </example>
        public int RevertAllIndex
        {
            get;
            set;
        }
    }
}
