/*
 * Turns a double into a GridLength for grid row or column sizes, with NaN meaning Auto.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;


namespace Telranix.MediaExpert.Browser.Converters
{
    public class DoubleToGridLengthConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;

            // The unboxing cast requires a boxed double; other types throw InvalidCastException.
            double doubleValue = (double)value;

            var gridLength = double.IsNaN(doubleValue) ?
                new GridLength(0, GridUnitType.Auto) :
                new GridLength(doubleValue, GridUnitType.Pixel);

            return gridLength;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only the numeric part is returned, so an Auto length that came from NaN does not
            // convert back to NaN.
            return ((GridLength)value).Value;
        }

        #endregion
    }
}
