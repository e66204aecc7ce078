/*
 * Lets the user resize an element by dragging eight edge and corner thumbs taken from the control
 * template. Pressing a thumb captures the mouse, and Init records a baseline: the associated
 * object's render transform, its inverse, the start point in untransformed local coordinates, and
 * the render sizes. Each mouse move runs UpdateSize. It turns the drag since that baseline into
 * scale factors about the fixed opposite side, writes the new Width and Height to the adorned
 * element, and rebuilds the associated object's render transform. The ResizeBehavior in Behavior
 * is told when a drag starts, moves and ends. Separately, IsWidthFixed and IsHeightFixed track
 * whether the adorned element's Width and Height are explicit or left as NaN.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Point = System.Windows.Point;

namespace Telranix.MediaExpert.Editor.Behaviors
{
    [TemplatePart(Name = TopRightThumbName, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = BottomThumbName, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = LeftThumbName, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = RightThumbName, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = TopLeftThumbName, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = TopThumbName, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = BottomLeftThumbName, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = BottomRightThumbName, Type = typeof(FrameworkElement))]
    public sealed class ResizeAdorner : Adorner
    {
        /// <summary>
        /// OnApplyTemplate looks these names up with GetTemplateChild, and
        /// HandleMouseLeftButtonDown matches the pressed thumb's Name against them, so the
        /// template's element names must equal these strings.
        /// </summary>
        public const string BottomLeftThumbName = "BottomLeftThumb";
        public const string BottomRightThumbName = "BottomRightThumb";
        public const string BottomThumbName = "BottomThumb";
        public const string LeftThumbName = "LeftThumb";
        public const string RightThumbName = "RightThumb";
        public const string TopLeftThumbName = "TopLeftThumb";
        public const string TopRightThumbName = "TopRightThumb";
        public const string TopThumbName = "TopThumb";
        
        /// <summary>
        /// OnAttached binds AdornedElementWidth and AdornedElementHeight to the adorned element's
        /// Width and Height. IsWidthFixed and IsHeightFixed follow from them and can also drive
        /// them.
        /// </summary>
        public static readonly DependencyProperty AdornedElementHeightProperty;
        public static readonly DependencyProperty AdornedElementWidthProperty;
        public static readonly DependencyProperty AssociatedObjectProperty;
        public static readonly DependencyProperty IsHeightFixedProperty;
        public static readonly DependencyProperty IsWidthFixedProperty;
        
        /// <summary>
        /// ResizeBehavior sets this when it creates the adorner. It may be null, so each event
        /// raise checks it first.
        /// </summary>
        internal ResizeBehavior Behavior;

        /// <summary>
        /// Returns the drag offset in local coordinates, with signs flipped so that a positive
        /// component means growth away from the fixed side. For example, dragging the left thumb
        /// from x 50 to x 40 gives -10, which is negated to +10. Bottom and right thumbs keep the
        /// raw sign. Center thumbs still return both components, and UpdateSize discards the one it
        /// does not use.
        /// </summary>
        private static Vector CalculateDeltaVector(Point mousePosition, Point initialPoint, ContentAlignment direction)
        {
            var result = mousePosition - initialPoint;
            switch (direction)
            {
                case ContentAlignment.MiddleLeft:
                case ContentAlignment.BottomLeft:
                case ContentAlignment.TopLeft:
                    result.X = -result.X;
                    break;
            }

            switch (direction)
            {
                case ContentAlignment.TopCenter:
                case ContentAlignment.TopLeft:
                case ContentAlignment.TopRight:
                    result.Y = -result.Y;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Turns a pixel offset into a scale factor relative to the adorned element's size at drag
        /// start. With width 200 and an X offset of 50, X becomes 50/200 + 1 = 1.25; an offset of
        /// -200 gives 0.
        /// </summary>
        private Vector CalculateScaleDeltaVector(Vector deltaVector)
        {
            var result = deltaVector;
            result.X /= _aeRenderSize.Width;
            result.X += 1.0;
            result.Y /= _aeRenderSize.Height;
            result.Y += 1.0;
            return result;
        }

        /// <summary>
        /// Ends a drag. It runs after a release through HandleMouseLeftButtonUp and also when
        /// capture is taken away, so the handlers are unhooked and ResizeCompleted is raised in
        /// either case.
        /// </summary>
        private void HandleLostMouseCapture(object sender, MouseEventArgs e)
        {
            var item = (FrameworkElement)sender;
            item.LostMouseCapture -= HandleLostMouseCapture;
            item.MouseMove -= HandleMouseMove;
            item.MouseLeftButtonUp -= HandleMouseLeftButtonUp;
            _isCaptured = false;

            if (Behavior != null)
                Behavior.RaiseResizeCompleted();
        }

        private void HandleMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A press that is already handled is ignored. If capture fails, nothing is hooked and
            // no drag starts.
            if (e.Handled)
            {
                return;
            }

            var item = (FrameworkElement)sender;
            if (!item.CaptureMouse())
            {
                return;
            }

            // The move, up and lost-capture handlers live only for one drag and are removed again
            // in HandleLostMouseCapture.
            item.LostMouseCapture += HandleLostMouseCapture;
            item.MouseMove += HandleMouseMove;
            item.MouseLeftButtonUp += HandleMouseLeftButtonUp;
            Keyboard.Focus(item);

            e.Handled = true;
            _isCaptured = true;

            // Init must run before any UpdateSize, because it records the baseline that every
            // later move is measured against.
            Init();
            // Maps the thumb name to the side being dragged. A name not in this list leaves the
            // previous direction in place.
            switch (item.Name)
            {
                case BottomThumbName:
                    _initialDirection = ContentAlignment.BottomCenter;
                    break;
                case TopThumbName:
                    _initialDirection = ContentAlignment.TopCenter;
                    break;
                case LeftThumbName:
                    _initialDirection = ContentAlignment.MiddleLeft;
                    break;
                case RightThumbName:
                    _initialDirection = ContentAlignment.MiddleRight;
                    break;
                case TopLeftThumbName:
                    _initialDirection = ContentAlignment.TopLeft;
                    break;
                case TopRightThumbName:
                    _initialDirection = ContentAlignment.TopRight;
                    break;
                case BottomLeftThumbName:
                    _initialDirection = ContentAlignment.BottomLeft;
                    break;
                case BottomRightThumbName:
                    _initialDirection = ContentAlignment.BottomRight;
                    break;
            }

            if (Behavior != null)
                Behavior.RaiseResizeStarted();
        }

        private void HandleMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!_isCaptured)
            {
                return;
            }

            var item = (FrameworkElement)sender;
            // Releasing capture raises LostMouseCapture, and HandleLostMouseCapture does the
            // cleanup.
            item.ReleaseMouseCapture();
        }

        private void HandleMouseMove(object sender, MouseEventArgs e)
        {
            if (!_isCaptured)
            {
                return;
            }

            // Resizing is raised after every captured move, even when UpdateSize returns early
            // without changing anything.
            e.Handled = true;
            UpdateSize();

            if (Behavior != null)
                Behavior.RaiseResizing();
        }

        /// <summary>
        /// Both modifier checks are read on each move, so pressing or releasing Alt or Shift
        /// mid-drag takes effect on the next move.
        /// </summary>
        private static bool IsAltDown
        {
            get
            {
                return (Keyboard.Modifiers & ModifierKeys.Alt) != 0;
            }
        }

        private static bool IsShiftDown
        {
            get
            {
                return (Keyboard.Modifiers & ModifierKeys.Shift) != 0;
            }
        }

        /// <summary>
        /// Snapshots the state a drag is measured from. The mouse position is taken relative to the
        /// associated object's parent and mapped through the inverse render transform, so offsets
        /// are in the object's own unrotated, unscaled axes. UpdateSize also calls this when the
        /// render transform was replaced elsewhere, which restarts the drag from the current mouse
        /// point.
        /// </summary>
        private void Init()
        {
            var ao = AssociatedObject;
            var aoParent = VisualTreeHelper.GetParent(ao) as FrameworkElement;

            _aoRenderSize = ao.RenderSize;
            _transform = ao.RenderTransform;
            _initialMatrix = _transform == null ? Matrix.Identity : _transform.Value;
            _invertMatrix = _initialMatrix;
            // Matrix.Invert throws when the matrix has no inverse, for example with a zero scale.
            _invertMatrix.Invert();

            _initialPoint = _invertMatrix.Transform(Mouse.GetPosition(aoParent));
            _intialScale = new CanonicalDecomposition(_initialMatrix).Scale;
            _aeRenderSize = AdornedElement.RenderSize;
        }
        
        /// <summary>
        /// _ignoreChanges stops the property-changed handlers from re-entering each other while one
        /// of them writes the paired property.
        /// </summary>
        private bool _ignoreChanges;
        private ContentAlignment _initialDirection;
        private Matrix _initialMatrix;
        private Point _initialPoint;
        private Vector _intialScale;
        private Matrix _invertMatrix;
        private bool _isCaptured;

        public double AdornedElementHeight
        {
            get
            {
                return (double)GetValue(AdornedElementHeightProperty);
            }
            set
            {
                SetValue(AdornedElementHeightProperty, value);
            }
        }

        /// <summary>
        /// When the bound Height changes, IsHeightFixed becomes true for any explicit value and
        /// false for NaN (auto). The guard keeps HandleIsHeightFixedChanged from writing Height
        /// back in turn.
        /// </summary>
        private static void HandleAdornedElementHeightChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var adorner = (ResizeAdorner)o;
            if (adorner._ignoreChanges)
            {
                return;
            }

            adorner._ignoreChanges = true;
            adorner.IsHeightFixed = !double.IsNaN((double)e.NewValue);
            adorner._ignoreChanges = false;
        }

        public double AdornedElementWidth
        {
            get
            {
                return (double)GetValue(AdornedElementWidthProperty);
            }
            set
            {
                SetValue(AdornedElementWidthProperty, value);
            }
        }

        /// <summary>
        /// Same rule as the height handler: a non-NaN Width marks the width as fixed. UpdateSize
        /// writes Width on every drag, so a resize leaves IsWidthFixed true.
        /// </summary>
        private static void HandleAdornedElementWidthChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var adorner = (ResizeAdorner)o;
            if (adorner._ignoreChanges)
            {
                return;
            }

            adorner._ignoreChanges = true;
            adorner.IsWidthFixed = !double.IsNaN((double)e.NewValue);
            adorner._ignoreChanges = false;
        }

        public FrameworkElement AssociatedObject
        {
            get
            {
                return (FrameworkElement)GetValue(AssociatedObjectProperty);
            }
            set
            {
                SetValue(AssociatedObjectProperty, value);
            }
        }

        public bool IsHeightFixed
        {
            get
            {
                return (bool)GetValue(IsHeightFixedProperty);
            }
            set
            {
                SetValue(IsHeightFixedProperty, value);
            }
        }

        /// <summary>
        /// Setting IsHeightFixed to true pins an auto height to the current ActualHeight and leaves
        /// an explicit height alone. False returns the height to auto with NaN. The guard stops the
        /// binding-driven change of AdornedElementHeight from flipping IsHeightFixed back.
        /// </summary>
        private static void HandleIsHeightFixedChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var adorner = (ResizeAdorner)o;
            if (adorner._ignoreChanges)
            {
                return;
            }

            var adornedElement = adorner.AdornedElement;
            if (adornedElement == null)
            {
                return;
            }

            adorner._ignoreChanges = true;
            if ((bool)e.NewValue)
            {
                if (double.IsNaN(adornedElement.Height))
                {
                    adornedElement.Height = adornedElement.ActualHeight;
                }
            }
            else
            {
                adornedElement.Height = double.NaN;
            }

            adorner._ignoreChanges = false;
        }

        public bool IsWidthFixed
        {
            get
            {
                return (bool)GetValue(IsWidthFixedProperty);
            }
            set
            {
                SetValue(IsWidthFixedProperty, value);
            }
        }

        /// <summary>
        /// Width counterpart of HandleIsHeightFixedChanged, with the same pin-or-reset rule.
        /// </summary>
        private static void HandleIsWidthFixedChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var adorner = (ResizeAdorner)o;
            if (adorner._ignoreChanges)
            {
                return;
            }

            var adornedElement = adorner.AdornedElement;
            if (adornedElement == null)
            {
                return;
            }

            adorner._ignoreChanges = true;
            if ((bool)e.NewValue)
            {
                if (double.IsNaN(adornedElement.Width))
                {
                    adornedElement.Width = adornedElement.ActualWidth;
                }
            }
            else
            {
                adornedElement.Width = double.NaN;
            }

            adorner._ignoreChanges = false;
        }

        /// <summary>
        /// Handlers come off the previous thumbs before the new template parts are fetched, so
        /// reapplying a template does not leave a press handler on the old ones. A missing part
        /// comes back null and is skipped; a part that is not a FrameworkElement fails the cast.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            WireMouseLeftButtonDown(_topThumb, false);
            WireMouseLeftButtonDown(_bottomThumb, false);
            WireMouseLeftButtonDown(_leftThumb, false);
            WireMouseLeftButtonDown(_rightThumb, false);
            WireMouseLeftButtonDown(_topLeftThumb, false);
            WireMouseLeftButtonDown(_topRightThumb, false);
            WireMouseLeftButtonDown(_bottomLeftThumb, false);
            WireMouseLeftButtonDown(_bottomRightThumb, false);
            _topThumb = (FrameworkElement)GetTemplateChild(TopThumbName);
            _bottomThumb = (FrameworkElement)GetTemplateChild(BottomThumbName);
            _leftThumb = (FrameworkElement)GetTemplateChild(LeftThumbName);
            _rightThumb = (FrameworkElement)GetTemplateChild(RightThumbName);
            _topLeftThumb = (FrameworkElement)GetTemplateChild(TopLeftThumbName);
            _topRightThumb = (FrameworkElement)GetTemplateChild(TopRightThumbName);
            _bottomLeftThumb = (FrameworkElement)GetTemplateChild(BottomLeftThumbName);
            _bottomRightThumb = (FrameworkElement)GetTemplateChild(BottomRightThumbName);
            WireMouseLeftButtonDown(_topThumb, true);
            WireMouseLeftButtonDown(_bottomThumb, true);
            WireMouseLeftButtonDown(_leftThumb, true);
            WireMouseLeftButtonDown(_rightThumb, true);
            WireMouseLeftButtonDown(_topLeftThumb, true);
            WireMouseLeftButtonDown(_topRightThumb, true);
            WireMouseLeftButtonDown(_bottomLeftThumb, true);
            WireMouseLeftButtonDown(_bottomRightThumb, true);
        }

        /// <summary>
        /// Binds the two AdornedElement size properties to the adorned element, so changes to its
        /// Width and Height reach the handlers above.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            var target = AdornedElement;
            this.Bind(AdornedElementWidthProperty, target, FrameworkElement.WidthProperty, BindingMode.Default);
            this.Bind(AdornedElementHeightProperty, target, FrameworkElement.HeightProperty, BindingMode.Default);
        }

        /// <summary>
        /// Resets both fixed flags under the guard, so detaching does not rewrite the adorned
        /// element's Width or Height.
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();
            _ignoreChanges = true;
            ClearValue(IsWidthFixedProperty);
            ClearValue(IsHeightFixedProperty);
            _ignoreChanges = false;
        }
        
        /// <summary>
        /// Init captures _aeRenderSize and _aoRenderSize, and they stay constant for the whole
        /// drag.
        /// </summary>
        private Size _aeRenderSize;
        private Size _aoRenderSize;
        private FrameworkElement _bottomLeftThumb;
        private FrameworkElement _bottomRightThumb;
        private FrameworkElement _bottomThumb;
        private FrameworkElement _leftThumb;
        private FrameworkElement _rightThumb;
        private FrameworkElement _topLeftThumb;
        private FrameworkElement _topRightThumb;
        private FrameworkElement _topThumb;
        /// <summary>
        /// Holds the transform last written by UpdateSize or read by Init. It is compared by
        /// reference to detect a replacement made elsewhere.
        /// </summary>
        private Transform _transform;

        /// <summary>
        /// Recomputes the size from the drag start each time, not from the previous move, because
        /// _initialMatrix and _initialPoint stay fixed until Init runs again.
        /// </summary>
        private void UpdateSize()
        {
            var adornedElement = AdornedElement;
            var associatedObject = AssociatedObject;
            if (adornedElement == null || associatedObject == null)
            {
                return;
            }
            
            if ((object)_transform != (object)associatedObject.RenderTransform)
            {
                Init();
            }

            var aoParent = VisualTreeHelper.GetParent(associatedObject) as FrameworkElement;
            var position = _invertMatrix.Transform(Mouse.GetPosition(aoParent));
            var deltaVector = CalculateDeltaVector(position, _initialPoint, _initialDirection);
            var scaleDeltaVector = CalculateScaleDeltaVector(deltaVector);
            // Either KeepAspectRatio or a held Shift key keeps the proportions.
            var keepRatio = KeepAspectRatio || IsShiftDown;

            // where is the scaling center point ?
            var scalingCenterPoint = new Point();
            // The center is in unit coordinates of the adorned element and sits on the side or
            // corner opposite the thumb, so that side stays put; the default (0,0) serves the
            // bottom-right thumb. Edge thumbs leave the other axis at 1, or copy the dragged axis
            // when keeping the ratio. Corner thumbs make Y follow X when keeping the ratio.
            switch (_initialDirection)
            {
                case ContentAlignment.TopCenter:
                    scaleDeltaVector.X = keepRatio ? scaleDeltaVector.Y : 1.0;
                    scalingCenterPoint.X = 0.5;
                    scalingCenterPoint.Y = 1.0;
                    break;
                case ContentAlignment.BottomCenter:
                    scalingCenterPoint.X = 0.5;
                    scaleDeltaVector.X = keepRatio ? scaleDeltaVector.Y : 1.0;
                    break;
                case ContentAlignment.MiddleLeft:
                    scaleDeltaVector.Y = keepRatio ? scaleDeltaVector.X : 1.0;
                    scalingCenterPoint.X = 1.0;
                    scalingCenterPoint.Y = 0.5;
                    break;
                case ContentAlignment.MiddleRight:
                    scalingCenterPoint.Y = 0.5;
                    scaleDeltaVector.Y = keepRatio ? scaleDeltaVector.X : 1.0;
                    break;
                case ContentAlignment.BottomRight:
                    scaleDeltaVector.Y = keepRatio ? scaleDeltaVector.X : scaleDeltaVector.Y;
                    break;
                case ContentAlignment.TopRight:
                    scalingCenterPoint.Y = 1.0;
                    scaleDeltaVector.Y = keepRatio ? scaleDeltaVector.X : scaleDeltaVector.Y;
                    break;
                case ContentAlignment.BottomLeft:
                    scalingCenterPoint.X = 1.0;
                    scaleDeltaVector.Y = keepRatio ? scaleDeltaVector.X : scaleDeltaVector.Y;
                    break;
                case ContentAlignment.TopLeft:
                    scalingCenterPoint.X = 1.0;
                    scalingCenterPoint.Y = 1.0;
                    scaleDeltaVector.Y = keepRatio ? scaleDeltaVector.X : scaleDeltaVector.Y;
                    break;
            }

            // Alt scales about the middle and doubles the change, so the dragged edge still
            // follows the mouse: a factor of 1.25 becomes 1.5, and 0.9 becomes 0.8.
            var isAltDown = IsAltDown;
            if (isAltDown)
            {
                scalingCenterPoint.X = 0.5;
                scalingCenterPoint.Y = 0.5;
                scaleDeltaVector.X = ((scaleDeltaVector.X - 1.0) * 2) + 1.0;
                scaleDeltaVector.Y = ((scaleDeltaVector.Y - 1.0) * 2) + 1.0;
            }

            // When neither axis changes, there is nothing to write.
            if (scaleDeltaVector.X == 1.0 && scaleDeltaVector.Y == 1.0)
            {
                return;
            }
            
            var deltaMatrix = Matrix.Identity;
            // Converts the unit center to pixels: (1, 0.5) on a 200 by 100 element becomes (200,
            // 50).
            scalingCenterPoint.X *= _aeRenderSize.Width;
            scalingCenterPoint.Y *= _aeRenderSize.Height;

            // Clamps each factor so the scaled dimension cannot drop below one pixel. For width
            // 200 the floor is 0.005, since 200 * 0.005 = 1. This also catches negative factors
            // from dragging past the opposite side.
            var minScale = 1.0 / _aeRenderSize.Width;
            if (scaleDeltaVector.X < minScale)
            {
                scaleDeltaVector.X = minScale;
            }

            minScale = 1.0 / _aeRenderSize.Height;
            if (scaleDeltaVector.Y < minScale)
            {
                scaleDeltaVector.Y = minScale;
            }

            // The scale is prepended to the start transform, so it acts in the element's local
            // space before any existing rotation or translation.
            deltaMatrix.ScaleAtPrepend(scaleDeltaVector.X, scaleDeltaVector.Y, scalingCenterPoint.X, scalingCenterPoint.Y);
            var tempMatrix = _initialMatrix;
            tempMatrix.Prepend(deltaMatrix);

            // The lengths of the edges from the origin corner to the top-right and bottom-left
            // corners, after the combined transform, give the new width and height. These lengths
            // include any scale already in the start transform.
            var A = new Point();
            A.X = 0.0;
            A.Y = 0.0;
            var B = new Point(_aeRenderSize.Width, 0.0);
            var C = new Point(0.0, _aeRenderSize.Height);

            var At = tempMatrix.Transform(A);
            var Bt = tempMatrix.Transform(B);
            var Ct = tempMatrix.Transform(C);

            var AB = Bt - At;
            var newWidth = AB.Length;

            var AC = Ct - At;
            var newHeight = AC.Length;

            // Vd is how far the origin corner moves, after the start transform, because of scaling
            // about the fixed center.
            var Atinit = _initialMatrix.Transform(A);
            var Atinal = tempMatrix.Transform(A);
            var Vd = Atinal - Atinit;

            // Setting these also updates AdornedElementWidth and AdornedElementHeight through the
            // bindings, which marks both dimensions as fixed.
            adornedElement.Width = newWidth;
            adornedElement.Height = newHeight;

            // Rebuilds the transform from the start matrix using translation only. The half-growth
            // d is added before the start transform and subtracted after it, together with Vd, so
            // a point p maps to M(p + d) + Vd - d. For a start transform that is a pure
            // translation, the d terms cancel and the origin moves by exactly Vd. For example,
            // width 100 growing to 140 gives dX = 20.
            tempMatrix = _initialMatrix;

            var dX = (newWidth - _aoRenderSize.Width) / 2;
            var dY = (newHeight - _aoRenderSize.Height) / 2;
            tempMatrix.Translate(Vd.X - dX, Vd.Y - dY);
            tempMatrix.TranslatePrepend(dX, dY);
            // Frozen so it cannot change, and kept in _transform so the next move's reference
            // check passes and Init is not rerun.
            _transform = new MatrixTransform(tempMatrix);
            _transform.Freeze();
            associatedObject.RenderTransform = _transform;
        }

        /// <summary>
        /// Adds or removes the press handler; null parts are ignored.
        /// </summary>
        private void WireMouseLeftButtonDown(FrameworkElement element, bool wire)
        {
            if (element == null)
            {
                return;
            }

            if (wire)
            {
                element.MouseLeftButtonDown += HandleMouseLeftButtonDown;
            }
            else
            {
                element.MouseLeftButtonDown -= HandleMouseLeftButtonDown;
            }
        }

        /// <summary>
        /// The style key override makes a theme style keyed on ResizeAdorner supply the template
        /// that contains the thumbs.
        /// </summary>
        static ResizeAdorner()
        {
            AdornedElementHeightProperty = DependencyProperty.Register("AdornedElementHeight", typeof(double), typeof(ResizeAdorner), new UIPropertyMetadata(HandleAdornedElementHeightChanged));
            AdornedElementWidthProperty = DependencyProperty.Register("AdornedElementWidth", typeof(double), typeof(ResizeAdorner), new UIPropertyMetadata(HandleAdornedElementWidthChanged));
            AssociatedObjectProperty = DependencyProperty.Register("AssociatedObject", typeof(FrameworkElement), typeof(ResizeAdorner), new UIPropertyMetadata());
            IsHeightFixedProperty = DependencyProperty.Register("IsHeightFixed", typeof(bool), typeof(ResizeAdorner), new UIPropertyMetadata(HandleIsHeightFixedChanged));
            IsWidthFixedProperty = DependencyProperty.Register("IsWidthFixed", typeof(bool), typeof(ResizeAdorner), new UIPropertyMetadata(HandleIsWidthFixedChanged));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ResizeAdorner), new FrameworkPropertyMetadata(typeof(ResizeAdorner)));
        }

        /// <summary>
        /// A plain CLR property, so it cannot be bound. Holding Shift has the same effect during a
        /// drag.
        /// </summary>
        public bool KeepAspectRatio { get; set; }

        /// <summary>
        /// Names the thumb being dragged. It is used only to pick the signs, the fixed center and
        /// the locked axis.
        /// </summary>
        private enum ContentAlignment
        {
            TopLeft,
            TopCenter,
            TopRight,
            MiddleLeft,
            MiddleRight,
            BottomLeft,
            BottomCenter,
            BottomRight
        }
    }
}
