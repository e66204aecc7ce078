using System.Windows;

namespace Telranix.MediaExpert.Editor.PropertySystem
{
    /// <summary>
    /// Provides information on when and how a dependency property value has changed.
    /// </summary>
    public struct BindableObjectPropertyChangedEventArgs
    {
        /// <summary>
        /// Identifies the property that was changed.
        /// </summary>
        public readonly DependencyProperty Property;

        /// <summary>
        /// Gets the old property value.
        /// </summary>
        public readonly object OldValue;

        /// <summary>
        /// Gets the new property value.
        /// </summary>
        public readonly object NewValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="BindableObjectPropertyChangedEventArgs"/> structure.
        /// </summary>
        /// <param name="property">
        /// The dependency property.
        /// </param>
        /// <param name="oldValue">
        /// The old value of the dependency property.
        /// </param>
        /// <param name="newValue">
        /// The new value of the dependency property.
        /// </param>
        public BindableObjectPropertyChangedEventArgs(DependencyProperty property, object oldValue, object newValue)
        {
            // The struct holds only what this constructor sets; a default instance has a null
            // property and null values.
            NewValue = newValue;
            OldValue = oldValue;
            Property = property;
        }
    }
}
