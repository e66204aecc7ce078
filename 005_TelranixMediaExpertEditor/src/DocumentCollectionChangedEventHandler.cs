using System.Windows;

namespace Telranix.MediaExpert.Editor
{
    /// <summary>
    /// Handles changes in document collection properties.
    /// </summary>
    /// <param name="source">
    /// The element bearing the property changed.
    /// </param>
    /// <param name="e">
    /// The event arguments.
    /// </param>
    public delegate void DocumentCollectionChangedEventHandler(DocumentItem source, DocumentCollectionChangedEventArgs e);
}
