/*
 * Stacks its children vertically. When a child contains its own ScrollViewer, the panel keeps that
 * child in view while the outer list scrolls past it, scrolling the inner viewer by the distance
 * the child has moved above the top. On load it finds the ScrollViewer of the nearest ancestor
 * ItemsControl. If that viewer's content is a ScrollInfoWrapper, VerticalOffset is bound to the
 * wrapper's scroll value; otherwise the viewer's ScrollChanged event is handled, and both paths
 * re-run measure and arrange directly. Each child carries a ChildInfo through an attached
 * property, holding its full desired height recorded during measure and the first ScrollViewer
 * found inside it once it has loaded.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Telranix.MediaExpert.Browser.Behaviors;
using Telranix.MediaExpert.Browser.Helpers;

namespace Telranix.MediaExpert.Browser.Controls
{
    public class VirtualizingScrollPanel : Panel
    {
        private readonly List<ChildInfo> _childWithScrollViewerList;
        /// <summary>
        /// Set on load. It stays null when no ancestor ItemsControl has a ScrollViewer, and arrange
        /// then only stacks the children.
        /// </summary>
        private ScrollViewer _parentScrollViewer;
        /// <summary>
        /// Non-null only when the outer viewer's content is a ScrollInfoWrapper. That also switches
        /// measure to viewport-limited layout.
        /// </summary>
        private ScrollInfoWrapper _scrollInfoWrapper;

        public VirtualizingScrollPanel()
        {
            Loaded += HandleVirtualizingScrollPanelLoaded;
            _childWithScrollViewerList = new List<ChildInfo>();
        }

        #region attribute internal child info

        /// <summary>
        /// Stores each child's ChildInfo on the child itself; whichever comes first, measure or the
        /// child's Loaded handler, creates it.
        /// </summary>
        private static readonly DependencyProperty InternalChildInfoProperty = DependencyProperty.RegisterAttached("InternalChildInfo", typeof(ChildInfo), typeof(VirtualizingScrollPanel), new UIPropertyMetadata());

        private static ChildInfo GetInternalChildInfo(DependencyObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            return (ChildInfo)obj.GetValue(InternalChildInfoProperty);
        }

        private static void SetInternalChildInfo(DependencyObject obj, ChildInfo value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            obj.SetValue(InternalChildInfoProperty, value);
        }
        #endregion

        #region implem

        protected override Size ArrangeOverride(Size finalSize)
        {
            double childOffset = 0;
            // Scroll position taken in order of preference: the wrapper's value, else the outer
            // viewer's offset, else 0.
            double scrollOffset = (_scrollInfoWrapper == null) ? (_parentScrollViewer == null) ? 0 : _parentScrollViewer.VerticalOffset : _scrollInfoWrapper.VerticalScrollValue;

            foreach (UIElement child in Children)
            {
                // Relies on MeasureOverride having already attached a ChildInfo to every child.
                ChildInfo childInfo = GetInternalChildInfo(child);
                Size sizeChild = child.DesiredSize;
                // Uses the full panel width, the height from the last measure, and a top equal to
                // the running sum of full heights.
                Rect rect = new Rect(0, childOffset, finalSize.Width, sizeChild.Height);

                if ((childInfo.ScrollViewer != null) && (_parentScrollViewer != null))
                {
                    double deltaOffset = scrollOffset - childOffset;
                    childInfo.ScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
                    // Example: a child at 100 with full height 300 and scroll 250 gives delta 150.
                    // Its end at 400 is past 250, so it is placed at 250 with its inner viewer
                    // scrolled to 150; the remaining 150 is not under 37, so there is no shift.
                    // With scroll 380, delta is 280 and remaining is 20, so rect.Y becomes 380 -
                    // 17 = 363.
                    if (deltaOffset > 0)
                    {
                        if ((childOffset + childInfo.RealDesiredHeight) > scrollOffset)
                        {
                            rect.Y = scrollOffset;
                            double remainingSize = childInfo.RealDesiredHeight - deltaOffset;
                            if (remainingSize > 0)
                            {
                                childInfo.ScrollViewer.ScrollToVerticalOffset(deltaOffset);
                                // When less than 37 units of the child remain, it is moved up by
                                // the shortfall, so it slides off instead of staying pinned.
                                if (remainingSize < 37d)
                                {
                                    rect.Y -= 37d - remainingSize;
                                }
                            }
                        }
                    }
                }
                child.Arrange(rect);
                // Advances by the full height, not the arranged one, so later children keep their
                // unpinned positions.
                childOffset += childInfo.RealDesiredHeight;
            }
            return finalSize;
        }

        /// <summary>
        /// Breadth-first search below the element that returns the shallowest ScrollViewer found
        /// first; the element itself is not tested, and null means there is none.
        /// </summary>
        private static ScrollViewer FindChildScrollViewer(DependencyObject frameworkElement)
        {
            Queue<DependencyObject> queue = new Queue<DependencyObject>();
            queue.Enqueue(frameworkElement);
            while (queue.Count > 0)
            {
                DependencyObject currentElement = queue.Dequeue();
                int count = VisualTreeHelper.GetChildrenCount(currentElement);
                for (int i = 0; i < count; ++i)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(currentElement, i);
                    ScrollViewer scrollViewer = child as ScrollViewer;
                    if (scrollViewer != null)
                    {
                        return scrollViewer;
                    }
                    queue.Enqueue(child);
                }
            }
            return null;
        }

        /// <summary>
        /// Walks visual parents up to the first ItemsControl and searches only below it. If that
        /// control has no ScrollViewer, the result is null even when an outer ancestor has one.
        /// </summary>
        private ScrollViewer FindParentScrollViewer()
        {
            for (DependencyObject dependencyObject = VisualTreeHelper.GetParent(this); dependencyObject != null; dependencyObject = VisualTreeHelper.GetParent(dependencyObject))
            {
                ItemsControl itemsPresenter = dependencyObject as ItemsControl;
                if (itemsPresenter != null)
                {
                    return FindChildScrollViewer(itemsPresenter);
                }
            }
            return null;
        }

        /// <summary>
        /// Calls the overrides directly with the current render size and discards their results, so
        /// child positions and inner scroll offsets update on every scroll change.
        /// </summary>
        private void HandleParentScrollViewerScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            MeasureOverride(this.RenderSize);
            ArrangeOverride(this.RenderSize);
        }

        private void HandleVirtualizingScrollPanelLoaded(object sender, RoutedEventArgs e)
        {
            // When no viewer is found, the early return skips the unsubscribe below, so the search
            // is tried again on the next Loaded event.
            _parentScrollViewer = FindParentScrollViewer();
            if (_parentScrollViewer == null)
            {
                return;
            }
            _scrollInfoWrapper = _parentScrollViewer.Content as ScrollInfoWrapper;
            if (_scrollInfoWrapper != null)
            {
                // When the content is a ScrollInfoWrapper, bind to its vertical scroll value
                Extensions.Bind(this, VerticalOffsetProperty, _scrollInfoWrapper, ScrollInfoWrapper.VerticalScrollValueProperty, BindingMode.OneWay);
            }
            else
            {
                _parentScrollViewer.ScrollChanged += HandleParentScrollViewerScrollChanged;
            }
            Loaded -= HandleVirtualizingScrollPanelLoaded;
        }

        /// <summary>
        /// Detaches itself, so the ScrollViewer lookup runs once per attachment, and creates a
        /// ChildInfo if measure has not yet done so.
        /// </summary>
        private static void HandleVisualAddedLoaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element == null)
            {
                return;
            }
            element.Loaded -= HandleVisualAddedLoaded;
            ChildInfo childInfo = GetInternalChildInfo(element);
            if (childInfo == null)
            {
                childInfo = new ChildInfo();
                SetInternalChildInfo(element, childInfo);
            }
            childInfo.ScrollViewer = FindChildScrollViewer(element);
        }

        /// <summary>
        /// Measures each child twice. The first pass records its full height in ChildInfo; the
        /// second offers only the viewport space still left, or zero for a child scrolled entirely
        /// past VerticalOffset.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            double childrenScrollPosition = 0d;
            Size paneDesiredSize = new Size();
            // First-pass size; it equals availableSize unless the wrapper branch below replaces
            // its height with infinity.
            Size realGradientHeight = availableSize;
            // Only with a wrapper and a valid outer measure does the offered height shrink to the
            // viewport, with child positions counted from the outer viewer's offset.
            if ((_scrollInfoWrapper != null) && ((_parentScrollViewer != null) && _parentScrollViewer.IsMeasureValid))
            {
                availableSize.Height = _parentScrollViewer.ViewportHeight;
                childrenScrollPosition = _parentScrollViewer.VerticalOffset;
                realGradientHeight.Height = double.PositiveInfinity;
            }

            foreach (UIElement child in Children)
            {
                child.Measure(realGradientHeight);
                double childHeight = child.DesiredSize.Height;
                ChildInfo childInfo = GetInternalChildInfo(child);
                if (childInfo == null)
                {
                    childInfo = new ChildInfo();
                    SetInternalChildInfo(child, childInfo);
                }
                // Distance from the scroll position to this child's top; it is negative when the
                // child starts above it.
                double remainingSizeToTopBordure = paneDesiredSize.Height - childrenScrollPosition;

                Size possibleSize = availableSize;
                // Example: earlier children sum to 500 and the scroll position is 400, so
                // remaining is 100. A 50-high child with VerticalOffset 200 gives 150 < 200, so
                // the child is measured with zero height.
                if ((remainingSizeToTopBordure + childHeight) < VerticalOffset)
                {
                    possibleSize.Height = 0;
                }
                childInfo.RealDesiredHeight = childHeight;

                child.Measure(possibleSize);
                Size childDesiredSize = child.DesiredSize;
                // The space this child takes from the viewport, capped at what was offered.
                double usedHeight = Math.Min(childDesiredSize.Height, possibleSize.Height);

                // For a child starting above the top, only the visible part counts. For example,
                // remaining -30 with 100 used leaves 70, floored at 0.
                if (remainingSizeToTopBordure < 0)
                {
                    usedHeight += remainingSizeToTopBordure;
                    if (usedHeight < 0)
                    {
                        usedHeight = 0;
                    }
                }
                paneDesiredSize.Width = Math.Max(paneDesiredSize.Width, childDesiredSize.Width);
                // Full heights are summed so the outer scroller sees the whole content height,
                // while availableSize tracks the viewport space that is left.
                paneDesiredSize.Height += childHeight;
                availableSize.Height = Math.Max(availableSize.Height - usedHeight, 0);
            }
            return paneDesiredSize;
        }

        protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
        {
            // Added elements get their inner ScrollViewer looked up once they load and their
            // template exists; removed ones lose that reference and the Loaded hook.
            if (visualAdded != null)
            {
                FrameworkElement element = visualAdded as FrameworkElement;
                if (element != null)
                {
                    element.Loaded += HandleVisualAddedLoaded;
                }
            }

            if (visualRemoved != null)
            {
                ChildInfo childInfo = GetInternalChildInfo(visualRemoved);
                if (childInfo != null)
                {
                    childInfo.ScrollViewer = null;
                }
                ((FrameworkElement)visualRemoved).Loaded -= HandleVisualAddedLoaded;
            }
            base.OnVisualChildrenChanged(visualAdded, visualRemoved);
        }

        #region Offset fom parent scrollviewer
        /// <summary>
        /// In the wrapper case, the one-way binding set on load feeds this value. Each change
        /// re-runs measure and arrange through the callback, and measure also compares child
        /// positions against it.
        /// </summary>
        public static readonly DependencyProperty VerticalOffsetProperty = DependencyProperty.Register("VerticalOffset", typeof(double), typeof(VirtualizingScrollPanel), new UIPropertyMetadata(HandleVerticalOffsetChanged));

        public double VerticalOffset
        {
            get
            {
                return (double)GetValue(VerticalOffsetProperty);
            }
            set { SetValue(VerticalOffsetProperty, value); }
        }

        private static void HandleVerticalOffsetChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            VirtualizingScrollPanel panel = (VirtualizingScrollPanel)o;
            panel.HandleParentScrollViewerScrollChanged(null, null);
        }

        #endregion

        #endregion

        /// <summary>
        /// Mutable per-child state shared by measure, arrange and the Loaded handler.
        /// </summary>
        internal class ChildInfo
        {
            /// <summary>
            /// Height from the first, unlimited measure pass. Arrange uses it to stack children and
            /// to tell when one has been scrolled past.
            /// </summary>
            internal double RealDesiredHeight;
            internal ScrollViewer ScrollViewer;
        }
    }
}
