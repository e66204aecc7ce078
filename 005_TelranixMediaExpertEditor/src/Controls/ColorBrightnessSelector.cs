/*
 * Draws a square picker for one hue, with saturation along the x axis and brightness up the y
 * axis, and moves a caller-supplied Tracker element to the current point. On first load it wraps
 * the tracker in an invisible canvas that becomes the Border's child. It also paints the
 * background from two stacked gradients, and a Hue change repaints it. Dragging with the left
 * button captures the mouse and writes Saturation and Brightness, which bind two-way by default.
 * Their change callbacks and each arrange pass move the tracker.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
namespace Telranix.MediaExpert.Editor.Controls
{
    public class ColorBrightnessSelector : Border
    {
        #region Fields
        public static readonly DependencyProperty HueProperty = DependencyProperty.Register("Hue",
            typeof(float), typeof(ColorBrightnessSelector), new UIPropertyMetadata(HandleHueChanged));
        public static readonly DependencyProperty BrightnessProperty = DependencyProperty.Register("Brightness",
            typeof(float), typeof(ColorBrightnessSelector),
            new FrameworkPropertyMetadata(0f, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnBrightnessChanged));
        public static readonly DependencyProperty SaturationProperty = DependencyProperty.Register("Saturation",
            typeof(float), typeof(ColorBrightnessSelector),
            new FrameworkPropertyMetadata(0f, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSaturationChanged));
        public static readonly DependencyProperty TrackerProperty = DependencyProperty.Register("Tracker",
            typeof(FrameworkElement), typeof(ColorBrightnessSelector), new UIPropertyMetadata());
        /// <summary>
        /// Runs from transparent at the top to opaque black at the bottom. It is built once on
        /// load, frozen, and reused by every repaint.
        /// </summary>
        private LinearGradientBrush _brightnessGradient;
        /// <summary>
        /// Stays null until Loaded, and ArrangeOverride skips tracker layout until then.
        /// </summary>
        private Canvas _trackerCanvas;
        #endregion Fields
        #region Constructors
        public ColorBrightnessSelector()
        {
            // ArrangeOverride enlarges the tracker canvas past the control's bounds, so clipping
            // keeps the overhang hidden.
            ClipToBounds = true;
            Loaded += HandleColorBrightnessSelectorLoaded;
            Focusable = true;
        }
        #endregion Constructors
        #region Properties
        public float Hue
        {
            get { return (float)GetValue(HueProperty); }
            set { SetValue(HueProperty, value); }
        }
        public float Brightness
        {
            get { return (float)GetValue(BrightnessProperty); }
            set { SetValue(BrightnessProperty, value); }
        }
        public float Saturation
        {
            get { return (float)GetValue(SaturationProperty); }
            set { SetValue(SaturationProperty, value); }
        }
        public FrameworkElement Tracker
        {
            get { return (FrameworkElement)GetValue(TrackerProperty); }
            set { SetValue(TrackerProperty, value); }
        }
        #endregion Properties
        #region Methods
        /// <summary>
        /// Makes the canvas one tracker size larger than the control and shifts it up and left by
        /// half that size. This lets the Left and Top computed below put the tracker's centre on
        /// the chosen point. The tracker size is read from its RenderSize, which is zero until the
        /// tracker has been arranged.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            base.ArrangeOverride(finalSize);
            if (_trackerCanvas != null)
            {
                _trackerCanvas.Width = finalSize.Width;
                _trackerCanvas.Height = finalSize.Height;
                var tracker = Tracker;
                if (tracker != null)
                {
                    var trackerSize = tracker.RenderSize;
                    _trackerCanvas.Width += trackerSize.Width;
                    _trackerCanvas.Height += trackerSize.Height;
                    _trackerCanvas.Margin = new Thickness(-trackerSize.Width/2, -trackerSize.Height/2, 0, 0);
                    Canvas.SetLeft(tracker, CalcXFromSaturation(tracker));
                    Canvas.SetTop(tracker, CalcYFromBrightness(tracker));
                }
            }
            return finalSize;
        }
        /// <summary>
        /// Maps Saturation 0..1 to 0..width in canvas coordinates, clamped so the tracker stays
        /// inside. Example: width 200, tracker 10 wide, Saturation 0.5: 100 - 5 = 95, which lies
        /// within -5..200; adding 5 gives 100, and the canvas's -5 margin then centres the tracker
        /// at x 100.
        /// </summary>
        private int CalcXFromSaturation(FrameworkElement tracker)
        {
            var ev = RenderSize;
            Size thumbSize = tracker.RenderSize;
            return (int)(Math.Min(ev.Width, Math.Max(-thumbSize.Width / 2, Saturation * ev.Width - thumbSize.Width / 2)) + thumbSize.Width / 2);
        }
        /// <summary>
        /// Uses the same mapping as the x position but inverted, so Brightness 1 sits at the top
        /// and 0 at the bottom.
        /// </summary>
        private int CalcYFromBrightness(FrameworkElement tracker)
        {
            var ev = RenderSize;
            Size thumbSize = tracker.RenderSize;
            return (int)(Math.Min(ev.Height, Math.Max(-thumbSize.Height / 2, (1.0f - Brightness) * ev.Height - thumbSize.Height / 2)) + thumbSize.Height / 2);
        }
        private void HandleColorBrightnessSelectorLoaded(object sender, RoutedEventArgs e)
        {
            // Runs once, because re-adding the tracker to a second canvas would fail while it
            // still has the first canvas as its parent.
            Loaded -= HandleColorBrightnessSelectorLoaded;
            var tracker = Tracker;
            // The background is invisible but non-null, so the canvas is hit-testable across its
            // whole area.
            _trackerCanvas = new Canvas
            {
                Background = new SolidColorBrush
                {
                    Color = Colors.Orange,
                    Opacity = 0
                }
            };
            if (tracker != null)
            {
                _trackerCanvas.Children.Add(tracker);
                Canvas.SetLeft(tracker, CalcXFromSaturation(tracker));
                Canvas.SetTop(tracker, CalcYFromBrightness(tracker));
            }
            Child = _trackerCanvas;
            InitBrightnessGradient();
            SetColorGradient();
        }
        private void InitBrightnessGradient()
        {
            var stops = new GradientStopCollection(2)
            {
                new GradientStop(Color.FromScRgb(0, 0, 0, 0), 0),
                new GradientStop(Color.FromScRgb(1, 0, 0, 0), 1)
            };
            _brightnessGradient = new LinearGradientBrush(stops, new Point(0, 0), new Point(0, 1));
            _brightnessGradient.Freeze();
        }
        private static void OnBrightnessChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var selector = (ColorBrightnessSelector)o;
            var tracker = selector.Tracker;
            if (tracker != null)
            {
                Canvas.SetTop(tracker, selector.CalcYFromBrightness(tracker));
            }
        }
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (e.Handled)
                return;
            // Capture keeps move events arriving while the drag leaves the control. If capture
            // fails, the click is left unhandled.
            bool captured = e.MouseDevice.Capture(this);
            if (!captured)
                return;
            UpdateValues(e.GetPosition(this));
            e.Handled = true;
        }
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (e.MouseDevice.Captured == this)
                ReleaseMouseCapture();
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Only moves that belong to a drag started here, that is while this control holds
            // capture, change the values.
            if (e.Handled || e.MouseDevice.Captured != this)
                return;
            e.Handled = true;
            UpdateValues(e.GetPosition(this));
        }
        private static void OnSaturationChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var selector = (ColorBrightnessSelector)o;
            var tracker = selector.Tracker;
            if (tracker != null)
            {
                Canvas.SetLeft(tracker, selector.CalcXFromSaturation(tracker));
            }
        }
        /// <summary>
        /// Lays a horizontal gradient from the unsaturated colour at brightness 1 on the left to
        /// the fully saturated hue on the right. The brightness gradient is drawn over it, so each
        /// point shows the colour for its saturation and brightness. The rectangle uses the
        /// RenderSize at the time of the call.
        /// </summary>
        private void SetColorGradient()
        {
            var hue = Hue;
            var hsb = new HsbColor {Alpha = 1, Brightness = 1, Saturation = 1, Hue = hue};
            var satSideColor = hsb.ToScRgbColor().ToRgbColor();
            var clrGradstop = new GradientStop(satSideColor.ToColor(), 1);
            clrGradstop.Freeze();
            var nogreyValHSB = new HsbColor {Alpha = 1, Brightness = 1, Saturation = 0, Hue = hue};
            var nogreyValnew = nogreyValHSB.ToScRgbColor().ToRgbColor();
            var clrGradstop2 = new GradientStop(nogreyValnew.ToColor(), 0);
            clrGradstop2.Freeze();
            var hsGradstops = new GradientStopCollection(2) {clrGradstop, clrGradstop2};
            hsGradstops.Freeze();
            var satGrad = new LinearGradientBrush
            {
                StartPoint = new Point(0, 0),
                EndPoint = new Point(1, 0),
                GradientStops = hsGradstops
            };
            var layer1Geo = new RectangleGeometry(new Rect(RenderSize));
            layer1Geo.Freeze();
            var clrLayer = new GeometryDrawing(satGrad, null, layer1Geo);
            satGrad.Freeze();
            var brightGrad = new GeometryDrawing(_brightnessGradient, null, layer1Geo);
            brightGrad.Freeze();
            var dg = new DrawingGroup {Children = {clrLayer, brightGrad}};
            dg.Freeze();
            var backbrush = new DrawingBrush(dg);
            backbrush.Freeze();
            Background = backbrush;
        }
        private static void HandleHueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var colorselector = (ColorBrightnessSelector)d;
            colorselector.SetColorGradient();
        }
        /// <summary>
        /// Converts the point to fractions of the control's size, clamped to 0..1, with y inverted
        /// for brightness. Example: height 200 and y 50 give Brightness 1 - 0.25 = 0.75.
        /// </summary>
        private void UpdateValues(Point point)
        {
            var tmpRenderSize = RenderSize;
            Saturation = (float)Math.Min(1, Math.Max(0, point.X / tmpRenderSize.Width));
            Brightness = 1.0f - (float)Math.Min(1, Math.Max(0, point.Y / tmpRenderSize.Height));
        }
        #endregion Methods
    }
}
