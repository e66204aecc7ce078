namespace Telranix.MediaExpert.Editor
{
    /// <summary>
    /// Specifies whether merging an unit may have resulted in a single unit in
    /// the context.
    /// </summary>
    public enum UndoUnitMergeResult
    {
        /// <summary>
        /// Merging the unit resulted in nothing being done or in multiple units
        /// being committed.
        /// </summary>
        MergedToNothing = 0,
        /// <summary>
        /// Merging the unit resulted in the last undo unit being extended.
        /// </summary>
        MergedIntoOneUnit = 1,
    }
}
