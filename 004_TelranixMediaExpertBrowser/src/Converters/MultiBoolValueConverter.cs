/*
 * Combines several bound values with a logical AND and returns TrueValue or FalseValue.
 */
using System;
using System.Globalization;
using System.Windows.Data;


namespace Telranix.MediaExpert.Browser.Converters
{
    public class MultiBoolValueConverter : IMultiValueConverter
    {
        #region Public Methods

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var result = true;

            foreach (var item in values)
            {
                // Null entries are skipped, so an all-null or empty array yields TrueValue.
                if (item == null) continue;

                if (item.GetType() == typeof(bool))
                {
                    if ((bool)item) continue;

                    result = false;
                    break;
                }

                // A string counts as false only when it is exactly "False", compared
                // case-sensitively; other strings and other types are ignored. For example, {true,
                // null, "False"} gives FalseValue.
                if ((item.GetType() == typeof(string)) && ((string)item == "False"))
                {
                    result = false;
                    break;
                }
            }

            return result ? TrueValue : FalseValue;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Only one-way bindings are supported; every ConvertBack call throws.
            throw new Exception("Cannot convert back from a boolean to a boolean group.");
        }

        #endregion

        #region Public Properties

        public bool IsReverse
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
