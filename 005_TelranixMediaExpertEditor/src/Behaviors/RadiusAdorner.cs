/*
 * Keeps a draggable template part sized and placed around a point on the adorned element, and
 * turns drags of that part into a new Radius value. CenterPoint is a fraction of the adorned
 * element's render size. Radius is a fraction of its width, and AspectRatio scales the vertical
 * extent. Any property change, a load, or a transform calls UpdateElement. UpdateElement does
 * nothing until the template part exists and both it and the adorned element are loaded. A
 * left-button press makes the part capture the mouse, and while capture lasts each mouse move
 * recomputes Radius from the pointer.
 */
namespace Telranix.MediaExpert.Editor.Behaviors
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    using Helpers;

    /// <summary>
    /// Adorner used to store Radius parameter
    /// </summary>
    [TemplatePart(Name = PartElement, Type = typeof(FrameworkElement))]
    public class RadiusAdorner : Adorner
    {
        #region Constants

        /// <summary>
        /// Name the control template must give the element that is drawn and dragged; without it
        /// the adorner stays inert.
        /// </summary>
        public const string PartElement = "Part_Element";

        #endregion

        #region Fields

        /// <summary>
        /// Template part resolved in OnApplyTemplate; it is null when the template lacks the part.
        /// </summary>
        private FrameworkElement _element;

        /// <summary>
        /// Set only between the capture notifications, so mouse moves outside a drag are ignored.
        /// </summary>
        private bool _isMouseCaptured;

        #endregion

        #region Constructors

        /// <summary>
        /// Each property change callback ends in UpdateElement, so the part follows any binding
        /// update.
        /// </summary>
        static RadiusAdorner()
        {
            AspectRatioProperty = DependencyProperty.Register(
                "AspectRatio", 
                typeof(double), 
                typeof(RadiusAdorner), 
                new UIPropertyMetadata(1.0, HandleAspectRatioChanged));

            CenterPointProperty = DependencyProperty.Register(
                "CenterPoint", 
                typeof(Point), 
                typeof(RadiusAdorner), 
                new UIPropertyMetadata(HandleCenterPointChanged));

            // Radius binds two-way by default, so values set by dragging flow back to a bound
            // source.
            RadiusProperty = DependencyProperty.Register(
                "Radius", 
                typeof(double), 
                typeof(RadiusAdorner), 
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, HandleRadiusChanged));

            RadiusOffSetProperty = DependencyProperty.Register(
                "RadiusOffSet", 
                typeof(double), 
                typeof(RadiusAdorner), 
                new UIPropertyMetadata(0.0, HandleRadiusOffSetChanged));

            // Points the default style key at this type so a theme style can supply the template
            // containing the part.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RadiusAdorner), new FrameworkPropertyMetadata(typeof(RadiusAdorner)));
        }

        #endregion

        #region Properties

        /// <summary>
        /// Multiplies the vertical extent. With AspectRatio equal to width over height, the part is
        /// a circle.
        /// </summary>
        public double AspectRatio
        {
            get { return (double)GetValue(AspectRatioProperty); }
            set { SetValue(AspectRatioProperty, value); }
        }

        public static readonly DependencyProperty AspectRatioProperty;

        private static void HandleAspectRatioChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var self = (RadiusAdorner)d;
            self.UpdateElement();
        }

        /// <summary>
        /// Relative coordinates: (0.5, 0.5) is the middle of the adorned element.
        /// </summary>
        public Point CenterPoint
        {
            get { return (Point)GetValue(CenterPointProperty); }
            set { SetValue(CenterPointProperty, value); }
        }

        public static readonly DependencyProperty CenterPointProperty;

        private static void HandleCenterPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var self = (RadiusAdorner)d;
            self.UpdateElement();
        }

        /// <summary>
        /// Fraction of the adorned element's width.
        /// </summary>
        public double Radius
        {
            get { return (double)GetValue(RadiusProperty); }
            set { SetValue(RadiusProperty, value); }
        }

        public static readonly DependencyProperty RadiusProperty;

        private static void HandleRadiusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var self = (RadiusAdorner)d;

            var newValue = (double)e.NewValue;

            // Negative values are clamped to 0. The clamping assignment re-enters this callback
            // with 0 before the UpdateElement call below runs.
            if (newValue < 0)
            {
                self.Radius = 0;
            }

            self.UpdateElement();
        }

        /// <summary>
        /// A change only triggers a refresh; UpdateElement does not read this value.
        /// </summary>
        public double RadiusOffSet
        {
            get { return (double)GetValue(RadiusOffSetProperty); }
            set { SetValue(RadiusOffSetProperty, value); }
        }

        public static readonly DependencyProperty RadiusOffSetProperty;

        private static void HandleRadiusOffSetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var self = (RadiusAdorner)d;
            self.UpdateElement();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Inverts the geometry in UpdateElement. With width 200, height 100, CenterPoint (0.5,
        /// 0.5) and AspectRatio 2, a pointer at (100, 0) normalizes to (0.5, 0). The offset is (0,
        /// -0.5), becoming (0, -0.25) after the Y division, so Radius is 0.25. Point is a struct,
        /// so the argument is changed only locally.
        /// </summary>
        void CalculateRadius(Point point)
        {
            point.X = point.X / AdornedElement.RenderSize.Width;
            point.Y = point.Y / AdornedElement.RenderSize.Height;

            var offSet = point - CenterPoint;

            offSet.Y = offSet.Y / AspectRatio;

            Radius = offSet.Length;
        }

        /// <summary>
        /// One-shot handler that removes itself, then lays out the part once it can be measured.
        /// </summary>
        private void ElementLoaded(object sender, RoutedEventArgs e)
        {
            _element.Loaded -= ElementLoaded;
            UpdateElement();
        }

        /// <summary>
        /// Marks the press handled and starts the drag. The capture notification that follows swaps
        /// in the move and release handlers.
        /// </summary>
        private void ElementMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            _element.CaptureMouse();
        }

        private void ElementMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _element.ReleaseMouseCapture();
        }

        /// <summary>
        /// Positions are taken relative to the adorned element, which is what CalculateRadius
        /// normalizes against.
        /// </summary>
        void ElementMouseMove(object sender, MouseEventArgs e)
        {
            if (!_isMouseCaptured)
            {
                return;
            }

            Point point = e.GetPosition(AdornedElement);
            CalculateRadius(point);
        }

        void HandleAdornedElementLoaded(object sender, System.EventArgs e)
        {
            AdornedElement.Loaded -= HandleAdornedElementLoaded;
            UpdateElement();
        }

        /// <summary>
        /// Wires the part for dragging. If the part is already loaded it is laid out now; otherwise
        /// layout waits for its Loaded event.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _element = GetTemplateChild(PartElement) as FrameworkElement;

            if (_element == null)
            {
                return;
            }

            _element.MouseLeftButtonDown += ElementMouseLeftButtonDown;

            if (_element.IsLoaded)
            {
                UpdateElement();
            }
            else
            {
                _element.Loaded += ElementLoaded;
            }
        }

        /// <summary>
        /// After the base transform is applied, the part is re-placed so it tracks the adorned
        /// element.
        /// </summary>
        internal override void ApplyTransform(Matrix matrix)
        {
            base.ApplyTransform(matrix);

            // the measure and arrange overrides in Adorner are particular to its use within AdornerPresenter
            // if we use the adorner in any other way, we need to do this so it will fill its parent (the target being
            // adorned) and allow the "default" template to find the target correctly via TemplatedParent. 
            FrameworkElementHelper.EnsureArrangeInfinity(this);

            UpdateElement();
        }

        /// <summary>
        /// UpdateElement needs the adorned element loaded, so a one-shot Loaded handler is added
        /// when it is not.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();

            if (!AdornedElement.IsLoaded)
            {
                AdornedElement.Loaded += HandleAdornedElementLoaded;
            }
        }

        /// <summary>
        /// Reached when the part's capture notification routes up to the adorner. The press handler
        /// is removed so a second press cannot re-capture during the drag.
        /// </summary>
        protected override void OnGotMouseCapture(MouseEventArgs e)
        {
            base.OnGotMouseCapture(e);

            _element.MouseLeftButtonDown -= ElementMouseLeftButtonDown;

            _isMouseCaptured = true;

            _element.MouseLeftButtonUp += ElementMouseLeftButtonUp;
            _element.MouseMove += ElementMouseMove;
        }

        /// <summary>
        /// Reverses the capture setup. It restores the press handler and drops the move and release
        /// handlers, whether capture ended by button release or otherwise.
        /// </summary>
        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);

            _element.MouseLeftButtonDown += ElementMouseLeftButtonDown;

            _isMouseCaptured = false;

            _element.MouseLeftButtonUp -= ElementMouseLeftButtonUp;
            _element.MouseMove -= ElementMouseMove;
        }

        /// <summary>
        /// With width 200, height 100, CenterPoint (0.5, 0.5), Radius 0.25 and AspectRatio 2, both
        /// radii come to 50 px. The center is (100, 50), so the part is 100 by 100 at (50, 0) in
        /// adorned coordinates, before mapping into the part's parent.
        /// </summary>
        private void UpdateElement()
        {
            if (AspectRatio == 0.0)
            {
                return;
            }

            if (_element == null
                || AdornedElement == null
                || !_element.IsLoaded
                || !AdornedElement.IsLoaded)
            {
                return;
            }

            var parent = (Visual)VisualTreeHelper.GetParent(_element);

            if (parent == null)
            {
                return;
            }

            var clickableRadius = Radius * AdornedElement.RenderSize.Width;
            var renderRadius = Radius * AdornedElement.RenderSize.Height * AspectRatio;
            
            var point = CenterPoint;
            var clickableCenter = new Point(point.X * AdornedElement.RenderSize.Width, CenterPoint.Y * AdornedElement.RenderSize.Height);
            
            var location = new Point(clickableCenter.X, clickableCenter.Y);
            location.X -= clickableRadius;
            location.Y -= renderRadius;

            var rect = new Rect(location, new Size(clickableRadius * 2, renderRadius * 2));
            // The box is mapped from adorned-element coordinates into the part's visual parent.
            // The part is then sized to the mapped bounds and moved there with a translation
            // rather than by layout.
            rect = AdornedElement.TransformToVisual(parent).TransformBounds(rect);
            _element.Width = rect.Width;
            _element.Height = rect.Height;
            var transform = new TranslateTransform(rect.X, rect.Y);
            _element.RenderTransform = transform;
        }

        #endregion
    }
}
