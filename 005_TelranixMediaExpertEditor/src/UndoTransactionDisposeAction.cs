namespace Telranix.MediaExpert.Editor
{
    /// <summary>
    /// Specifies undo transaction disposing actions.
    /// </summary>
    public enum UndoTransactionDisposeAction
    {
        /// <summary>
        /// Forcibly cancel an undo transaction when it is disposed.
        /// </summary>
        Cancel = 0,

        /// <summary>
        /// Forcibly commit an undo transaction when it is disposed.
        /// </summary>
        /// <remarks>
        /// Unit that have not been committed will discard the push request and
        /// will not be persisted after disposal (next time the context is
        /// flushed).
        /// </remarks>
        Commit = 1,
    }
}
