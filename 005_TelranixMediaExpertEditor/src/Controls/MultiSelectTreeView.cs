/*
 * Extends the WPF tree view so that several items can be selected at once with Ctrl+click, while
 * the built-in single selection keeps moving underneath. Every container at every depth is a
 * nested item type that holds a reference back to the tree, and all of them share the tree's list
 * of selected header objects and its reentrancy flag. Each container binds a private
 * IsHeaderSelected property to the attached Selector.IsSelected value on its header object. When
 * that property changes, its callback sets the container's IsSelected and adds or removes the
 * header in the shared list; a plain click clears the list except for the clicked item's
 * DataContext.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace Telranix.MediaExpert.Editor.Controls
{
    public sealed class MultiSelectTreeView : TreeView
    {
        /// <summary>
        /// Set during a bulk change or inside the change callback; it stops the callback from
        /// touching the list again and makes OnUnselected restore state instead of applying Ctrl.
        /// </summary>
        private bool _isSelectionChanging;
        /// <summary>
        /// Holds header objects, not containers; entries are added and removed only in
        /// OnIsHeaderSelectedChanged and UnselectAll, and Add does not check for duplicates.
        /// </summary>
        private readonly List<DependencyObject> _selectedItems;

        public MultiSelectTreeView()
        {
            _selectedItems = new List<DependencyObject>();
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            // Root items get the custom container, and each container creates the same type for
            // its children, so the whole tree shares this tree's list.
            return new MultiSelectTreeViewItem(this);
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is MultiSelectTreeViewItem;
        }

        private class MultiSelectTreeViewItem : TreeViewItem
        {
            internal MultiSelectTreeViewItem(MultiSelectTreeView treeView)
            {
                // Initialize
                _treeView = treeView;
            }

            private readonly MultiSelectTreeView _treeView;
            private static readonly DependencyProperty IsHeaderSelectedProperty =
                DependencyProperty.Register(
                    "IsHeaderSelected",
                    typeof(bool),
                    typeof(MultiSelectTreeViewItem),
                    new UIPropertyMetadata(OnIsHeaderSelectedChanged));

            protected override DependencyObject GetContainerForItemOverride()
            {
                return new MultiSelectTreeViewItem(_treeView);
            }

            protected override bool IsItemItsOwnContainerOverride(object item)
            {
                return item is MultiSelectTreeViewItem;
            }

            protected override void OnHeaderChanged(object oldHeader, object newHeader)
            {
                // Base
                base.OnHeaderChanged(oldHeader, newHeader);

                // No changes
                if (oldHeader == newHeader)
                {
                    return;
                }

                // Bind
                var headerDependencyObject = newHeader as DependencyObject;

                if (headerDependencyObject != null)
                {
                    // Bind header's IsSelected to container, so changes on container are reflected on header, too.
                    this.Bind(
                        IsHeaderSelectedProperty,
                        headerDependencyObject,
                        Selector.IsSelectedProperty,
                        BindingMode.TwoWay);
                }
                else if (oldHeader != null)
                {
                    // Clear existing binding
                    BindingOperations.ClearBinding(this, IsHeaderSelectedProperty);
                }
            }

            protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
            {
                // Base
                base.OnMouseLeftButtonDown(e);

                // Ctrl toggles only this item and leaves the rest of the list alone.
                if (IsControlDown)
                {
                    IsSelected = IsHeaderSelected = !IsHeaderSelected;
                    return;
                }

                // Example: with A, B and C selected, a plain click on B passes B's DataContext; if
                // that equals B's header, A and C are unselected and removed while B stays, and
                // setting IsHeaderSelected to true then changes nothing, so B is not added twice.
                UnselectAll(DataContext);
                IsSelected = IsHeaderSelected = true;
            }

            protected override void OnUnselected(RoutedEventArgs e)
            {
                // Base
                base.OnUnselected(e);

                // During a bulk change the container follows its header's state instead of being
                // forced off.
                if (_treeView._isSelectionChanging)
                {
                    IsSelected = IsHeaderSelected;
                    return;
                }

                // Outside a bulk change, the tree unselects this item because another one was
                // selected; holding Ctrl keeps it selected, otherwise both values go false.
                IsSelected = IsHeaderSelected = IsControlDown;
            }

            private void UnselectAll(object skipItem = null)
            {
                if (_treeView._selectedItems.Count <= 0)
                {
                    return;
                }

                // The previous value is restored rather than false, so a call made while a change
                // is already in progress leaves the flag set for its caller.
                bool selectionChanging = _treeView._isSelectionChanging;
                _treeView._isSelectionChanging = true;

                try
                {
                    // The loop runs backwards because SetIsSelected can fire callbacks. The guard
                    // flag stops them from changing the list, and the unselected headers are
                    // removed from it once at the end.
                    for (int i = _treeView._selectedItems.Count - 1; i > -1; i--)
                    {
                        if (skipItem != _treeView._selectedItems[i])
                        {
                            Selector.SetIsSelected(_treeView._selectedItems[i], false);
                        }
                    }

                    // Removes every entry except those equal to skipItem; with the default null,
                    // that is the whole list.
                    _treeView._selectedItems.RemoveAll(item => item != skipItem);
                }
                finally
                {
                    _treeView._isSelectionChanging = selectionChanging;
                }
            }

            private static bool IsControlDown
            {
                get
                {
                    // Reads the keyboard state at the time of the call, not the modifiers of a
                    // particular event.
                    return (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
                }
            }

            private bool IsHeaderSelected
            {
                get
                {
                    return (bool)GetValue(IsHeaderSelectedProperty);
                }
                set
                {
                    SetValue(IsHeaderSelectedProperty, value);
                }
            }

            private static void OnIsHeaderSelectedChanged(
                DependencyObject o,
                DependencyPropertyChangedEventArgs e)
            {
                var newValue = e.NewValue;
                var newValueBool = (bool)newValue;
                var treeViewItem = (MultiSelectTreeViewItem)o;

                // Changes made under the guard, such as those from UnselectAll, do not reach the
                // list here, because the caller updates it itself.
                if (treeViewItem._treeView._isSelectionChanging)
                {
                    return;
                }

                var header = treeViewItem.Header as DependencyObject;

                // Headers that are not dependency objects have no binding and are never recorded.
                if (header == null)
                {
                    return;
                }

                treeViewItem._treeView._isSelectionChanging = true;

                try
                {
                    // This triggers OnSelected or OnUnselected; under the guard, OnUnselected
                    // copies IsHeaderSelected back, and that already holds the new value.
                    o.SetValue(IsSelectedProperty, newValue);

                    if (newValueBool)
                    {
                        treeViewItem._treeView._selectedItems.Add(header);
                    }
                    else
                    {
                        treeViewItem._treeView._selectedItems.Remove(header);
                    }
                }
                finally
                {
                    // Setting false is the same as restoring here, because the early return means
                    // the flag was false on entry.
                    treeViewItem._treeView._isSelectionChanging = false;
                }
            }
        }
    }
}
