/*
 * A color picker that samples the pixel under the pointer from a wheel image on a canvas. It
 * records the pixel as SelectedColor, derives two scaled angles from it, and raises ColorChanged.
 * Pressing captures the mouse and samples at once, and dragging keeps sampling until release.
 * Position is both output and input: UpdateAnglePosition sets it, and its change callback calls
 * UpdateAnglePosition again. That nested pass assigns an equal Position, so no further callback
 * fires and the recursion stops. Points outside the bitmap or outside the inscribed circle leave
 * every value unchanged.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Cursors=System.Windows.Input.Cursors;

namespace Telranix.MediaExpert.LeadToolEffects.Controls
{
    /// <summary>
    /// Interaction logic for ColorWheel.xaml
    /// </summary>
    public partial class ColorWheel : UserControl
    {
        /// <summary>
        /// True between press and release, so moves only sample while dragging.
        /// </summary>
        private bool _isMouseDown;

        public ColorWheel()
        {
            InitializeComponent();
            Loaded += HandleColorWheelLoaded;
        }

        private void HandleColorWheelLoaded(object sender, RoutedEventArgs e)
        {
            Loaded -= HandleColorWheelLoaded;
            // Sets the start point once after loading. The Position callback samples there, giving
            // SelectedColor and the angles their first values, and unsubscribing stops a reload
            // from resetting them.
            Position = new Point(27, 15);
        }

        private void HandleMouseDown(object sender, MouseButtonEventArgs e)
        {
            _isMouseDown = true;
            // Capture keeps move and up events coming while the pointer is outside the control.
            Mouse.Capture(sender as IInputElement);
            HandleMouseMove(sender, e);
        }

        private void HandleMouseMove(object sender, MouseEventArgs e)
        {
            if (!_isMouseDown)
                return;
            Point point = Mouse.GetPosition(CanvImage);
            UpdateAnglePosition(point);
        }

        private void HandleMouseUp(object sender, MouseButtonEventArgs e)
        {
            _isMouseDown = false;
            Mouse.Capture(null);
        }

        private void UpdateAnglePosition(Point point)
        {
            var imgsrc = (BitmapSource)ColorImage.Source;
            // Scales canvas coordinates into the image's size by the ratio of the two widths and
            // heights. Example: canvas 200 wide, image 400 wide, X 50 gives px 100.
            int px = (int)(point.X*imgsrc.Width/CanvImage.Width);
            int py = (int)(point.Y*imgsrc.Height/CanvImage.Height);
            // Rejects points off the bitmap so the one-pixel crop below stays in range.
            if(point.X < 0 || point.Y < 0 || px >= imgsrc.PixelWidth || py >= imgsrc.PixelHeight)
                return;
            var cb = new CroppedBitmap(imgsrc, new Int32Rect(px,
                                                             py, 1, 1));
            var arr = new byte[4];
            // Copies one pixel with a stride of 4 bytes. The bytes are read as blue, green, red,
            // which assumes a 32-bit BGR-ordered source.
            cb.CopyPixels(arr, 4, 0);
            double x1 = point.X;
            double y1 = point.Y;
            double center_x = CanvImage.Width/2;
            double center_y = CanvImage.Height/2;
            // Half the canvas width as radius makes the circle inscribed, so the image corners
            // outside it are ignored.
            double radius = CanvImage.Width/2;

            double distance = System.Math.Sqrt((x1 - center_x)*(x1 - center_x) + (y1 - center_y)*(y1 - center_y));

                    
            if (distance<=radius)
            {
                // Moves the marker with a 2-unit offset up and left of the point.
                ellipsePixel.SetValue(Canvas.LeftProperty, x1 - 2);
                ellipsePixel.SetValue(Canvas.TopProperty, y1 - 2);
                Position = new Point(x1, y1);
                CanvImage.InvalidateVisual();
                // The previous color is kept for the event arguments.
                Color old = SelectedColor;
                SelectedColor = Color.FromArgb(255, arr[2], arr[1], arr[0]);
                int red = arr[2];
                int gres = arr[1];
                int blue = arr[0];
                // Black makes r zero, and pure blue makes the alpha denominator zero. Atan2 then
                // gives zero for the undefined angle.
                double r = System.Math.Sqrt(red * red + gres * gres + blue * blue);
                // beta is the angle of the color vector away from the blue axis, and alpha is its
                // angle within the red-green plane.
                double beta = System.Math.Atan2(System.Math.Sqrt(red * red + gres * gres), blue);
                double alpha = System.Math.Atan2(gres, red);
                // Multiplying by 360/π gives twice the angle in degrees. Pure red (255,0,0): beta
                // π/2 becomes 180 and then 70.53 after the offset, and alpha 0 becomes -90.
                beta = (beta * 360) / System.Math.PI;
                alpha = (alpha * 360) / System.Math.PI;

                beta = beta - 109.47;
                alpha = alpha - 90;

                // Stored in hundredths and truncated toward zero, so pure red gives AngleA 7053
                // and AngleB -9000.
                AngleA = (int) (beta*100);
                AngleB = (int) (alpha*100);
                // Bubbles with the old and new colors. It is raised on every accepted sample, even
                // when the color is unchanged.
                var eventArgs = new RoutedPropertyChangedEventArgs<Color>(old, SelectedColor) {RoutedEvent = ColorChangedEvent};
                RaiseEvent(eventArgs);
            }
        }

        public event RoutedPropertyChangedEventHandler<Color> ColorChanged
        {
            add { AddHandler(ColorChangedEvent, value); }
            remove { RemoveHandler(ColorChangedEvent, value); }
        }

        public Color SelectedColor
        {
            get { return (Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        public int AngleA
        {
            get { return (int)GetValue(AngleAProperty); }
            set { SetValue(AngleAProperty, value); }
        }

        public int AngleB
        {
            get { return (int)GetValue(AngleBProperty); }
            set { SetValue(AngleBProperty, value); }
        }

        public Point Position
        {
            get { return (Point) GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        private static void HandlePositionChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ColorWheel colorWheel = (ColorWheel)o;
            colorWheel.UpdateAnglePosition((Point)e.NewValue);
        }

        /// <summary>
        /// White until the first sample.
        /// </summary>
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register("SelectedColor", typeof(Color), typeof(ColorWheel), new PropertyMetadata(Colors.White));

        public static readonly DependencyProperty AngleAProperty = DependencyProperty.Register("AngleA", typeof(int), typeof(ColorWheel), new PropertyMetadata());
        public static readonly DependencyProperty AngleBProperty = DependencyProperty.Register("AngleB", typeof(int), typeof(ColorWheel), new PropertyMetadata());
        public static readonly RoutedEvent ColorChangedEvent = EventManager.RegisterRoutedEvent("ColorChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<Color>), typeof(ColorWheel));
        /// <summary>
        /// Two-way by default. Setting Position from outside moves the marker and resamples the
        /// color through HandlePositionChanged.
        /// </summary>
        public static readonly DependencyProperty PositionProperty = DependencyProperty.Register("Position", typeof(Point), typeof(ColorWheel), new FrameworkPropertyMetadata(default(Point), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, HandlePositionChanged));
    }
}
