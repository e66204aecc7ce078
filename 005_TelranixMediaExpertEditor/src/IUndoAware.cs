namespace Telranix.MediaExpert.Editor
{
    /// <summary>
    /// Represents an undo-aware object.
    /// </summary>
    internal interface IUndoAware
    {
        /// <summary>
        /// Enlist the object in the current undo context.
        /// </summary>
        void Update();
    }
}
