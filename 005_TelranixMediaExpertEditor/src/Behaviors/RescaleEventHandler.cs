namespace Telranix.MediaExpert.Editor.Behaviors
{
    /// <summary>
    /// Handles a rescale event.
    /// </summary>
    /// <param name="sender">
    /// The event source.
    /// </param>
    /// <param name="e">
    /// The event arguments.
    /// </param>
    public delegate void RescaleEventHandler(object sender, RescaleEventArgs e);
}
