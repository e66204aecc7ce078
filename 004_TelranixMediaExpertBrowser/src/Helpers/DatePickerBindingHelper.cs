/*
 * Lets XAML opt a DatePicker into pushing its SelectedDate binding to the source as soon as its
 * calendar popup closes. Setting the attached UpdateSourceOnChange flag to true subscribes one
 * shared static handler to CalendarClosed, and setting it to false removes it again.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telranix.MediaExpert.Browser.Helpers
{
    public class DatePickerBindingHelper
    {
        public static bool GetUpdateSourceOnChange(DependencyObject obj)
        {
            return (bool)obj.GetValue(UpdateSourceOnChangeProperty);
        }
        
        public static void SetUpdateSourceOnChange(DependencyObject obj, bool value)
        {
            obj.SetValue(UpdateSourceOnChangeProperty, value);
        }        
        
        public static readonly DependencyProperty UpdateSourceOnChangeProperty =
	        DependencyProperty.RegisterAttached("UpdateSourceOnChange", typeof(bool), typeof(DatePickerBindingHelper), new PropertyMetadata(false, OnPropertyChanged));        
        
        /// <summary>
        /// Runs only when the flag's value actually changes, so setting true twice does not attach
        /// the handler twice; on any element that is not a DatePicker it does nothing.
        /// </summary>
        private static void OnPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            DatePicker picker = obj as DatePicker;
            if (picker == null)
                return;

            if ((bool)e.NewValue)
                picker.CalendarClosed += picker_CalendarClosed;
            else
                picker.CalendarClosed -= picker_CalendarClosed;
        }
        
        private static void picker_CalendarClosed(object sender, RoutedEventArgs e)
        {
            DatePicker picker = sender as DatePicker;
            if (picker == null)
                return;

            // A picker with no binding on SelectedDate returns null here, and closing its calendar
            // is then a no-op.
            var bindingExpression = picker.GetBindingExpression(DatePicker.SelectedDateProperty);
            if (bindingExpression != null)
                bindingExpression.UpdateSource();
        }
    }
}
