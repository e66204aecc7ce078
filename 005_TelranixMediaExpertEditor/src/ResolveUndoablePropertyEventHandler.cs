namespace Telranix.MediaExpert.Editor
{
    /// <summary>
    /// Handles the resolution of an undoable property.
    /// </summary>
    /// <param name="sender">
    /// The event source.
    /// </param>
    /// <param name="e">
    /// The event arguments.
    /// </param>
    public delegate void ResolveUndoablePropertyEventHandler(object sender, ResolveUndoablePropertyEventArgs e);
}
