/*
 * Joins a sequence of strings, or of other objects by their ToString text, into one string with
 * Separator between items, optionally sorted by the converter parameter. Null or empty input,
 * sequences that match neither shape, and target types other than string all yield
 * DependencyProperty.UnsetValue, which a WPF binding treats as having no value.
 */
namespace Telranix.MediaExpert.Browser.Converters {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Data;

    [ValueConversion(typeof(ICollection), typeof(string))]
    public class ListToStringConverter : IValueConverter {
        public ListToStringConverter() {
            Separator = ", ";
        }

        public string Separator {
            get;
            set;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            var items = value as IEnumerable<string>;

            // The string sequence is tried first, and a null or empty one falls through to the
            // object path. Sequences of reference types match IEnumerable<object> by covariance,
            // but a List<int>, for example, does not and returns UnsetValue.
            if (items == null || items.Count() == 0) {
                var list = value as IEnumerable<object>;
                if (list == null || list.Count() == 0) {
                    return DependencyProperty.UnsetValue;
                } else {
                    items = list.Cast<object>().Select(t => t.ToString()).ToList();

                    if (items == null || items.Count() == 0) {
                        return DependencyProperty.UnsetValue;
                    }
                }
            }

            // String is sealed, so only a target type of exactly string passes here; a binding
            // that targets object also gets UnsetValue.
            if (!typeof(string).IsAssignableFrom(targetType)) {
                return DependencyProperty.UnsetValue;
            }

            List<string> lst = items.ToList();

            // A non-null parameter must be a string or the cast throws. "SortAscending" and
            // "SortDescending" sort with string.CompareTo, which follows the current culture, and
            // any other text keeps the source order.
            if (parameter != null) {
                string sortMode = (string)parameter;
                if (sortMode == "SortAscending") {
                    lst.Sort((obj1, obj2) => obj1.CompareTo(obj2));
                }
                if (sortMode == "SortDescending") {
                    lst.Sort((obj1, obj2) => obj2.CompareTo(obj1));
                }
            }

            var builder = new StringBuilder();

            foreach (var item in lst) {
                // The separator goes only between items, so ["b","a"] with "SortAscending" gives
                // "a, b".
                if (builder.Length > 0) {
                    builder.Append(Separator);
                }
                var str = System.Convert.ToString(item, culture);
                builder.Append(str);
            }
            return builder.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
