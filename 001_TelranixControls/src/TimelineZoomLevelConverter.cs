using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Telranix.Controls
{
    #region TimelineZoomLevelConverter

    /// <summary>
    /// Converts time to position
    /// </summary>
    internal class TimelineZoomLevelConverter : IMultiValueConverter
    {
        /// <summary>
        /// Calcs the zoom level.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <param name="time">The time.</param>
        /// <returns></returns>
        public static double CalcZoomLevel(double position, TimeSpan time)
        {
            // The zoom level is position units per second. Example: 100 at 2.5 s gives 40. A zero
            // time yields infinity or NaN.
            return position / time.TotalSeconds;
        }


        /// <summary>
        /// Converts time to position
        /// </summary>
        /// <param name="values">Required values for conversion</param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length != 2)
                throw new Exception();

            // Returns UnsetValue while either binding source is not yet available, instead of
            // casting it.
            if (values[0] == DependencyProperty.UnsetValue
             || values[1] == DependencyProperty.UnsetValue)
            {
                return DependencyProperty.UnsetValue;
            }

            TimeSpan time = (TimeSpan) values[0];
            double zoomLevel = (double) values[1];

            return ConvertTime(time, zoomLevel);
        }

        /// <summary>
        /// Converting back is not supported.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetTypes"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Converts the position.
        /// </summary>
        /// <param name="pos">The pos.</param>
        /// <param name="zoomLevel">The zoom level.</param>
        /// <returns></returns>
        public static TimeSpan ConvertPosition(double pos, double zoomLevel)
        {
            return TimeSpan.FromSeconds(pos/zoomLevel);
        }


        /// <summary>
        /// Converts the time.
        /// </summary>
        /// <param name="time">The time.</param>
        /// <param name="zoomLevel">The zoom level.</param>
        /// <returns></returns>
        public static double ConvertTime(TimeSpan time, double zoomLevel)
        {
            // Example: 2.5 s at zoom level 40 gives position 100.
            return zoomLevel*time.TotalSeconds;
        }
    }

    #endregion
}
