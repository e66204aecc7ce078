/*
 * Shows the watermark by swapping the box's own Background for a visual brush of a horizontal
 * panel holding the optional icon and the gray watermark text. Each text change, focus gain or
 * loss and change of Watermark or Icon reruns UpdateWatermark, which picks that brush or the saved
 * background from the text and the keyboard focus.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media;

namespace Telranix.Controls
{
    /// <summary>
    /// A text box that shows its icon and watermark text while it is empty and has no focus.
    /// </summary>
    public class WatermarkTextBox : TextBox
    {
        public static readonly DependencyProperty WatermarkProperty =
            DependencyProperty.Register("Watermark", typeof(string), typeof(WatermarkTextBox), new PropertyMetadata(null, (d, e) => ((WatermarkTextBox)d).UpdateWatermark()));

        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(UIElement), typeof(WatermarkTextBox), new PropertyMetadata(null, (d, e) => ((WatermarkTextBox)d).UpdateWatermark()));

        /// <summary>
        /// Background as first seen by UpdateWatermark, or white if none was set; it is restored
        /// when the watermark hides and also fills the watermark panel.
        /// </summary>
        private Brush _background;

        public string Watermark
        {
            get { return (string)GetValue(WatermarkProperty); }
            set { SetValue(WatermarkProperty, value); }
        }

        public UIElement Icon
        {
            get { return (UIElement)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            UpdateWatermark();
        }

        protected override void OnGotKeyboardFocus(System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            UpdateWatermark();
        }

        protected override void OnLostKeyboardFocus(System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            UpdateWatermark();
        }

        private void UpdateWatermark()
        {
            // Saved only once, because after the watermark first shows, Background holds the
            // watermark brush, which must not be taken as the background to restore.
            if (_background == null)
                _background = Background ?? Brushes.White;
            if (string.IsNullOrEmpty(Text) && !IsKeyboardFocused)
            {
                StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal, Background = _background };
                if (Icon != null)
                    panel.Children.Add(new Border { Child = new Rectangle { Width = 16, Height = 16, Fill = new VisualBrush(Icon) }, Margin = new Thickness(2, 0, 4, 0) });
                panel.Children.Add(new TextBlock { Text = Watermark, Foreground = Brushes.Gray });
                // Stretch.None with left alignment draws the panel at its natural size against the
                // left edge instead of scaling it to fill the box.
                Background = new VisualBrush(panel) { Stretch = Stretch.None, AlignmentX = AlignmentX.Left };
            }
            else
                Background = _background;
        }
    }
}
