namespace Telranix.MediaExpert.Editor.Behaviors
{
    /// <summary>
    /// Handles a move review event.
    /// </summary>
    /// <param name="sender">
    /// The event source.
    /// </param>
    /// <param name="e">
    /// The event arguments.
    /// </param>
    public delegate void ReviewMoveEventHandler(object sender, ReviewMoveEventArgs e);
}
