/*
 * Attaches a decelerating scroll helper to the ScrollViewer inside an ItemsControl's visual tree.
 * Once the control is loaded, the first ScrollViewer found below it is wrapped in a
 * ScrollInfoWrapper, which is built with the current Duration and LineScrollSpeed values. Later
 * changes to either dependency property are forwarded to that wrapper, and detaching disposes it.
 * If no ScrollViewer is found, no wrapper is made and property changes have no effect.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Collections.Generic;

namespace Telranix.MediaExpert.Browser.Behaviors
{
    public class DecelerateItemsControlBehavior : Behavior<ItemsControl>
    {
        ScrollInfoWrapper _scrollInfoWrapper;

        /// <summary>
        /// This is a breadth-first search over the visual children, so the ScrollViewer closest to
        /// the control wins, with ties going to the earlier child index. The control itself is not
        /// tested, and the method returns null when the tree holds no ScrollViewer.
        /// </summary>
        ScrollViewer FindScrollViewer()
        {
            Queue<DependencyObject> objects = new Queue<DependencyObject>();
            objects.Enqueue(AssociatedObject);
            while (objects.Count > 0)
            {
                DependencyObject currentObject = objects.Dequeue();
                var childrenCount = VisualTreeHelper.GetChildrenCount(currentObject);
                for (int i = 0; i < childrenCount; i++)
                {
                    var childObject = VisualTreeHelper.GetChild(currentObject, i);
                    ScrollViewer scrollViewer = childObject as ScrollViewer;
                    if (scrollViewer != null)
                    {
                        return scrollViewer;
                    }
                    objects.Enqueue(childObject);
                }
            }
            return null;
        }

        void HandleAssociatedObjectLoaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing first makes the setup run only once, even if Loaded is raised again.
            AssociatedObject.Loaded -= HandleAssociatedObjectLoaded;
            ScrollViewer scrollViewer = FindScrollViewer();
            if (scrollViewer != null)
            {
                _scrollInfoWrapper = new ScrollInfoWrapper(scrollViewer, Duration) { LineScrollSpeed = LineScrollSpeed };
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            if (!AssociatedObject.IsLoaded)
            {
                AssociatedObject.Loaded += HandleAssociatedObjectLoaded;
            }
            else
            {
                // The control is already loaded, so Loaded will not come for this attach and setup
                // runs directly. The handler ignores its arguments, so passing nulls is fine.
                HandleAssociatedObjectLoaded(null, null);
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            // This covers a behavior that is detached before its control ever loaded.
            AssociatedObject.Loaded -= HandleAssociatedObjectLoaded;
            if (_scrollInfoWrapper != null)
            {
                _scrollInfoWrapper.Dispose();
                _scrollInfoWrapper = null;
            }
        }

        #region Duration dependency property

        public Duration Duration
        {
            get { return (Duration)GetValue(DurationProperty); }
            set { SetValue(DurationProperty, value); }
        }

        /// <summary>
        /// Defaults to one second. The value is read when the wrapper is created, and the change
        /// handler covers later updates.
        /// </summary>
        public static readonly DependencyProperty DurationProperty =
            DependencyProperty.Register("Duration", typeof(Duration), typeof(DecelerateItemsControlBehavior),
            new UIPropertyMetadata(new Duration(TimeSpan.FromSeconds(1.0)), HandleDurationChanged));

        static void HandleDurationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DecelerateItemsControlBehavior behavior = (DecelerateItemsControlBehavior)d;
            if (behavior._scrollInfoWrapper != null)
            {
                behavior._scrollInfoWrapper.Duration = (Duration)e.NewValue;
            }
        }

        #endregion

        #region LineScrollSpeed dependency property

        public double? LineScrollSpeed
        {
            get { return (double?)GetValue(LineScrollSpeedProperty); }
            set { SetValue(LineScrollSpeedProperty, value); }
        }

        /// <summary>
        /// No default value is given, so the property starts as null and the wrapper receives null
        /// unless it is set.
        /// </summary>
        public static readonly DependencyProperty LineScrollSpeedProperty =
            DependencyProperty.Register("LineScrollSpeed", typeof(double?), typeof(DecelerateItemsControlBehavior),
            new UIPropertyMetadata(HandleLineScrollSpeedChanged));

        static void HandleLineScrollSpeedChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            DecelerateItemsControlBehavior behavior = (DecelerateItemsControlBehavior)o;
            if (behavior._scrollInfoWrapper != null)
            {
                behavior._scrollInfoWrapper.LineScrollSpeed = (double?)e.NewValue;
            }
        }

        #endregion
    }
}
