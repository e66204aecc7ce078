/*
 * Holds ElementBase items and mirrors them into a private Canvas of their Output visuals in
 * reverse order. As a result, item 0 is the last canvas child and is drawn on top. Each insert,
 * remove, move, replace or clear keeps the canvas in step, sets the items' parents, and passes a
 * snapshot of the previous contents to the owning ElementGroup. Merge replaces the whole contents
 * with per-item notifications suppressed, then raises one group notification and one Reset.
 */
namespace Telranix.MediaExpert.Editor
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using Telranix.MediaExpert.Editor.Helpers;

    /// <summary>
    /// Makes Name the runtime name property when the collection is built from XAML.
    /// </summary>
    [RuntimeNameProperty("Name")]
    public sealed class ElementCollection : ObservableCollection<ElementBase>, IUndoAwareCollection, INamedObject
    {
        /// <summary>
        /// Holds the items' Output visuals at index Count - 1 - i, so the canvas order is the
        /// reverse of the collection order.
        /// </summary>
        private readonly Canvas _canvas;

        /// <summary>
        /// True only while Merge runs. Meanwhile no snapshots are taken, and no CollectionChanged
        /// or group notifications are raised.
        /// </summary>
        private bool _deferUpdate;

        private ElementGroup _logicalParent;
        private DocumentItem _parent;

        public ElementCollection()
        {
            NameService.AddNamedObject(this);
            _canvas = new Canvas();
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "False positive")]
        protected override void ClearItems()
        {
            // Clearing an empty collection returns early, so no notification is raised.
            if (Count == 0)
            {
                return;
            }

            // Each change takes a copy of the contents before it happens, for the logical parent.
            // The copy is skipped while Merge defers updates.
            var oldList = _deferUpdate ? null : this.ToList();
            for (var i = 0; i < Count; i++)
            {
                // Every item is detached before the canvas and the list are emptied.
                this[i].SetParent(null, null);
            }

            _canvas.Children.Clear();
            base.ClearItems();
            RaiseCollectionChanged(oldList);
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "False positive")]
        protected override void InsertItem(int index, ElementBase item)
        {
            var oldList = _deferUpdate ? null : this.ToList();
            // Count is still the old count here. Example: with [A,B,C] the canvas is [C,B,A].
            // Inserting X at index 1 puts it at canvas index 3 - 1 = 2, giving [C,B,X,A], the
            // reverse of [A,X,B,C].
            _canvas.Children.Insert(Count - index, item.Output);
            // The item gets its parents before base.InsertItem raises CollectionChanged, so
            // handlers see it already attached.
            item.SetParent(_logicalParent, _parent);
            base.InsertItem(index, item);
            RaiseCollectionChanged(oldList);
        }

        /// <summary>
        /// Snapshots the current contents, clears, then adds each snapshot item with deferral on.
        /// The finally block resets the flag even if an Add throws. Every snapshot entry must be an
        /// ElementBase, or the foreach cast throws.
        /// </summary>
        public void Merge(IList snapshot)
        {
            var oldList = this.ToList();
            _deferUpdate = true;
            try
            {
                Clear();
                foreach(ElementBase element in snapshot)
                {
                    if (element.ParentItem != null)
                    {
                        // for safety reason, we need to remove the element from its old document.
                        DocumentHelper.RemoveElement(element);
                    }
                    Add(element);
                }
            }
            finally
            {
                _deferUpdate = false;
            }

            // One group notification with the pre-merge contents and one Reset replace all the
            // per-item events that were suppressed.
            RaiseCollectionChanged(oldList);
            base.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "False positive")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "False positive")]
        protected override void MoveItem(int oldIndex, int newIndex)
        {
            var oldList = _deferUpdate ? null : this.ToList();
            // Example with 4 items [A,B,C,D] (canvas [D,C,B,A]), moving index 0 to 2: the canvas
            // slot 3 moves to slot 1, giving [D,A,C,B], the reverse of the result [B,C,A,D].
            var oldZIndex = Count - 1;
            var canvasOldIndex = oldZIndex - oldIndex;
            var newZIndex = oldZIndex - newIndex;

            // Change the Z-index.
            var tempElement = _canvas.Children[canvasOldIndex];
            _canvas.Children.RemoveAt(canvasOldIndex);
            _canvas.Children.Insert(newZIndex, tempElement);

            base.MoveItem(oldIndex, newIndex);
            RaiseCollectionChanged(oldList);
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "It is already validated")]
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Blocks every CollectionChanged raised by the base class while Merge runs. Merge then
            // raises its single Reset through base.OnCollectionChanged.
            if (_deferUpdate)
            {
                return;
            }
            base.OnCollectionChanged(e);
        }

        private void RaiseCollectionChanged(IList oldList)
        {
            if (_deferUpdate)
            {
                return;
            }
            // Without an owning ElementGroup, nothing beyond the standard CollectionChanged is
            // reported.
            if (_logicalParent != null)
            {
                _logicalParent.RaiseCollectionChanged(oldList, this);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "False positive")]
        protected override void RemoveItem(int index)
        {
            var oldList = _deferUpdate ? null : this.ToList();
            var element = this[index];
            element.SetParent(null, null);
            // The canvas index is computed from the count before removal. Example: with 3 items,
            // removing index 0 removes canvas index 2.
            _canvas.Children.RemoveAt(Count - 1 - index);
            base.RemoveItem(index);
            RaiseCollectionChanged(oldList);
        }

        protected override void SetItem(int index, ElementBase item)
        {
            var oldElement = this[index];
            // Putting the same instance back in its slot is a no-op, so the item is neither
            // detached nor re-parented.
            if (ReferenceEquals(oldElement, item))
            {
                return;
            }

            var oldList = _deferUpdate ? null : this.ToList();
            // The canvas slot is replaced in place, then the old item is detached and the new one
            // is attached to this collection's parents.
            _canvas.Children[Count - 1 - index] = item.Output;
            oldElement.SetParent(null, null);
            item.SetParent(_logicalParent, _parent);
            base.SetItem(index, item);
            RaiseCollectionChanged(oldList);
        }

        /// <summary>
        /// Stores the parents for items added later and pushes them to every current item.
        /// </summary>
        internal void SetParent(ElementGroup logicalParent, DocumentItem parent)
        {
            _logicalParent = logicalParent;
            _parent = parent;
            for (var i = 0; i < Count; i++)
            {
                this[i].SetParent(logicalParent, parent);
            }
        }

        internal ElementGroup Group
        {
            get { return _logicalParent; }
        }

        public string Name { get; set; }

        internal FrameworkElement Output
        {
            get { return _canvas; }
        }

        #region Canvas

        /// <summary>
        /// Measures each child with infinite space, arranges each one at the origin at its desired
        /// size, and reports a desired size of zero to its own parent.
        /// </summary>
        private sealed class Canvas : Panel
        {
            protected override Size ArrangeOverride(Size finalSize)
            {
                for (var i = Children.Count - 1; i > -1; i--)
                {
                    var child = Children[i];
                    child.Arrange(new Rect(child.DesiredSize));
                }

                return finalSize;
            }

            protected override Size MeasureOverride(Size availableSize)
            {
                var size = new Size(double.PositiveInfinity, double.PositiveInfinity);
                for (var i = Children.Count - 1; i > -1; i--)
                {
                    Children[i].Measure(size);
                }

                // Returns a zero size, so the panel takes no layout space, while its children are
                // still arranged at their own desired sizes.
                return default(Size);
            }
        }
        #endregion
    }
}
