/*
 * WPF helpers for hit-testing items controls, classifying vertical mouse position, walking the
 * visual tree and testing drag thresholds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;

namespace Telranix.MediaExpert.Editor.Helpers
{
    static class UIHelper
    {
        /// <summary>
        /// Hit-tests p relative to parent, then walks up visual parents until an element maps to an
        /// item. If the walk reaches the ItemsControl itself, as on empty space below the rows, it
        /// returns the last item. It returns null when nothing is hit, there are no items, or a
        /// parent is not a UIElement.
        /// </summary>
        public static object GetItemFromPointInItemsControl(this ItemsControl parent, Point p)
        {
            UIElement current = parent.InputHitTest(p) as UIElement;
            while (current != null)
            {
                DependencyObject parentObject = VisualTreeHelper.GetParent(current);
                if (current == parent && parent.Items.Count > 0)
                {
                    return parent.Items[parent.Items.Count - 1];
                }

                object item = parent.ItemContainerGenerator.ItemFromContainer(current);
                if (item != DependencyProperty.UnsetValue)
                {
                    return item;
                }

                current = parentObject as UIElement;
            }

            return null;
        }

        /// <summary>
        /// Same walk, but returns the container. On reaching the ItemsControl it returns the last
        /// item's container, or the ItemsControl itself if that container is not generated. It ends
        /// with null when no container is found.
        /// </summary>
        public static UIElement GetItemContainerFromPointInItemsControl(ItemsControl parent, Point p)
        {
            UIElement current = parent.InputHitTest(p) as UIElement;
            while (current != null)
            {
                DependencyObject parentObject = VisualTreeHelper.GetParent(current);
                if (current == parent)
                {
                    UIElement container = parent.ItemContainerGenerator.ContainerFromIndex(parent.Items.Count - 1) as UIElement;
                    return container ?? current;
                } else
                {
                    object item = parent.ItemContainerGenerator.ItemFromContainer(current);
                    if (item != DependencyProperty.UnsetValue)
                    {
                        return current;
                    }
                }

                current = parentObject as UIElement;
            }

            return current;
        }

        public enum RelativeVerticalMousePosition
        {
            Middle, Top, Bottom
        }
        /// <summary>
        /// Bands are 25 units tall with exclusive edges. With ActualHeight 100, Y=10 gives Top,
        /// Y=90 gives Bottom, and Y=0, Y=25 or Y=50 give Middle. On elements shorter than 50 the
        /// Top test wins where the bands overlap.
        /// </summary>
        public static RelativeVerticalMousePosition GetRelativeVerticalMousePosition(FrameworkElement elm, Point pt)
        {
            if (pt.Y > 0 && pt.Y < 25)
            {
                return RelativeVerticalMousePosition.Top;
            }

            if (pt.Y > elm.ActualHeight - 25 && pt.Y < elm.ActualHeight)
            {
                return RelativeVerticalMousePosition.Bottom;
            }

            return RelativeVerticalMousePosition.Middle;
        }

        public static T GetVisualChild<T>(DependencyObject d)
            where T : DependencyObject
        {
            return GetVisualChilds<T>(d).FirstOrDefault();
        }

        /// <summary>
        /// Searches lazily with an explicit stack and never tests the start element itself. Each
        /// element's direct children are yielded in order, but later siblings' subtrees are visited
        /// before earlier ones, and matches are still descended into.
        /// </summary>
        public static IEnumerable<T> GetVisualChilds<T>(DependencyObject d)
            where T : DependencyObject
        {
            Stack<DependencyObject> stack = new Stack<DependencyObject>();
            stack.Push(d);
            while (stack.Count > 0)
            {
                d = stack.Pop();
                int iCount = VisualTreeHelper.GetChildrenCount(d);
                for (int i = 0; i < iCount; i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(d, i);
                    var ot = child as T;
                    if (ot != null)
                    {
                        yield return ot;
                    }
                    stack.Push(child);
                }
            }
        }

        /// <summary>
        /// Returns the nearest ancestor of type T, excluding the element itself, or null at the
        /// root.
        /// </summary>
        public static T GetVisualParentOfType<T>(DependencyObject element)
            where T : DependencyObject
        {
            var parent = VisualTreeHelper.GetParent(element);
            if (parent == null)
            {
                return null;
            }

            if (parent is T)
            {
                return parent as T;
            }

            return GetVisualParentOfType<T>(parent);
        }

        /// <summary>
        /// Tests d itself first and then walks up. It stops with null at endObject, which is
        /// excluded, at a parent that is not T, or when childName is empty.
        /// </summary>
        public static T GetVisualParentOfType<T>(T d, string childName, T endObject)
            where T : DependencyObject
        {
            if (d == endObject || d == null || string.IsNullOrEmpty(childName))
            {
                return null;
            }

            FrameworkElement fe = d as FrameworkElement;
            if (fe != null && fe.Name != string.Empty)
            {
                if (childName == fe.Name)
                {
                    return d as T;
                }
            }

            T parent = VisualTreeHelper.GetParent(d) as T;
            return GetVisualParentOfType<T>(parent, childName, endObject);
        }

        /// <summary>
        /// Same walk as the named lookup, but succeeds if any ancestor's non-empty Name is in the
        /// list; an empty list returns false.
        /// </summary>
        public static bool IsLocatedInVisualParent<T>(this T d, IEnumerable<string> childCtrlNames, T endObject)
            where T : DependencyObject
        {
            if (d == endObject || d == null || childCtrlNames.IsNullOrEmpty())
            {
                return false;
            }

            FrameworkElement fe = d as FrameworkElement;
            if (fe != null && fe.Name != string.Empty)
            {
                if (childCtrlNames.Contains(fe.Name))
                {
                    return true;
                }
            }

            T parent = VisualTreeHelper.GetParent(d) as T;
            return IsLocatedInVisualParent<T>(parent, childCtrlNames, endObject);
        }

        public static bool IsDragMovementBigEnough(Point initialMousePosition, Point currentPosition)
        {
            // Uses the system horizontal drag distance for both axes.
            return IsDragMovementBigEnough(initialMousePosition, currentPosition, SystemParameters.MinimumHorizontalDragDistance);
        }

        public static bool IsDragMovementBigEnough(Point initialMousePosition, Point currentPosition, double minDragDistance)
        {
            return IsDragMovementBigEnough(initialMousePosition, currentPosition, minDragDistance, minDragDistance);
        }

        /// <summary>
        /// Either axis reaching its threshold is enough; with a minimum of 4, a move of (3, 4)
        /// counts as a drag.
        /// </summary>
        public static bool IsDragMovementBigEnough(Point initialMousePosition, Point currentPosition, double minXDragDistance, double minYDragDistance)
        {
            return Math.Abs(currentPosition.X - initialMousePosition.X) >= minXDragDistance ||
                Math.Abs(currentPosition.Y - initialMousePosition.Y) >= minYDragDistance;
        }
    }
}
