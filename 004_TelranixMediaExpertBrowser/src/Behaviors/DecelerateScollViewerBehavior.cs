/*
 * Wraps the attached ScrollViewer in a ScrollInfoWrapper once it is loaded, passing in the current
 * Duration and LineScrollSpeed values. Later changes to those dependency properties are pushed to
 * the live wrapper, and detaching disposes it. Unlike the ItemsControl variant, there is no
 * visual-tree search, so a wrapper is always made once the load handler runs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace Telranix.MediaExpert.Browser.Behaviors
{
    /// <summary>
    /// Behavior that will use a decelerating animation
    /// when scrolling in a ScrollViewer.
    /// </summary>
    public class DecelerateScollViewerBehavior : Behavior<ScrollViewer>
    {
        #region Fields

        /// <summary>
        /// This is null before the viewer loads and after detaching, and the property change
        /// handlers test for that.
        /// </summary>
        ScrollInfoWrapper _scrollInfoWrapper;

        #endregion Fields

        #region Methods

        void HandleAssociatedObjectLoaded(object sender, RoutedEventArgs e)
        {
            AssociatedObject.Loaded -= HandleAssociatedObjectLoaded;
            // Removing the handler first means a second Loaded event does not build a second
            // wrapper.
            _scrollInfoWrapper = new ScrollInfoWrapper(AssociatedObject, Duration) { LineScrollSpeed = LineScrollSpeed };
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
                // An already-loaded viewer raises no further Loaded event for this attach, so
                // setup runs directly. The handler does not use its arguments.
                HandleAssociatedObjectLoaded(null, null);
            }
        }

        protected override void OnDetaching()
        {
            // This is needed when the viewer never loaded while attached, which leaves the handler
            // still subscribed.
            AssociatedObject.Loaded -= HandleAssociatedObjectLoaded;
            base.OnDetaching();
            if (_scrollInfoWrapper != null)
            {
                _scrollInfoWrapper.Dispose();
                _scrollInfoWrapper = null;
            }
        }

        #endregion Methods

        #region Properties


        #region Duration dependency property

        public Duration Duration
        {
            get { return (Duration)GetValue(DurationProperty); }
            set { SetValue(DurationProperty, value); }
        }

        public static readonly DependencyProperty DurationProperty =
            DependencyProperty.Register("Duration", typeof(Duration), typeof(DecelerateScollViewerBehavior),
            new UIPropertyMetadata(new Duration(TimeSpan.FromSeconds(1.0)), HandleDurationChanged));

        /// <summary>
        /// Values set before the wrapper exists are not lost, because HandleAssociatedObjectLoaded
        /// reads them when it creates the wrapper.
        /// </summary>
        static void HandleDurationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DecelerateScollViewerBehavior behavior = (DecelerateScollViewerBehavior)d;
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
        /// Without a default value, the property starts as null.
        /// </summary>
        public static readonly DependencyProperty LineScrollSpeedProperty =
            DependencyProperty.Register("LineScrollSpeed", typeof(double?), typeof(DecelerateScollViewerBehavior),
            new UIPropertyMetadata(HandleLineScrollSpeedChanged));

        static void HandleLineScrollSpeedChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            DecelerateScollViewerBehavior behavior = (DecelerateScollViewerBehavior)o;
            if (behavior._scrollInfoWrapper != null)
            {
                behavior._scrollInfoWrapper.LineScrollSpeed = (double?)e.NewValue;
            }
        }

        #endregion

        #endregion Properties
    }
}
