using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace Telranix.MediaExpert.Browser.Behaviors
{
    /// <summary>
    /// Behavior to handle bring into view on a visual 
    /// when it is being resized to a larger measure.
    /// </summary>
    public class BringIntoViewWhenSizeChangedBehavior : Behavior<FrameworkElement>
    {
        void HandleSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Only growth on either axis brings the element into view; shrinking or an equal size
            // does nothing.
            if (e.NewSize.Width > e.PreviousSize.Width || e.NewSize.Height > e.PreviousSize.Height)
            {
                AssociatedObject.BringIntoView();
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.SizeChanged += HandleSizeChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.SizeChanged -= HandleSizeChanged;
        }
    }
}
