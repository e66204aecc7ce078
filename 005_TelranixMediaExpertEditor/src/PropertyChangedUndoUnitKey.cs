using System;
using System.Windows;

namespace Telranix.MediaExpert.Editor
{
    /// <summary>
    /// An object that can be used to represent a <see cref="Telranix.MediaExpert.Editor.PropertyChangedUndoUnit">
    /// PropertyChangedUndoUnit</see> object in <see cref="Telranix.MediaExpert.Editor.UndoTransaction">UndoTransaction</see>.
    /// </summary>
    public sealed class PropertyChangedUndoUnitKey
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyChangedUndoUnitKey"/> class.
        /// </summary>
        /// <param name="instance">The DependencyObject instance that owns the changed property.</param>
        /// <param name="property">The DependencyProperty that has changed.</param>
        public PropertyChangedUndoUnitKey(DependencyObject instance, DependencyProperty property)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }
            if (property == null)
            {
                throw new ArgumentNullException("property");
            }

            Instance = instance;
            Property = property;
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns>true if the specified object is equal to the current object; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            PropertyChangedUndoUnitKey key = obj as PropertyChangedUndoUnitKey;
            // Both parts are compared by reference, so a key matches only the same object and the
            // same property.
            return key != null && key.Property == Property && key.Instance == Instance;
        }

        /// <summary>
        /// Gets the DependencyObject instance that contains the changed property.
        /// </summary>
        public DependencyObject Instance
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the DependencyProperty that has changed.
        /// </summary>
        public DependencyProperty Property
        {
            get;
            private set;
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>The hash code for the current object.</returns>
        public override int GetHashCode()
        {
            // Must stay consistent with Equals, which uses the same two parts; the constructor
            // guarantees that neither is null.
            return Instance.GetHashCode() ^ Property.GetHashCode();
        }
    }
}
