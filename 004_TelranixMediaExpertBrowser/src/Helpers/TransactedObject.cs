using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace Telranix.MediaExpert.Browser.Helpers
{
    /// <summary>
    /// Implements the memento pattern to allow cancelling changes in an object
    /// and restoring the original value.
    /// </summary>
    /// <remarks>
    /// This class uses the reflection API, which has bad performance. For large
    /// objects with several properties, we should use a different approach
    /// </remarks>
    public sealed class TransactedObject
    {
        /// <summary>
        /// Keeps the value each property had before its first change since the last accept or
        /// cancel. CancelChanges writes those values back.
        /// </summary>
        private readonly INotifyPropertyChanging _instance;
        private readonly Dictionary<string, object> _propertyValues;

        /// <summary>
        /// Initializes a new instance of the TransactedObject class.
        /// </summary>
        /// <param name="instance">The object that participates in transactions.</param>
        public TransactedObject(INotifyPropertyChanging instance)
        {
            instance.PropertyChanging += HandlePropertyChanging;
            _instance = instance;
            _propertyValues = new Dictionary<string, object>();
        }

        /// <summary>
        /// Accepts all changes made to the object. The cached values are cleared.
        /// </summary>
        public void AcceptChanges()
        {
            // The object keeps its current values. Only the saved originals are dropped.
            _propertyValues.Clear();
        }

        /// <summary>
        /// Cancels all changes made. The cached property values are restored.
        /// </summary>
        public void CancelChanges()
        {
            // Unhooked while restoring, so setters that raise PropertyChanging cannot add entries
            // to the dictionary being enumerated.
            _instance.PropertyChanging -= HandlePropertyChanging;
            try
            {
                var instanceType = _instance.GetType();
                foreach (var item in _propertyValues)
                {
                    var propertyInfo = instanceType.GetProperty(item.Key);
                    // The property must be writable. A read-only one throws here, and that ends
                    // the restore.
                    propertyInfo.SetValue(_instance, item.Value, null);
                }
            }
            finally
            {
                // Runs even if a setter throws. Any values not yet restored are then lost.
                _propertyValues.Clear();
                _instance.PropertyChanging += HandlePropertyChanging;
            }
        }

        /// <summary>
        /// PropertyChanging handler attached to the tracked property change object.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void HandlePropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            // Only the first value is kept. If Name goes "A" to "B" to "C", cancelling restores
            // "A".
            if (_propertyValues.ContainsKey(e.PropertyName))
                return;

            var propertyInfo = _instance.GetType().GetProperty(e.PropertyName);
            // Names that match no public property are not recorded, so they cannot be restored.
            if (propertyInfo == null)
                return;

            var value = propertyInfo.GetValue(_instance, null);
            _propertyValues.Add(e.PropertyName, value);
        }
    }
}
