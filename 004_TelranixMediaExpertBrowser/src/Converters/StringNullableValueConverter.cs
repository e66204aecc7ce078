/*
 * Converts a null string to empty for display, and empty text back to null when it is written to
 * the source.
 */
using System;
using System.Globalization;
using System.Windows.Data;


namespace Telranix.MediaExpert.Browser.Converters
{
    public class StringNullableValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return string.Empty;

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value whose ToString is empty maps back to null; other values are returned
            // unchanged.
            if (string.IsNullOrEmpty(value.ToString()))
                return null;

            return value;
        }
    }
}
