/*
 * Runs its actions with a null parameter each time the associated control raises LostFocus.
 * Because LostFocus bubbles, focus leaving a child element inside the control also fires it.
 */
namespace Telranix.MediaExpert.Browser.Behaviors
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interactivity;

    public class LostFocusTrigger : TriggerBase<Control>
    {
        private void AssociatedObjectLostFocus(object sender, RoutedEventArgs e)
        {
            base.InvokeActions(null);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            if (base.AssociatedObject != null)
            {
                base.AssociatedObject.LostFocus += new RoutedEventHandler(this.AssociatedObjectLostFocus);
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            base.AssociatedObject.LostFocus -= new RoutedEventHandler(this.AssociatedObjectLostFocus);
        }
    }
}
