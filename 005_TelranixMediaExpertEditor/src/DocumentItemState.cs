/*
 * Internal states for a document item: added, removed or unchanged.
 */
namespace Telranix.MediaExpert.Editor
{
    internal enum DocumentItemState
    {
        Added,
        Removed,
        Unchanged,
    }
}
