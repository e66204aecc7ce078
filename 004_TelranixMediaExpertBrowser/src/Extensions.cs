using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;
using System.Text;

namespace Telranix.MediaExpert.Browser
{
    public static class Extensions
    {
        /// <summary>
        /// Returns the supplied string with all Accents removed e.g. "Crème brûlée" becomes "Creme brulee"
        /// </summary>
        /// <remarks>
        /// This method is expensive to perform; use sparingly.
        /// </remarks>
        /// <param name="value">The string to process.</param>
        /// <returns>The string with accents removed.</returns>
        public static string RemoveAccent(this string value)
        {
            // Encodes with the ISO-8859-8 code page and reads the bytes back with the same code page;
            // accented letters map to their base letters while the code page's own characters round-trip.
            byte[] tempBytes = Encoding.GetEncoding("ISO-8859-8").GetBytes(value);
            return Encoding.GetEncoding("ISO-8859-8").GetString(tempBytes);
        }

        /// <summary>    
        //  Returns the zero-based index of the first occurrence 
        //  of a value in the sourece array.
        /// </summary>
        /// <typeparam name="T">Type of item in the array.</typeparam>
        /// <param name="source">Source array.</param>
        /// <param name="value">Value to find.</param>
        /// <returns></returns>
        public static int IndexOf<T>(
            this IEnumerable<T> source,
            T value,
            IEqualityComparer<T> comparer = null)
        {
            if (source == null)
                throw new ArgumentNullException("source");

            if (comparer == null)
                comparer = EqualityComparer<T>.Default;
            // Position counts every item enumerated, so it matches a list index only for ordered
            // sources; -1 means no match, including for an empty source.
            int index = 0;
            foreach (T item in source)
            {
                if (comparer.Equals(item, value))
                    return index;
                index++;
            }

            return -1;
        }

        /// <summary>
        /// Converts the specified sequence to a new observable collection of 
        /// the same type.
        /// </summary>
        /// <typeparam name="T">The item type.</typeparam>
        /// <param name="enumerable">The enumerable source.</param>
        /// <returns>The observable collection.</returns>
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> enumerable)
        {
            var oc = new ObservableCollection<T>();
            // A null sequence throws on enumeration rather than with an argument check.
            foreach (T item in enumerable)
                oc.Add(item);
            return oc;
        }

        /// <summary>
        /// Converts the specified sequence to a <see cref="HashSet{T}"/> .
        /// </summary>
        /// <typeparam name="T">The item type.</typeparam>
        /// <param name="enumerable">The enumerable source.</param>
        /// <returns>The hash set.</returns>
        public static HashSet<T> ToHashSet<T>(this IEnumerable<T> enumerable)
        {
            var oc = new HashSet<T>();
            // Duplicates are dropped silently because HashSet.Add returns false for them.
            foreach (T item in enumerable)
                oc.Add(item);
            return oc;
        }

        #region Binding convenience functions

        /// <summary>
        /// Creates a new binding that sets the specified <paramref name="targetProperty"/>
        /// to the given <paramref name="sourceProperty"/> of the specified <paramref name="source"/> and
        /// returns it.
        /// </summary>
        /// <param name="target">The target object that will set its <paramref name="targetProperty"/> property.</param>
        /// <param name="targetProperty">The target property that has its value set by the source property.</param> 
        /// <param name="source">The source object that provides the active value in the binding.</param>
        /// <param name="sourceProperty">The source property that provides the active value in the binding.</param>
        /// <returns>The created binding.</returns>
        public static Binding Bind(
            this DependencyObject target,
            DependencyProperty targetProperty,
            DependencyObject source,
            DependencyProperty sourceProperty)
        {
            // Default mode lets the target property's metadata pick the binding direction.
            return Bind(target, targetProperty, source, sourceProperty, BindingMode.Default);
        }

        /// <summary>
        /// Creates a new binding that sets the specified <paramref name="targetProperty"/>
        /// to the given <paramref name="sourceProperty"/> of the specified <paramref name="source"/> and
        /// returns it.
        /// </summary>
        /// <param name="target">The target object that will set its <paramref name="targetProperty"/> property.</param>
        /// <param name="targetProperty">The target property that has its value set by the source property.</param> 
        /// <param name="source">The source object that provides the active value in the binding.</param>
        /// <param name="sourceProperty">The source property that provides the active value in the binding.</param>
        /// <param name="mode">The binding mode.</param>
        /// <returns>The created binding.</returns>
        public static Binding Bind(
            this DependencyObject target,
            DependencyProperty targetProperty,
            DependencyObject source,
            DependencyProperty sourceProperty,
            BindingMode mode)
        {
            if (source == null) throw new ArgumentNullException("source");
            if (sourceProperty == null) throw new ArgumentNullException("sourceProperty");

            // The path is built from the DependencyProperty object, not its name, so attached or
            // same-named properties resolve exactly.
            var p = new PropertyPath(sourceProperty);
            var b = new Binding
            {
                Mode = mode,
                Path = p,
                Source = source
            };
            BindingOperations.SetBinding(target, targetProperty, b);
            return b;
        }

        /// <summary>
        /// Creates a new binding that sets the specified <paramref name="targetProperty"/>
        /// to the given <paramref name="path"/> of the specified <paramref name="source"/> and
        /// returns it.
        /// </summary>
        /// <param name="target">The target object that will set its <paramref name="targetProperty"/> property.</param>
        /// <param name="targetProperty">The target property that has its value set by the source property.</param> 
        /// <param name="source">The source object that provides the active value in the binding.</param>
        /// <param name="path">The source path that provides the active value in the binding.</param>
        /// <returns>The created binding.</returns>
        public static Binding Bind(
            this DependencyObject target,
            DependencyProperty targetProperty,
            object source,
            string path)
        {
            // Unlike the property-based overload, the string-path overload defaults to TwoWay.
            return Bind(target, targetProperty, source, path, BindingMode.TwoWay);
        }

        /// <summary>
        /// Creates a new binding that sets the specified <paramref name="targetProperty"/>
        /// to the given <paramref name="path"/> of the specified <paramref name="source"/> and
        /// returns it.
        /// </summary>
        /// <param name="target">The target object that will set its <paramref name="targetProperty"/> property.</param>
        /// <param name="targetProperty">The target property that has its value set by the source property.</param> 
        /// <param name="source">The source object that provides the active value in the binding.</param>
        /// <param name="path">The source path that provides the active value in the binding.</param>
        /// <param name="mode">The binding mode.</param>
        /// <returns>The created binding.</returns>
        public static Binding Bind(
            this DependencyObject target,
            DependencyProperty targetProperty,
            object source,
            string path,
            BindingMode mode)
        {
            if (source == null) throw new ArgumentNullException("source");
            if (path == null) throw new ArgumentNullException("path");

            var b = new Binding(path)
            {
                Mode = mode,
                Source = source
            };
            BindingOperations.SetBinding(target, targetProperty, b);
            return b;
        }

        #endregion
    }
}
