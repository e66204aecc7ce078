namespace Telranix.MediaExpert.Editor.PropertySystem
{
    /// <summary>
    /// Specifies the source from which to obtain a property value.
    /// </summary>
    public enum PropertyValueSource
    {
        /// <summary>
        /// The value as defined by the current context.
        /// </summary>
        /// <remarks>
        /// <para>
        /// If the object that originated the operation is dependency object,
        /// the search execution is delegated to the object.
        /// </para>
        /// <para>
        /// If not, the search is delegated to the system implicit styles.
        /// </para>
        /// </remarks>
        Context,
        /// <summary>
        /// The value as defined by the object itself. For most implementations,
        /// this means the value is the one returned by a property getter.
        /// </summary>
        Object,
        Local = Object
    }
}
