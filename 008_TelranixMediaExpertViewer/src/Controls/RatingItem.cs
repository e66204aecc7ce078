/*
 * One star of a RatingSelector: a toggle button that reports mouse enter and leave to its
 * selector. Through the selector's RatingItemMouseOver event it learns which star is hovered, so
 * it and every lower star can mark themselves for a hover preview. The selector sets IsSelected
 * from outside. RatingSelector must be assigned before the template is applied, and the selector
 * does this before adding the item to its panel.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telranix.MediaExpert.Viewer.Controls
{
    internal class RatingItem : System.Windows.Controls.Primitives.ToggleButton
    {
        static readonly DependencyProperty IsHigherThanCurrentRatingValueProperty = DependencyProperty.Register("IsHigherThanCurrentRatingValue", typeof(bool), typeof(RatingItem), new UIPropertyMetadata(false));
        static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(RatingItem), new UIPropertyMetadata(false));
        static readonly DependencyProperty RatingValueProperty = DependencyProperty.Register("RatingValue", typeof(int), typeof(RatingItem), new UIPropertyMetadata(1));

        static readonly DependencyProperty RatingSelectorProperty = DependencyProperty.Register("RatingSelector", typeof(RatingSelector), typeof(RatingItem));


        static RatingItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RatingItem), new FrameworkPropertyMetadata(typeof(RatingItem)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Enter sends cancel false and leave sends cancel true. The selector drops that cancel
            // while the pointer is still inside it, so moving between stars keeps the preview.
            RatingSelector.RatingItemMouseOver += RatingItemMouseOver;
            MouseEnter += (s, e) => RatingSelector.NotifyItemMouseOver(RatingValue, false);
            MouseLeave += (s, e) => RatingSelector.NotifyItemMouseOver(RatingValue, true);
        }

        private void RatingItemMouseOver(object sender, RatingItemMouseOverEventArgs e)
        {
            // True when the hover is not cancelled and the hovered value is at least this star's
            // value. Hovering star 3 marks stars 1 to 3 and clears stars 4 and 5.
            IsHigherThanCurrentRatingValue = !e.Cancel && !(e.RatingValue < RatingValue);
        }

        public bool IsHigherThanCurrentRatingValue
        {
            get { return (bool)GetValue(IsHigherThanCurrentRatingValueProperty); }
            set { SetValue(IsHigherThanCurrentRatingValueProperty, value); }
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public int RatingValue
        {
            get { return (int)GetValue(RatingValueProperty); }
            set { SetValue(RatingValueProperty, value); }
        }

        public RatingSelector RatingSelector
        {
            get { return (RatingSelector)GetValue(RatingSelectorProperty); }
            set { SetValue(RatingSelectorProperty, value); }
        }
    }
}
