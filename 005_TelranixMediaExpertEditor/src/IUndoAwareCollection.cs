using System.Collections;

namespace Telranix.MediaExpert.Editor
{
    /// <summary>
    /// Represents a collection that merges changes with produced by the
    /// undo/redo operations.
    /// </summary>
    public interface IUndoAwareCollection
    {
        /// <summary>
        /// Merges changes to the collection with new elements.
        /// </summary>
        /// <param name="snapshot">
        /// An enumerable containing the new collection in the same order.
        /// </param>
        void Merge(IList snapshot);
    }
}
