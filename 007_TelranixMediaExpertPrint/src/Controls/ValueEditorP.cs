/*
 * A numeric input that lays out a TextBox with a unit TextBlock docked to its right. Typed text is
 * applied only on Enter or when the box loses focus: Commit parses it in the current culture,
 * assigns Value while IsValueChangedByGui is set, and rewrites the box. A coerce callback clamps
 * Value, and changes to Minimum or Maximum rerun it. The change callback reformats the box and
 * raises ValueChanged.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Telranix.MediaExpert.Print.Controls
{
    /// <summary>
    /// A number box with its unit label. Value is kept between Minimum and Maximum; every change
    /// raises ValueChanged, and IsValueChangedByGui tells whether it was typed in the box.
    /// </summary>
    public class ValueEditorP : ContentControl
    {
        public static readonly RoutedEvent ValueChangedEvent =
            EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<double>), typeof(ValueEditorP));

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double), typeof(ValueEditorP),
                                        new FrameworkPropertyMetadata(0.0, OnValueChanged, CoerceValue));

        /// <summary>
        /// Changing either bound re-coerces Value, so Value follows a new Minimum or Maximum at
        /// once; the defaults span the full double range, so no clamping happens until bounds are
        /// set.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(double), typeof(ValueEditorP),
                                        new FrameworkPropertyMetadata(double.MinValue, (d, e) => d.CoerceValue(ValueProperty)));

        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(double), typeof(ValueEditorP),
                                        new FrameworkPropertyMetadata(double.MaxValue, (d, e) => d.CoerceValue(ValueProperty)));

        /// <summary>
        /// Starts at "0" to match Value's default of 0.0, because OnValueChanged has not run yet.
        /// </summary>
        private readonly TextBox _box = new TextBox { MinWidth = 48, Text = "0" };
        private readonly TextBlock _unit = new TextBlock { Margin = new Thickness(4, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };

        public ValueEditorP()
        {
            var panel = new DockPanel();
            // The unit is docked right and added first, so the box, added last, fills the
            // remaining width as the DockPanel's last child.
            DockPanel.SetDock(_unit, Dock.Right);
            panel.Children.Add(_unit);
            panel.Children.Add(_box);
            Content = panel;
            _box.LostFocus += (s, e) => Commit();
            _box.KeyDown += (s, e) => { if (e.Key == Key.Enter) Commit(); };
        }

        public event RoutedPropertyChangedEventHandler<double> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        /// <summary>The unit label shown after the number, such as "cm" or "in.".</summary>
        public string Unit
        {
            get { return _unit.Text; }
            set { _unit.Text = value; }
        }

        /// <summary>True only while a value typed in the box is being applied.</summary>
        public bool IsValueChangedByGui { get; private set; }

        private void Commit()
        {
            double v;
            // Text that does not parse, empty text included, is replaced by the current Value, so
            // the box never keeps unparsable text.
            if (!double.TryParse(_box.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out v))
            {
                _box.Text = Value.ToString("0.##");
                return;
            }
            // The flag is set only during this assignment, so ValueChanged handlers running inside
            // it can tell the change came from the box; finally clears it even if a handler
            // throws.
            IsValueChangedByGui = true;
            try
            {
                Value = v;
                // The box is rewritten even when Value did not change: with Maximum 100 and Value
                // already 100, typing 150 coerces back to 100, OnValueChanged does not fire, and
                // without this line the box would keep showing "150".
                _box.Text = Value.ToString("0.##");
            }
            finally
            {
                IsValueChangedByGui = false;
            }
        }

        private static object CoerceValue(DependencyObject d, object baseValue)
        {
            var editor = (ValueEditorP)d;
            double v = (double)baseValue;
            // With Minimum 0 and Maximum 100, 150 becomes 100 and -3 becomes 0; Minimum is checked
            // last, so it wins if it exceeds Maximum.
            if (v > editor.Maximum) v = editor.Maximum;
            if (v < editor.Minimum) v = editor.Minimum;
            return v;
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var editor = (ValueEditorP)d;
            // "0.##" rounds to at most two decimals and drops trailing zeros, so 2.5 shows as
            // "2.5" and 1.236 as "1.24", in the current culture.
            editor._box.Text = ((double)e.NewValue).ToString("0.##");
            // Raised for every effective change, whether it comes from code or from typing.
            editor.RaiseEvent(new RoutedPropertyChangedEventArgs<double>((double)e.OldValue, (double)e.NewValue, ValueChangedEvent));
        }
    }
}
