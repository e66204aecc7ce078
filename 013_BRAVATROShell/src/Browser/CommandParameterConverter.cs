/*
 * Pairs a bound element, or the element in an ItemsControl's DataContext, with a
 * semicolon-separated tag id string as one key/value pair for a multi-binding command parameter;
 * converting back is not supported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using Telranix.MediaExpert.Browser;
using System.Globalization;
using System.Windows.Controls;

namespace BRAVATRO.Shell.Browser
{
    public class CommandParameterConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            ElementInstance element = null;

            var elementInstance = values[0] as ElementInstance;
            if (elementInstance != null)
            {
                element = elementInstance;
            }

            var itemsControl = values[0] as ItemsControl;
            if (itemsControl != null)
            {
                element = (ElementInstance)(itemsControl).DataContext;
            }

            // For example "a;b" gives ["a","b"], and an empty string gives one empty entry.
            var tagIds = ((string)values[1]).Split(';').ToList();

            return new KeyValuePair<ElementInstance, List<string>>(element, tagIds);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
