/*
 * Converts a boolean binding value to a WPF Visibility and back, with an optional parameter that
 * inverts the mapping. Convert reads the value, works out the inversion flag from the parameter,
 * flips the result if needed and maps true to Visible and false to Collapsed. ConvertBack counts
 * only Visible as true and applies the same inversion, so both directions agree for one parameter.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Telranix.Controls.Converters
{
    public class BooleanToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not a bool, including null, counts as false, so it gives Collapsed
            // unless the parameter inverts it.
            var result = false;
            if (value is bool)
            {
                result = (bool)value;
            }
            else if (value is bool?)
            {
                var nullable = (bool?)value;
                result = (nullable.HasValue ? nullable.Value : false);
            }

            var reverseValue = false;
            if (parameter is bool)
            {
                reverseValue = (bool)parameter;
            }
            else if (parameter is bool?)
            {
                var nullable = (bool?)parameter;
                reverseValue = (nullable.HasValue ? nullable.Value : false);
            }
            else if (parameter is string)
            {
                var paramString = (string)parameter;
                // Boolean.Parse accepts "True" or "False" in any letter case and throws
                // FormatException for other text such as "yes".
                reverseValue = Boolean.Parse(paramString);
            }

            if (reverseValue)
                result = !result;

            // Hidden is never produced; for example, value true with parameter "True" is inverted
            // to false and gives Collapsed.
            return (result ? Visibility.Visible : Visibility.Collapsed);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var reverseValue = false;
            if (parameter is bool)
            {
                reverseValue = (bool)parameter;
            }
            else if (parameter is bool?)
            {
                var nullable = (bool?)parameter;
                reverseValue = (nullable.HasValue ? nullable.Value : false);
            }
            else if (parameter is string)
            {
                var paramString = (string)parameter;
                reverseValue = Boolean.Parse(paramString);
            }

            // Hidden, Collapsed and any non-Visibility value all count as false here, before the
            // inversion is applied.
            var result = ((value is Visibility) && (((Visibility)value) == Visibility.Visible));
            if (reverseValue)
                result = !result;

            return result;
        }
    }
}
