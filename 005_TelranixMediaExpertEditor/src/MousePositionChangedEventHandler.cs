using System.Windows;

namespace Telranix.MediaExpert.Editor
{
    /// <summary>
    /// Represents the method that will handle mouse location changed events for
    /// the drawing surface.
    /// </summary>
    /// <param name="sender">
    /// The object where the event handler is attached.
    /// </param>
    /// <param name="e">
    /// Event data for the event.
    /// </param>
    public delegate void MousePositionChangedEventHandler(object sender, MousePositionChangedEventArgs e);
}
