using System;

namespace Telranix.Core
{
    /// <summary>
    /// Arguments of a selection set's Changing event, raised before the selection of T changes.
    /// </summary>
    public class SelectionSetChangingEventArgs<T> : EventArgs
    {
    }
}
