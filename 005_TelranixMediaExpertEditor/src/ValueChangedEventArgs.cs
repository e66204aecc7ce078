namespace Telranix.MediaExpert.Editor
{
    /// <summary>
    /// Defines a value change event arguments as a pair of old value and new value.
    /// </summary>
    public struct ValueChangedEventArgs<T>
    {
        #region Constructors

        /// <summary>
        /// Initializes default values for the value changed event arguments.
        /// </summary>
        /// <param name="oldValue">The original value.</param>
        /// <param name="newValue">The value wanted.</param>
        public ValueChangedEventArgs(T oldValue, T newValue)
            : this()
        {
            // Chaining to this() is required because a struct constructor must assign every field,
            // including the hidden backing fields of the auto-properties, before their setters can
            // be called.
            OldValue = oldValue;
            NewValue = newValue;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the value wanted.
        /// </summary>
        public T NewValue
        {
            // The setter is private, so a copy handed to a handler cannot be changed by it;
            // default(ValueChangedEventArgs) holds default(T) for both values.
            get;
            private set;
        }

        /// <summary>
        /// Gets the original value which is being replaced by the new chosen one.
        /// </summary>
        public T OldValue
        {
            get;
            private set;
        }

        #endregion
    }
}
