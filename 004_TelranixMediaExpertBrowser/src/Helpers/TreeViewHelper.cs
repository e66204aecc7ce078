using System.Collections.Generic;
using System.Windows.Controls;
using System;

namespace Telranix.MediaExpert.Browser.Helpers
{
    public static class TreeViewHelper
    {
        /// <summary>
        /// Applies an action to each item in a tree view in a depth-first way.
        /// </summary>
        /// <param name="itemAction">Action to apply to each item.</param>
        /// <param name="itemsControl">Root items control to proceed.</param>
        public static void ApplyActionToAllTreeViewItems(Action<TreeViewItem> itemAction, ItemsControl itemsControl)
        {
            // Uses an explicit stack instead of recursion. Children are pushed in item order, so
            // the last child is visited first.
            Stack<ItemsControl> containerStack = new Stack<ItemsControl>();
            containerStack.Push(itemsControl);

            while (containerStack.Count != 0)
            {
                ItemsControl current = containerStack.Pop();
                // The root only gets the action if it is itself a TreeViewItem. A TreeView root
                // does not.
                TreeViewItem currentItem = current as TreeViewItem;
                if(currentItem != null)
                    itemAction(currentItem);

                if (current != null)
                {
                    foreach (object item in current.Items)
                    {
                        // Items that have no generated container, such as those under collapsed or
                        // virtualized nodes, give null. The null check above skips them, so only
                        // realized items are visited.
                        ItemsControl nextItemsControl = (ItemsControl)current.ItemContainerGenerator.ContainerFromItem(item);
                        containerStack.Push(nextItemsControl);
                    }
                }
            }
        }
    }
}
