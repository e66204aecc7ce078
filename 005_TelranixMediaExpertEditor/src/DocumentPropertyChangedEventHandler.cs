namespace Telranix.MediaExpert.Editor
{
    /// <summary>
    /// Handles changes in document item properties.
    /// </summary>
    /// <param name="source">
    /// The element bearing the property changed.
    /// </param>
    /// <param name="e">
    /// The event arguments.
    /// </param>
    public delegate void DocumentPropertyChangedEventHandler(DocumentItem source, DocumentPropertyChangedEventArgs e);
}
