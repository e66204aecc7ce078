/*
 * Converts between int? and int, mapping null to 0 and 0 back to null.
 */
using System;
using System.Globalization;
using System.Windows.Data;


namespace Telranix.MediaExpert.Browser.Converters
{
    [ValueConversion(typeof(int), typeof(int?))]
    public class IntNullableValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int? input = value as int?;

            return input.HasValue ? input.Value : 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing cast requires an int; any non-zero value is returned unchanged.
            int v = (int)value;
            return v == 0 ? null : value;
        }
    }
}
