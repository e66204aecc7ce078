namespace Telranix.MediaExpert.Editor.Behaviors
{
    /// <summary>
    /// This enum defines which role the dragged element has when dropped.
    /// </summary>
    public enum DropPosition
    {
        /// <summary>
        /// The dragged element will becomes a sibling of the location element and be inserted before it.
        /// </summary>
        Before,

        /// <summary>
        /// The dragged element will be inserted into the location element.
        /// </summary>
        Group,

        /// <summary>
        /// The dragged element will becomes a sibling of the location element and be inserted after it.
        /// </summary>
        After
    }
}
