/*
 * Maps booleans to configurable TrueValue and FalseValue objects and back, with IsReverse swapping
 * which direction each method performs.
 */
using System;
using System.Globalization;
using System.Windows.Data;


namespace Telranix.MediaExpert.Browser.Converters
{
    public class BoolValueConverter : IValueConverter
    {
        #region Private Methods

        private object ConvertSource(object value)
        {
            // Non-bool input, including null, converts to null.
            if (!(value is bool))
                return null;

            return ((bool)value) ? TrueValue : FalseValue;
        }

        private object ConvertTarget(object value)
        {
            // Reference equality is tried first, so a null value matches a null TrueValue or
            // FalseValue before Equals is needed; TrueValue wins when both match.
            if (TrueValue == value)
                return true;

            if (FalseValue == value)
                return false;

            if (value != null)
            {
                if (value.Equals(TrueValue))
                    return true;

                if (value.Equals(FalseValue))
                    return false;
            }

            // Unmatched values fall back to DefaultValue, or null when it is unset; for example,
            // with TrueValue "Yes", FalseValue "No" and DefaultValue false, "Maybe" gives false.
            return (DefaultValue != null) ? DefaultValue.Value : (bool?)null;
        }

        #endregion

        #region Public Methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !IsReverse ?
                    ConvertSource(value) :
                    ConvertTarget(value) ;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !IsReverse ?
                     ConvertTarget(value) :
                     ConvertSource(value) ;
        }

        #endregion

        #region Public Properties

        public bool IsReverse
        {
            get;
            set;
        }

        public bool? DefaultValue
        {
            get;
            set;
        }

        public object TrueValue
        {
            get;
            set;
        }

        public object FalseValue
        {
            get;
            set;
        }

        #endregion
    }
}
