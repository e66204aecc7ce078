/*
 * Binding converter between PngInterlaceOption and bool. Only On maps to true, so Default and Off
 * both read as false, and false always converts back to Off.
 */
using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Telranix.MediaExpert.Editor.FileTypes
{
    public class PngInterlaceOptionToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (PngInterlaceOption)value == PngInterlaceOption.On;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (bool)value ? PngInterlaceOption.On : PngInterlaceOption.Off;
        }
    }
}
