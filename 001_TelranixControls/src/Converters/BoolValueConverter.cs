using System;
using System.Windows;
using System.Windows.Data;
namespace Telranix.Controls.Converters
{
    /// <summary>
    /// Represents a Converters that the datatype is bool.
    /// </summary>
    public class BoolValueConverter : IValueConverter
    {
        private bool? _defaultValue;
        /// <summary>
        /// Gets/Sets the Default Value of a valueconverter.
        /// </summary>
        public bool? DefaultValue
        {
            get { return _defaultValue; }
            set { _defaultValue = value; }
        }
        private object _trueValue;
        /// <summary>
        /// Gets/Sets the trurevlaue of an valueconverter.
        /// </summary>
        public object TrueValue
        {
            get { return _trueValue; }
            set { _trueValue = value; }
        }
        private object _falseValue;
        /// <summary>
        /// Gets/Sets the falsevalue of an valueconverter.
        /// </summary>
        public object FalseValue
        {
            get { return _falseValue; }
            set { _falseValue = value; }
        }
        private bool _isReverse;
        /// <summary>
        /// Gets/Sets whether reverse results or not.
        /// </summary>
        public bool IsReverse
        {
            get { return _isReverse; }
            set { _isReverse = value; }
        }
        #region IValueConverter Members
        /// <summary>
        /// Converts vaue to a specified type.
        /// </summary>
        /// <param name="value">It is value to convert, in this class bool.</param>
        /// <param name="targetType">the type to convert</param>
        /// <param name="parameter">the converter parameter to use</param>
        /// <param name="culture">the culture to use in the converter</param>
        /// <returns>a converted value, or null</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // IsReverse swaps the roles: the binding source then holds the display value, and
            // ConvertTarget maps it to a bool.
            return (IsReverse) ? ConvertTarget(value) : ConvertSource(value);
        }
        /// <summary>
        /// Converts a value to the type of value.
        /// </summary>
        /// <param name="value">the value to convert</param>
        /// <param name="targetType">the type to convert</param>
        /// <param name="parameter">the converter parameter to use</param>
        /// <param name="culture">the culture to use in the converter</param>
        /// <returns>a converted value, or null</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // This mirrors Convert, so a round trip yields the original value whenever TrueValue
            // and FalseValue differ.
            return (IsReverse) ? ConvertSource(value) : ConvertTarget(value);
        }
        /// <summary>
        /// Converts to TrueValue or FalseValue.
        /// </summary>
        /// <param name="value">the value to convert</param>
        /// <returns>a converted value, or null</returns>
        private object ConvertSource(object value)
        {
            // Anything that is not a boxed bool, including null, gives null rather than either
            // display value.
            if (!(value is bool)) return null;
            return (bool)value ? TrueValue : FalseValue;
        }
        private object ConvertTarget(object value)
        {
            // Reference equality catches identical instances, including both being null, before
            // Equals is tried; a null value that matches neither property skips to the default.
            if (value == TrueValue) return true;
            if (value == FalseValue) return false;
            if (value != null)
            {
                // Equals covers boxed or separately created values that compare equal but are
                // different instances. TrueValue is checked first, so if both properties are equal
                // the result is always true.
                if (value.Equals(TrueValue)) return true;
                if (value.Equals(FalseValue)) return false;
            }
            // The cast to object keeps the branches one type, so an unset DefaultValue returns
            // null instead of a boxed nullable.
            return DefaultValue.HasValue ? DefaultValue.Value : (object)null;
        }
        #endregion
    }
}
