using System;
using System.Globalization;
using System.Windows.Data;

namespace Telranix.Controls
{
    #region TimeSpanStringConverter

    /// <summary>
    /// Converts a string to a <see cref="TimeSpan"/> value and vice versa.
    /// </summary>
    /// <remarks>
    /// The string is expected to either be in form of NNN.NN for seconds (= <see cref="TimeSpan.TotalSeconds"/>) 
    /// or in the form of MM:SS:NNN for minute, second and milliseconds = (<see cref="TimeSpan.Minutes"/>,
    /// <see cref="TimeSpan.Seconds"/>, <see cref="TimeSpan.Milliseconds"/>).
    /// </remarks>
    internal class TimeSpanStringConverter : IValueConverter
    {
        private const string kstrPaddedFormat = "00";
        private bool _AllowNegativeTimes;

        #region IValueConverter Members

        /// <summary>
        /// Converts a <see cref="TimeSpan"/> value to a <see cref="String"/> object.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            ConverterMode mode = ConverterMode.Normal;
            if (parameter != null)
            {
                mode = (ConverterMode) Enum.Parse(typeof (ConverterMode), (string) parameter);
            }

            return ConvertToString((TimeSpan) value, mode);
        }

        /// <summary>
        /// Converts a <see cref="String"/> object to a <see cref="TimeSpan"/> value.
        /// </summary>
        /// <remarks>
        /// Expected string is either in form of NNN.N meaning total seconds = <see cref="TimeSpan.TotalSeconds"/> or
        /// in form of HH:MM:SS.NNN for hour, minute, second, millisecond = (<see cref="TimeSpan.Hours"/>,
        /// <see cref="TimeSpan.Minutes"/>, <see cref="TimeSpan.Seconds"/>, millsecond not represented).
        /// </remarks>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns>Returns either a valid <see cref="TimeSpan"/> or <see cref="Binding.DoNothing"/>.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string strTime = (string) value;
            object result = Binding.DoNothing;
            double dSeconds;

            // The passed culture is replaced by the current culture, so separators follow the
            // user's settings, not the binding's.
            culture = CultureInfo.CurrentCulture;
            string sSep = culture.DateTimeFormat.TimeSeparator;
            int idx = strTime.IndexOf(sSep, StringComparison.CurrentCulture);
            if (idx < 0)
            {
                // With no time separator, the text is whole seconds. A sign is accepted only when
                // AllowNegativeTimes is set.
                if (double.TryParse(strTime, AllowNegativeTimes ? NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign : NumberStyles.AllowDecimalPoint, culture, out dSeconds))
                {
                    if (double.IsNaN(dSeconds) == false && double.IsInfinity(dSeconds) == false)
                    {
                        // 10e6 equals 10,000,000 ticks per second. Example: "2.5" gives 25,000,000
                        // ticks.
                        double dTicks = dSeconds*10e6;
                        if (dTicks <= TimeSpan.MaxValue.Ticks)
                        {
                            result = new TimeSpan((long) (dTicks));
                        }
                    }
                }
            }
            else
            {
                long HH = 0, MM = 0;
                int iStart = 0;
                bool bNegative = false;

                if (AllowNegativeTimes && strTime.StartsWith(CultureInfo.CurrentCulture.NumberFormat.NegativeSign, StringComparison.CurrentCulture))
                {
                    bNegative = true;
                    // The sign is stripped and the separator position recomputed, because all
                    // later indices refer to the shortened text.
                    strTime = strTime.TrimStart().Substring(1);
                    idx = strTime.IndexOf(sSep, StringComparison.CurrentCulture);
                }

                // A second separator means hours are present. Example: "1:02:03.5" is 1 h 2 min
                // 3.5 s, while "2:03.5" is 2 min 3.5 s.
                int idxSec = strTime.IndexOf(sSep, idx + sSep.Length, StringComparison.CurrentCulture);
                if (idxSec != -1)
                {
                    long.TryParse(strTime.Substring(0, idx), NumberStyles.None, culture, out HH);

                    iStart = idx + sSep.Length;
                    idx = idxSec;
                }

                string sMinute = strTime.Substring(iStart, idx - iStart);

                string sSecs;

                // Text ending in a separator has no seconds part and leaves the result as
                // Binding.DoNothing.
                if (idx + sSep.Length < strTime.Length)
                {
                    sSecs = strTime.Substring(idx + sSep.Length);
                    if ((sMinute != null) && (sSecs != null) && long.TryParse(sMinute, NumberStyles.None, culture, out MM) &&
                        double.TryParse(sSecs, NumberStyles.AllowDecimalPoint, culture, out dSeconds))
                    {
                        if (double.IsNaN(dSeconds) == false && double.IsInfinity(dSeconds) == false)
                        {
                            // Example: HH 1, MM 2, 3.5 s gives 3723.5 s.
                            dSeconds += 60*(MM + 60*HH);
                            double dTicks = dSeconds*10e6;
                            if (dTicks <= TimeSpan.MaxValue.Ticks)
                            {
                                result = new TimeSpan((long) (dTicks)*(bNegative ? -1 : 1));
                            }
                        }
                    }
                }
            }

