namespace Telranix.MediaExpert.Editor.Helpers
{
    /// <summary>
    /// Represents an object able to notify a name change.
    /// </summary>
    public interface INamedObject
    {
        /// <summary>
        /// Sets the name of the object.
        /// </summary>
        /// <value>
        /// The name of the object.
        /// </value>
        string Name
        {
            // Write-only: implementers are notified of a new name but expose no getter through
            // this interface.
            set;
        }
    }
}
