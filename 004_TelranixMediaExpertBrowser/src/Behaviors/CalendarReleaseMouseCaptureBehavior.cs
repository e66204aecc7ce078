/*
 * Releases mouse capture held by a calendar's CalendarItem whenever a mouse button goes up inside
 * the attached Calendar.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Telranix.MediaExpert.Browser.Behaviors
{
    /// <summary>
    /// Behavior that releases mouse capture from a Calendar's CalendarItem.
    /// </summary>
    public class CalendarReleaseMouseCaptureBehavior : Behavior<Calendar>
    {
        static void HandleCalendarMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (Mouse.Captured is CalendarItem)
            {
                Mouse.Captured.ReleaseMouseCapture();
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            // Passing true makes the handler run even for mouse-up events that parts of the
            // calendar have already marked handled.
            AssociatedObject.AddHandler(Mouse.MouseUpEvent, new MouseButtonEventHandler(HandleCalendarMouseUp), true);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            // A new delegate to the same static method compares equal, so this removes the handler
            // added in OnAttached.
            AssociatedObject.RemoveHandler(Mouse.MouseUpEvent, new MouseButtonEventHandler(HandleCalendarMouseUp));
        }
    }
}
