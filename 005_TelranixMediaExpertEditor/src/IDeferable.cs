using System;

namespace Telranix.MediaExpert.Editor
{
    /// <summary>
    /// Represents an elements which can defer some operation; allowing
    /// to add and remove objects in the visual tree without updating
    /// immediatly bindings.
    /// </summary>
    public interface IDeferable
    {
        /// <summary>
        /// Defers the operation.
        /// </summary>
        /// <returns>
        /// The transaction that controls the operation deferral.
        /// </returns>
        IDisposable Defer();
    }
}