            // Any parse failure or out-of-range value returns Binding.DoNothing, so the bound
            // source keeps its previous value.
            return result;
        }

        /// <summary>
        /// Converts a <see cref="TimeSpan"/> value to its string representation.
        /// </summary>
        /// <param name="timeValue"><see cref="TimeSpan"/> value to convert.</param>
        /// <param name="mode"><see cref="ConverterMode"/> to use when converting.</param>
        /// <returns>Returns a <see cref="string"/> holding either the total seconds or the time value.</returns>
        public static string ConvertToString(TimeSpan timeValue, ConverterMode mode)
        {
            bool bNeg = timeValue < TimeSpan.Zero;

            if (bNeg)
            {
                // Formatting uses the magnitude, and the sign is prefixed at the end.
                timeValue = TimeSpan.Zero - timeValue;
            }

            double milliseconds = (timeValue.TotalMilliseconds%1000);
            // Example: 3,725,400 ms gives 400 ms and 3725 s, which become 1 h, 2 min, 5 s and
            // print "01:02:05.400".
            long totalSeconds = (long) (timeValue.TotalMilliseconds/1000);

            if (mode == ConverterMode.NoMilliSeconds)
            {
                // Without milliseconds the seconds round half up, so 2.5 s shows as 3.
                if (milliseconds >= 500)
                {
                    totalSeconds++;
                }
            }
            else if (EnumUtils.IsBitSet(mode, ConverterMode.TenthSecond) && milliseconds >= 950)
            {
                totalSeconds++;
                milliseconds = 0;
            }
            else if (milliseconds > 999.5)
            {
                totalSeconds++;
                milliseconds = 0;
            }
            long secs;
            long minutes = totalSeconds/60;
            long hours = minutes/60;

            secs = totalSeconds - minutes*60;
            minutes = minutes - hours*60;

            bool bHoursAdded = false;
            string result = "";
            string sPadded = "";

            // manage padding of the hours value
            if (EnumUtils.IsBitSet(mode, ConverterMode.NoLeadingZeros) == false)
            {
                sPadded = kstrPaddedFormat;
            }
            //
            // add the hours if le leading zeros are allowed, 
            // or if hours is not 0 (and no leading zeros is false, or no leadig zeros is true and hours is not 0)
            if ((EnumUtils.IsBitSet(mode, ConverterMode.NoLeadingZeros) == false) || (hours != 0) || bHoursAdded)
            {
                result += hours.ToString(sPadded, CultureInfo.CurrentCulture) +
                          CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator;
                bHoursAdded = true;
                sPadded = kstrPaddedFormat;
            }

            // manage padding of the minutes value
            if (EnumUtils.IsBitSet(mode, ConverterMode.NoLeadingZeros) == false)
            {
                sPadded = kstrPaddedFormat;
            }
            //
            // add the minutes if le leading zeros are allowed, 
            // or if minutes is not 0 (and no leading zeros is false, or no leadig zeros is true and minutes is not 0)
            if ((EnumUtils.IsBitSet(mode, ConverterMode.NoLeadingZeros) == false) || (minutes != 0) || bHoursAdded)
            {
                result += minutes.ToString(sPadded, CultureInfo.CurrentCulture) + CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator;
                bHoursAdded = true;
                sPadded = kstrPaddedFormat;
            }

            result += secs.ToString(sPadded, CultureInfo.CurrentCulture);

            // manage milliseconds
            if (EnumUtils.IsBitSet(mode, ConverterMode.NoMilliSeconds) == false)
            {
                //
                // Check for tenth format *.N
                if (EnumUtils.IsBitSet(mode, ConverterMode.TenthSecond))
                {
                    // The tenth digit rounds half up. Example: 340 ms shows as .3, and 960 ms
                    // carries into the seconds.
                    result += CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + ((long) ((milliseconds/100) + 0.5)).ToString("0", CultureInfo.CurrentCulture);
                }
                else
                {
                    // normal HH:MM:SS.mmm
                    result += CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + ((long) (milliseconds + 0.5)).ToString("000", CultureInfo.CurrentCulture);
                }
            }

            if (bNeg)
            {
                result = "-" + result;
            }

            return result;
        }

        /// <summary>
        /// Gets or sets the allow negative times.
        /// </summary>
        public bool AllowNegativeTimes { get { return _AllowNegativeTimes; } set { _AllowNegativeTimes = value; } }

        #endregion
    }

    #endregion
}
