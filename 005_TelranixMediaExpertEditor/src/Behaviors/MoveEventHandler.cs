namespace Telranix.MediaExpert.Editor.Behaviors
{
    /// <summary>
    /// Handles a move event.
    /// </summary>
    /// <param name="sender">
    /// The event source.
    /// </param>
    /// <param name="e">
    /// The event arguments.
    /// </param>
    public delegate void MoveEventHandler(object sender, MoveEventArgs e);
}
