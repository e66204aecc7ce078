/*
 * Static helpers for item controls, drag gestures and visual-tree searches. The item lookups
 * hit-test a point and climb visual parents until they reach an element the ItemsControl's
 * generator recognises as an item container. The tree helpers walk up by visual parent or down
 * with an explicit stack, and the drag helpers compare pointer movement against minimum distances.
 */
namespace Telranix.MediaExpert.Browser.Helpers
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    internal static class UIHelper
    {
        /// <summary>
        /// p is in the ItemsControl's own coordinates. The climb stops at the first container, so a
        /// hit on a nested text element resolves to its item. Reaching parent itself without a
        /// container, such as over empty space, returns the last item, or null when Items is empty.
        /// Null also comes back when nothing is hit or no UIElement ancestor remains.
        /// </summary>
        public static object GetItemFromPointInItemsControl(ItemsControl parent, Point p)
        {
            for (UIElement element = parent.InputHitTest(p) as UIElement; element != null; element = VisualTreeHelper.GetParent(element) as UIElement)
            {
                if (element == parent)
                {
                    return (parent.Items.Count > 0) ? parent.Items[parent.Items.Count - 1] : null;
                }
                // ItemFromContainer returns UnsetValue for elements that are not this control's
                // containers, which keeps the climb going.
                object item = parent.ItemContainerGenerator.ItemFromContainer((DependencyObject) element);
                if (item != DependencyProperty.UnsetValue)
                {
                    return item;
                }
            }
            return null;
        }

        public static UIElement GetItemContainerFromPointInItemsControl(ItemsControl parent, Point p)
        {
            for (UIElement element = parent.InputHitTest(p) as UIElement; element != null; element = VisualTreeHelper.GetParent(element) as UIElement)
            {
                if (element == parent)
                {
                    // Mirrors the item lookup but returns the container; reaching the ItemsControl
                    // itself gives the last item's container.
                    return (parent.ItemContainerGenerator.ContainerFromIndex(parent.Items.Count - 1) as UIElement);
                }
                object item = parent.ItemContainerGenerator.ItemFromContainer((DependencyObject) element);
                if (item != DependencyProperty.UnsetValue)
                {
                    return element;
                }
            }
            return null;
        }

        public static RelativeVerticalMousePosition GetRelativeVerticalMousePosition(FrameworkElement elm, Point pt)
        {
            // Bands of 25 units with exclusive ends. Example with ActualHeight 100: Y 10 is Top, Y
            // 80 is Bottom, Y 50 is Middle, and Y 0 or 100 is Middle. Below a height of 50 the
            // bands overlap, and Top wins because it is tested first.
            if ((pt.Y > 0.0) && (pt.Y < 25.0))
            {
                return RelativeVerticalMousePosition.Top;
            }
            if ((pt.Y > (elm.ActualHeight - 25.0)) && (pt.Y < elm.ActualHeight))
            {
                return RelativeVerticalMousePosition.Bottom;
            }
            return RelativeVerticalMousePosition.Middle;
        }

        public static T GetVisualChild<T>(DependencyObject d) where T: DependencyObject
        {
            // Returns the first match in GetVisualChilds order, or null when there is none.
            return GetVisualChilds<T>(d).FirstOrDefault<T>();
        }

        /// <summary>
        /// Lazy depth-first search that never yields d itself. A node's children are yielded in
        /// index order when it is popped. They are also pushed in that order, so the last child's
        /// subtree is explored next. A matching direct child is therefore found before any deeper
        /// match.
        /// </summary>
        public static IEnumerable<T> GetVisualChilds<T>(this DependencyObject d) where T: DependencyObject
        {
            Stack<DependencyObject> stack = new Stack<DependencyObject>();
            stack.Push(d);
            while (stack.Count > 0)
            {
                d = stack.Pop();
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(d); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(d, i);
                    if (child is T)
                    {
                        yield return (child as T);
                    }
                    stack.Push(child);
                }
            }
        }

        public static T GetVisualParentOfType<T>(this DependencyObject element) where T: DependencyObject
        {
            // Starts at the parent, so the element itself is never returned even if it is a T; the
            // result is null once the root is passed.
            DependencyObject parent = VisualTreeHelper.GetParent(element);
            if (parent == null)
            {
                return null;
            }
            if ((parent != null) && (parent is T))
            {
                return (parent as T);
            }
            return GetVisualParentOfType<T>(parent);
        }

        public static T GetVisualParentOfType<T>(T d, string childName, T endObject) where T: DependencyObject
        {
            // Unlike the overload above, this tests d itself. endObject is excluded from the
            // search, and a null endObject lets the climb run to the root.
            if ((d == endObject) || (d == null))
            {
                return null;
            }
            if (string.IsNullOrEmpty(childName))
            {
                return null;
            }
            FrameworkElement element = d as FrameworkElement;
            if (((element != null) && (element.Name != string.Empty)) && (childName == element.Name))
            {
                return d;
            }
            // A parent that is not a T becomes null here and ends the search on the next call.
            T parent = VisualTreeHelper.GetParent(d) as T;
            return GetVisualParentOfType<T>(parent, childName, endObject);
        }

        /// <summary>
        /// Same walk as the name-based GetVisualParentOfType, but it matches any of several names
        /// and reports only whether one was found.
        /// </summary>
        public static bool IsLocatedInVisualParent<T>(T d, IEnumerable<string> childCtrlNames, T endObject) where T: DependencyObject
        {
            if ((d == endObject) || (d == null))
            {
                return false;
            }
            if (childCtrlNames.IsNullOrEmpty<string>())
            {
                return false;
            }
            FrameworkElement element = d as FrameworkElement;
            if (((element != null) && (element.Name != string.Empty)) && childCtrlNames.Contains<string>(element.Name))
            {
                return true;
            }
            T parent = VisualTreeHelper.GetParent(d) as T;
            return IsLocatedInVisualParent<T>(parent, childCtrlNames, endObject);
        }

        public static bool IsDragMovementBigEnough(Point initialMousePosition, Point currentPosition)
        {
            // The horizontal system drag threshold is used for both axes here.
            return IsDragMovementBigEnough(initialMousePosition, currentPosition, SystemParameters.MinimumHorizontalDragDistance);
        }

        public static bool IsDragMovementBigEnough(Point initialMousePosition, Point currentPosition, double minDragDistance)
        {
            return IsDragMovementBigEnough(initialMousePosition, currentPosition, minDragDistance, minDragDistance);
        }

        public static bool IsDragMovementBigEnough(Point initialMousePosition, Point currentPosition, double minXDragDistance, double minYDragDistance)
        {
            // Movement on either axis alone is enough. Example with both minimums 4: moving (3, 5)
            // gives true because 5 is at least 4, while moving (3, 3) gives false.
            return ((Math.Abs((double) (currentPosition.X - initialMousePosition.X)) >= minXDragDistance) || (Math.Abs((double) (currentPosition.Y - initialMousePosition.Y)) >= minYDragDistance));
        }

        /// <summary>
        /// True for null or for a sequence with no item.
        /// </summary>
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> source)
        {
            return source == null || !source.Any();
        }

        /// <summary>
        /// Middle is the first member, so a default value of this enum is Middle.
        /// </summary>
        public enum RelativeVerticalMousePosition
        {
            Middle,
            Top,
            Bottom
        }
    }
}
