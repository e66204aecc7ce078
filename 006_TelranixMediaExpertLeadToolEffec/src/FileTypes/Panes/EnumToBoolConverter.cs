/*
 * Converts between an enum property and a bool so that each radio button can bind to one enum
 * value, with the converter parameter naming the member that button stands for. Convert reports
 * whether the value equals that member, and ConvertBack writes the member back only when the
 * button becomes checked.
 */
namespace Telranix.MediaExpert.LeadToolEffects.FileTypes.Panes
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    public sealed class EnumToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var v = parameter as string;
            if (v == null)
            {
                return DependencyProperty.UnsetValue;
            }

            // A value that is not a defined member of its enum gives UnsetValue, not false.
            if (!Enum.IsDefined(value.GetType(), value))
            {
                return DependencyProperty.UnsetValue;
            }

            object check;
            try
            {
                // With the value Uncompressed, the parameter "Uncompressed" gives true and any
                // other member name gives false. A name the enum lacks is caught below and also
                // gives false.
                check = Enum.Parse(value.GetType(), v);
            }
            catch (ArgumentException)
            {
                return false;
            }

            return check.Equals(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var v = parameter as string;
            // An unchecked radio button (its group unchecks it when another is checked) leaves the
            // value alone.
            if (!true.Equals(value))
            {
                return Binding.DoNothing;
            }
            if (v != null)
            {
                // Parses the parameter as a member of targetType and writes it back.
                return Enum.Parse(targetType, v);
            }

            // The button is checked but there is no parameter, so there is no member to write and
            // the binding gets UnsetValue.
            return DependencyProperty.UnsetValue;
        }
    }
}
