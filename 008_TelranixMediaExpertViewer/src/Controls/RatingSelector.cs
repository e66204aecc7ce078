/*
 * A star rating control that fills its RatingViewPart panel with RatingItem stars once its
 * template is applied, and turns a star click into a new Value. On every Value change it raises
 * the bubbling RatingValueChanged event and updates which stars are selected. Hover previews run
 * through NotifyItemMouseOver, which relays one star's enter or leave to all stars through
 * RatingItemMouseOver. Population writes straight into the panel part, so the template must
 * contain it.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Telranix.MediaExpert.Viewer.Controls
{
    [TemplatePart(Name = RatingViewPartName, Type = typeof(StackPanel))]
    public class RatingSelector : Control
    {
        public const string RatingViewPartName = "RatingViewPart";

        StackPanel _ratingView;

        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register("MinValue", typeof(int), typeof(RatingSelector), new UIPropertyMetadata(0));
        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register("MaxValue", typeof(int), typeof(RatingSelector), new UIPropertyMetadata(5));
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(int), typeof(RatingSelector), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, HandleRatingValueChanged));

        public static readonly RoutedEvent RatingValueChanged = EventManager.RegisterRoutedEvent("RatingValueChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<int>), typeof(RatingSelector));

        static RatingSelector()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RatingSelector), new FrameworkPropertyMetadata(typeof(RatingSelector)));
        }

        private void HandleSelectRatingValue(object sender, RoutedEventArgs e)
        {
            RatingItem item = sender as RatingItem; if (item == null) return;
            int value = item.RatingValue;
            // Clicking the star equal to the current rating clears it. With Value 3, the third
            // star sets 0 and the fourth sets 4. Set as the current value, so a one-way binding (the browser's Info
            // popup on the selected media) stays and shows the next media's rating.
            SetCurrentValue(ValueProperty, Value == value ? 0 : value);
        }

        /// <summary>
        /// Every star subscribes and compares the reported value with its own RatingValue.
        /// </summary>
        internal event EventHandler<RatingItemMouseOverEventArgs> RatingItemMouseOver;

        internal void NotifyItemMouseOver(int value, bool cancel)
        {
            // A cancel that arrives while the pointer is still over the selector comes from
            // leaving one star for another, so it is dropped to keep the preview steady. The
            // selector's own MouseLeave sends the cancel that ends it.
            if (cancel && IsMouseOver)
                return;
            if (RatingItemMouseOver != null)
                RatingItemMouseOver(this, new RatingItemMouseOverEventArgs(value, cancel));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _ratingView = GetTemplateChild(RatingViewPartName) as StackPanel;
            PupulateControl(this);
            // Leaving the whole control clears the preview on every star.
            MouseLeave += (s, e) => NotifyItemMouseOver(Value, true);
        }

        private static void PupulateControl(RatingSelector selector)
        {
            // One star per unit of range, numbered 1 to count whatever MinValue is. The defaults 0
            // and 5 give stars 1 to 5, and a range of zero or less gives no stars.
            int count = selector.MaxValue - selector.MinValue;
            for (int i = 0; i < count; i++)
            {
                RatingItem item = new RatingItem();
                item.RatingValue = i + 1;
                item.RatingSelector = selector;
                // Selection goes by index: with Value 3, indexes 0 to 2 (stars 1 to 3) start
                // selected.
                item.IsSelected = i < selector.Value;
                item.Click += selector.HandleSelectRatingValue;
                selector._ratingView.Children.Add(item);
            }
        }

        public int MinValue
        {
            get { return (int)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        public int MaxValue
        {
            get { return (int)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        public int Value
        {
            get { return (int)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Exposes the routed RatingValueChanged event under the name NewRatingValue.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<int> NewRatingValue
        {
            add { AddHandler(RatingValueChanged, value); }
            remove { RemoveHandler(RatingValueChanged, value); }
        }

        private static void HandleRatingValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RatingSelector selector = d as RatingSelector; if (selector == null) return;
            int oldValue = (int)e.OldValue; int newValue = (int)e.NewValue;
            selector.RaiseRatingValueChanged(oldValue, newValue);
            // The field is null until OnApplyTemplate runs, so the part is looked up directly.
            // With no template yet, the star update is skipped and PupulateControl applies the
            // value later.
            StackPanel stackPanel = selector._ratingView ?? (selector.GetTemplateChild(RatingViewPartName) as StackPanel); if (stackPanel == null) return;
            for (int i = 0; i < stackPanel.Children.Count; i++)
            {
                RatingItem item = stackPanel.Children[i] as RatingItem;
                // Same index rule as PupulateControl: a new value of 2 selects stars 1 and 2 and
                // deselects the rest.
                if (item != null) item.IsSelected = i < newValue;
            }
        }

        private void RaiseRatingValueChanged(int oldValue, int newValue)
        {
            RoutedPropertyChangedEventArgs<int> args = new RoutedPropertyChangedEventArgs<int>(oldValue, newValue);
            args.RoutedEvent = RatingValueChanged;
            RaiseEvent(args);
        }
    }
}
