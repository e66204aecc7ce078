/*
 * Turns a byte count into text in the largest 1024-based unit that the count exceeds by more than
 * a fifth, filling a per-unit format string from the resources with the scaled number; converting
 * back is not supported.
 */
namespace Telranix.MediaExpert.Browser.Converters {
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using Properties;

    [ValueConversion(typeof(long), typeof(string))]
    public class FileSizeToStringConverter : IValueConverter {
        private const long KbValue = 1024L;
        private const long MbValue = 1048576L;
        private const long GbValue = 1073741824L;
        private const long TbValue = 1099511627776L;
        /// <summary>
        /// A unit is chosen only when the size is above 1.2 of it: 1200 bytes stays in bytes
        /// because 1024 × 1.2 = 1228.8, while 1536 bytes becomes 1.5 kilobytes.
        /// </summary>
        private const double Threashold = 1.2;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            long size = (long)value;
            string format;
            float divider;

            if (size > (TbValue * Threashold)) {
                format = Resources.TBSize;
                divider = TbValue;
            } else if (size > (GbValue * Threashold)) {
                format = Resources.GBSize;
                divider = GbValue;
            } else if (size > (MbValue * Threashold)) {
                format = Resources.MBSize;
                divider = MbValue;
            } else if (size > (KbValue * Threashold)) {
                format = Resources.KBSize;
                divider = KbValue;
            } else {
                format = Resources.ByteSize;
                divider = 1;
            }

            // Float division, then formatting with at most two decimals and at least one integer
            // digit in the given culture, so 1536 / 1024 gives "1.5" and 2048 / 1024 gives "2".
            var convertedSize = size / divider;

            return String.Format(format, convertedSize.ToString("#####0.##", culture));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
