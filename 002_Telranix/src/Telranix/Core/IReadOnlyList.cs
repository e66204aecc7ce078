/*
 * Extends the read-only collection with IndexOf and a get-only indexer.
 */
using System.Collections.Generic;

namespace Telranix.Core
{
    public interface IReadOnlyList<T> : IReadOnlyCollection<T>
    {
        int IndexOf(T value);

        T this[int index] { get;}
    }
}
