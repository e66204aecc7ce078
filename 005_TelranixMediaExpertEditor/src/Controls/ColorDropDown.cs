/*
 * A templated control with a two-way Color and an IsOpened flag that behaves like a drop-down.
 * Opening takes mouse capture for its whole subtree so that clicks anywhere reach it, and closing
 * releases that capture. Class-level handlers run even for handled events; they keep capture while
 * the drop-down is open and close it on a click whose source is the control itself.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
namespace Telranix.MediaExpert.Editor.Controls
{
    public sealed class ColorDropDown : Control
    {
        #region Fields
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color",
            typeof(Color), typeof(ColorDropDown),
            new FrameworkPropertyMetadata(Colors.Black, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty IsAlphaEnabledProperty = DependencyProperty.Register("IsAlphaEnabled",
            typeof(bool), typeof(ColorDropDown), new UIPropertyMetadata(true));
        public static readonly DependencyProperty IsOpenedProperty = DependencyProperty.Register("IsOpened",
            typeof(bool), typeof(ColorDropDown),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsOpenedChanged));
        #endregion Fields
        #region Constructors
        static ColorDropDown()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ColorDropDown), new FrameworkPropertyMetadata(typeof(ColorDropDown)));
            // The final true makes these handlers run even when a child has already handled the
            // event.
            EventManager.RegisterClassHandler(typeof(ColorDropDown), Mouse.MouseDownEvent, new MouseButtonEventHandler(OnMouseButtonDown), true);
            EventManager.RegisterClassHandler(typeof(ColorDropDown), Mouse.LostMouseCaptureEvent, new MouseEventHandler(OnLostMouseCapture), true);
        }
        #endregion Constructors
        #region Methods
        /// <summary>
        /// Retakes capture when it was lost to nothing while the drop-down is still open, for
        /// example after a child captured and then released the mouse. Capture that moved to a
        /// descendant is left alone.
        /// </summary>
        private static void OnLostMouseCapture(object sender, MouseEventArgs e)
        {
            var cps = (ColorDropDown)sender;
            if (cps.IsMouseCaptureWithin)
            {
                return;
            }
            if (!cps.IsOpened)
            {
                return;
            }
            if (Mouse.Captured == null)
            {
                Mouse.Capture(cps, CaptureMode.SubTree);
            }
            e.Handled = true;
        }
        private static void OnMouseButtonDown(object sender, MouseButtonEventArgs e)
        {
            var colorPickerSurface = (ColorDropDown)sender;
            // Every mouse-down that reaches the control is marked handled, whether or not it
            // closes the drop-down.
            e.Handled = true;
            if (!colorPickerSurface.IsKeyboardFocusWithin)
            {
                colorPickerSurface.Focus();
            }
            // While the control holds capture, WPF reports a click outside its subtree with the
            // control as original source, so that click closes it. A click on a child carries that
            // child as source and keeps the drop-down open.
            if (Mouse.Captured == colorPickerSurface && e.OriginalSource == colorPickerSurface)
            {
                colorPickerSurface.IsOpened = false;
            }
        }
        #endregion Methods
        #region Properties
        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }
        public bool IsAlphaEnabled
        {
            get { return (bool)GetValue(IsAlphaEnabledProperty); }
            set { SetValue(IsAlphaEnabledProperty, value); }
        }
        public bool IsOpened
        {
            get { return (bool)GetValue(IsOpenedProperty); }
            set { SetValue(IsOpenedProperty, value); }
        }
        private static void OnIsOpenedChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            // Capture is released only when this control itself holds it, so capture held by a
            // child or by another element is not taken away.
            var isOpened = (bool)e.NewValue;
            var cps = (ColorDropDown)o;
            if (isOpened)
            {
                Mouse.Capture(cps, CaptureMode.SubTree);
            }
            else if (cps.IsMouseCaptured)
            {
                cps.ReleaseMouseCapture();
            }
        }
        #endregion Properties
    }
}
