/*
 * Converts between an enum value and a bool for controls such as radio buttons. The converter
 * parameter names one enum member: Convert reports whether the value is that member, and
 * ConvertBack produces that member when the control is checked.
 */
namespace Telranix.MediaExpert.Editor.FileTypes
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    public sealed class EnumToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A missing or non-string parameter gives UnsetValue, so the binding falls back as if
            // no value were produced.
            var enumParameter = parameter as string;
            if (enumParameter == null)
            {
                return DependencyProperty.UnsetValue;
            }

            // A value with no named member, such as a cast out-of-range number, also gives
            // UnsetValue.
            if (!Enum.IsDefined(value.GetType(), value))
            {
                return DependencyProperty.UnsetValue;
            }

            object valueDefinedInEnum;
            try
            {
                // The parameter is parsed in the value's own enum type. For a value B, the
                // parameter "B" gives true, "C" gives false, and a name that is not a member makes
                // Parse throw, which is turned into false.
                valueDefinedInEnum = Enum.Parse(value.GetType(), enumParameter);
            }
            catch (ArgumentException)
            {
                return false;
            }

            return valueDefinedInEnum.Equals(value);
        }

        /// <summary>
        /// Sets the enum to the parameter's member when checked; an unchecked radio button (its group
        /// unchecks it when another is checked) leaves the value alone.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var enumParameter = parameter as string;

            if (!true.Equals(value))
                return Binding.DoNothing;
            // A checked control yields the member named by the parameter, parsed as targetType. An
            // unknown name lets Enum.Parse's ArgumentException propagate, and a non-string
            // parameter gives UnsetValue.
            return enumParameter != null
                ? Enum.Parse(targetType, enumParameter)
                : DependencyProperty.UnsetValue;
        }
    } // EnumToBoolConverter
} // namespace Telranix.MediaExpert.Editor.FileTypes
