/*
 * Maps a file name to a MIME type through its extension, using the same mapping in both
 * directions.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using Telranix.MediaExpert.Browser.Helpers;


namespace Telranix.MediaExpert.Browser.Converters
{
    public class FilenameToMimeTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-string value becomes null before Path.GetExtension is called.
            return FileHelper.GetMimeType(Path.GetExtension(value as string));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(value, targetType, parameter, culture);
        }
    }
}
