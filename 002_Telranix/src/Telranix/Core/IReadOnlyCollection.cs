/*
 * Read-only collection contract combining typed enumeration and ICollection with typed Contains
 * and CopyTo.
 */
using System.Collections;
using System.Collections.Generic;

namespace Telranix.Core
{
    public interface IReadOnlyCollection<T> : IEnumerable<T>, ICollection
    {
        bool Contains(T value);

        void CopyTo(T[] array, int index);
    }

}
