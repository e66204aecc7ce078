/*
 * Converts a nullable bool to a plain bool in both directions, with null mapping to false and an
 * optional string parameter inverting the result.
 */
using System;
using System.Globalization;
using System.Windows.Data;


namespace Telranix.MediaExpert.Browser.Converters
{
    public class NullableBoolValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var source = value as bool?;

            var inverse = false;
            // bool.TryParse ignores case, so "true" or "True" inverts the result; an unparseable
            // string leaves inverse false, and a non-string parameter throws InvalidCastException.
            if (parameter != null)
                bool.TryParse((string)parameter, out inverse);

            // Null or non-bool values count as false; for example, null with parameter "True"
            // returns true.
            var target = (source != null) && source.Value;

            return inverse ? !target : target;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var source = value as bool?;

            var inverse = false;
            if (parameter != null)
                bool.TryParse((string)parameter, out inverse);

            var target = (source != null) && source.Value;

            return inverse ? !target : target;
        }
    }
}
