/*
 * Adapts a Comparison delegate into the comparer interfaces, so a lambda can be passed to APIs
 * that take an IComparer or IComparer<T>. A null delegate is rejected in the constructor, so
 * Compare never has to check for one.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Telranix.MediaExpert.Browser.Helpers
{
    public class RelayComparer : IComparer
    {
        private readonly Comparison<object> _comparison;

        public RelayComparer(Comparison<object> comparison)
        {
            if (comparison == null)
            {
                throw new ArgumentNullException("comparison");
            }
            _comparison = comparison;
        }
         
        public int Compare(object x, object y)
        {
            return _comparison(x, y);
        }
    }

    public class RelayComparer<T> : IComparer<T>, IComparer
    {
        private readonly Comparison<T> _comparison;

        public RelayComparer(Comparison<T> comparison)
        {
            if (comparison == null)
            {
                throw new ArgumentNullException("comparison");
            }
            _comparison = comparison;
        }

        public int Compare(T x, T y)
        {
            return _comparison(x, y);
        }

        /// <summary>
        /// Lets the generic comparer serve non-generic callers; an argument that cannot be cast to
        /// T makes the cast throw.
        /// </summary>
        public int Compare(object x, object y)
        {
            return Compare((T)x, (T)y);
        }
    }
}
