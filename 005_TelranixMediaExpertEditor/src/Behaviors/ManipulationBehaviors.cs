using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using Telranix.MediaExpert.Editor.Helpers;

namespace Telranix.MediaExpert.Editor.Behaviors
{
    /// <summary>
    /// Drags its object (or Target) with the left mouse button, changing its RenderTransform; an
    /// element's output moves the element itself, so the move is undoable. A reviewed move reports
    /// every step through ReviewMoving.
    /// </summary>
    public sealed class MoveBehavior : BehaviorBase<FrameworkElement>
    {
        private readonly bool _isReview;
        private Point _start;
        private Matrix _startMatrix;
        private bool _isMoving;

        public MoveBehavior()
        {
        }

        public MoveBehavior(bool isReview)
        {
            _isReview = isReview;
        }

        public event EventHandler MoveStarted;

        public event EventHandler MoveCompleted;

        public event MoveEventHandler Moving;

        public event ReviewMoveEventHandler ReviewMoving;

        /// <summary>
        /// The element moved; the associated object when not set.
        /// </summary>
        internal FrameworkElement Target { get; set; }

        private FrameworkElement MovedElement
        {
            get { return Target ?? AssociatedObject; }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.MouseLeftButtonDown += HandleMouseDown;
            AssociatedObject.MouseMove += HandleMouseMove;
            AssociatedObject.MouseLeftButtonUp += HandleMouseUp;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.MouseLeftButtonDown -= HandleMouseDown;
            AssociatedObject.MouseMove -= HandleMouseMove;
            AssociatedObject.MouseLeftButtonUp -= HandleMouseUp;
        }

        private UIElement Parent
        {
            get { return VisualTreeHelper.GetParent(MovedElement) as UIElement ?? MovedElement; }
        }

        /// <summary>
        /// An element's own move lets the click go on to the editor, whose tool selects the element; the
        /// move of an element inside it already has the mouse. Any other move (an adorner's, the crop
        /// frame's, an effect's centre point) ends the click.
        /// </summary>
        private void HandleMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!IsEnabled || Mouse.Captured != null)
                return;
            _start = e.GetPosition(Parent);
            var transform = MovedElement.RenderTransform;
            _startMatrix = transform == null ? Matrix.Identity : transform.Value;
            _isMoving = AssociatedObject.CaptureMouse();
            if (!_isMoving)
                return;
            e.Handled = DocumentHelper.GetElementFromOutput(AssociatedObject) == null;
            if (MoveStarted != null)
                MoveStarted(this, EventArgs.Empty);
        }

        private void HandleMouseMove(object sender, MouseEventArgs e)
        {
            if (!_isMoving)
                return;
            var offset = e.GetPosition(Parent) - _start;
            var matrix = _startMatrix;
            matrix.Translate(offset.X, offset.Y);
            var transform = new MatrixTransform(matrix);
            var element = DocumentHelper.GetElementFromOutput(MovedElement);
            if (element != null)
                element.RenderTransform = transform;
            else
                MovedElement.RenderTransform = transform;
            if (Moving != null)
                Moving(this, new MoveEventArgs(offset));
            if (_isReview && ReviewMoving != null)
                ReviewMoving(this, new ReviewMoveEventArgs(offset));
        }

        private void HandleMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!_isMoving)
                return;
            _isMoving = false;
            AssociatedObject.ReleaseMouseCapture();
            if (MoveCompleted != null)
                MoveCompleted(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Shows the move adorner (a frame) over the element; dragging the adorner moves the element.
    /// </summary>
    public sealed class AdornedMoveBehavior : AdornedBehavior<FrameworkElement, Adorner>
    {
        public event EventHandler MoveStarted;

        public event EventHandler MoveCompleted;

        protected override Adorner OnRequestAdorner()
        {
            var adorner = new Adorner();
            var move = new MoveBehavior { Target = AssociatedObject };
            move.MoveStarted += (o, e) => { if (MoveStarted != null) MoveStarted(this, e); };
            move.MoveCompleted += (o, e) => { if (MoveCompleted != null) MoveCompleted(this, e); };
            Interaction.GetBehaviors(adorner).Add(move);
            return adorner;
        }
    }

    /// <summary>
    /// Shows the rescale adorner (its handles come from AdornerStyle, named as ResizeAdorner's
    /// thumbs) over the element; dragging a handle scales the element's RenderTransform about the
    /// opposite side or corner.
    /// </summary>
    public sealed class RescaleBehavior : AdornedBehavior<FrameworkElement, Adorner>
    {
        private Adorner _dragged;
        private string _thumbName;
        private Point _start;
        private Matrix _startMatrix;
        private GeneralTransform _toStartLocal;
        private Size _size;

        public event EventHandler RescaleStarted;

        public event EventHandler RescaleCompleted;

        public event RescaleEventHandler Rescaling;

        protected override Adorner OnRequestAdorner()
        {
            var adorner = new Adorner();
            adorner.AddHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(HandleMouseDown));
            adorner.MouseMove += HandleMouseMove;
            adorner.LostMouseCapture += (o, e) => EndRescale();
            adorner.MouseLeftButtonUp += (o, e) => ((UIElement)o).ReleaseMouseCapture();
            return adorner;
        }

        private UIElement Parent
        {
            get { return VisualTreeHelper.GetParent(AssociatedObject) as UIElement ?? AssociatedObject; }
        }

        private void HandleMouseDown(object sender, MouseButtonEventArgs e)
        {
            var thumb = e.OriginalSource as FrameworkElement;
            if (!IsEnabled || AssociatedObject == null || thumb == null || !thumb.Name.EndsWith("Thumb", StringComparison.Ordinal))
                return;
            var transform = AssociatedObject.RenderTransform;
            _startMatrix = transform == null ? Matrix.Identity : transform.Value;
            if (!_startMatrix.HasInverse || Parent == AssociatedObject)
                return;
            _size = AssociatedObject.RenderSize;
            _start = e.GetPosition(AssociatedObject);
            _toStartLocal = AssociatedObject.TransformToVisual(Parent).Inverse;
            _thumbName = thumb.Name;
            _dragged = (Adorner)sender;
            if (!_dragged.CaptureMouse())
            {
                _dragged = null;
                return;
            }
            e.Handled = true;
            if (RescaleStarted != null)
                RescaleStarted(this, EventArgs.Empty);
        }

        private void HandleMouseMove(object sender, MouseEventArgs e)
        {
            if (_dragged == null)
                return;
            // The pointer in the element's own space as it was when the drag started.
            var position = _toStartLocal.Transform(e.GetPosition(Parent));
            // The side or corner opposite the handle stays where it is.
            double anchorX = _thumbName.Contains("Left") ? _size.Width : 0, anchorY = _thumbName.Contains("Top") ? _size.Height : 0;
            // At least one unit of the parent wide and high (the crop frame is a unit square scaled to the crop).
            double scaleX = 1, scaleY = 1;
            if (_thumbName.Contains("Left") || _thumbName.Contains("Right"))
                scaleX = Math.Max((position.X - anchorX) / (_start.X - anchorX), 1 / (_size.Width * new Vector(_startMatrix.M11, _startMatrix.M12).Length));
            if (_thumbName.Contains("Top") || _thumbName.Contains("Bottom"))
                scaleY = Math.Max((position.Y - anchorY) / (_start.Y - anchorY), 1 / (_size.Height * new Vector(_startMatrix.M21, _startMatrix.M22).Length));
            var origin = AssociatedObject.RenderTransformOrigin;
            var matrix = _startMatrix;
            matrix.ScaleAtPrepend(scaleX, scaleY, anchorX - origin.X * _size.Width, anchorY - origin.Y * _size.Height);
            var transform = new MatrixTransform(matrix);
            var element = DocumentHelper.GetElementFromOutput(AssociatedObject);
            if (element != null)
                element.RenderTransform = transform;
            else
                AssociatedObject.RenderTransform = transform;
            if (Rescaling != null)
                Rescaling(this, new RescaleEventArgs(new Vector(scaleX, scaleY)));
        }

        private void EndRescale()
        {
            if (_dragged == null)
                return;
            _dragged = null;
            if (RescaleCompleted != null)
                RescaleCompleted(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Shows the rotate adorner over the element; dragging its handle (a part named ...Thumb) turns
    /// the element about its centre, in steps of 15 degrees when snapping or with Shift.
    /// </summary>
    public sealed class RotateBehavior : AdornedBehavior<FrameworkElement, RotateAdorner>
    {
        private RotateAdorner _dragged;
        private Point _center;
        private Vector _start;
        private Matrix _startMatrix;

        public event EventHandler Rotating;

        public event EventHandler Rotated;

        protected override RotateAdorner OnRequestAdorner()
        {
            var adorner = new RotateAdorner();
            adorner.AddHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(HandleMouseDown));
            adorner.MouseMove += HandleMouseMove;
            adorner.MouseLeftButtonUp += (o, e) => ((UIElement)o).ReleaseMouseCapture();
            adorner.LostMouseCapture += (o, e) =>
            {
                if (_dragged == null)
                    return;
                _dragged = null;
                if (Rotated != null)
                    Rotated(this, EventArgs.Empty);
            };
            return adorner;
        }

        private UIElement Parent
        {
            get { return VisualTreeHelper.GetParent(AssociatedObject) as UIElement; }
        }

        private void HandleMouseDown(object sender, MouseButtonEventArgs e)
        {
            var thumb = e.OriginalSource as FrameworkElement;
            if (!IsEnabled || AssociatedObject == null || Parent == null || thumb == null || !thumb.Name.EndsWith("Thumb", StringComparison.Ordinal))
                return;
            var size = AssociatedObject.RenderSize;
            _center = AssociatedObject.TransformToVisual(Parent).Transform(new Point(size.Width / 2, size.Height / 2));
            _start = e.GetPosition(Parent) - _center;
            var transform = AssociatedObject.RenderTransform;
            _startMatrix = transform == null ? Matrix.Identity : transform.Value;
            _dragged = (RotateAdorner)sender;
            if (!_dragged.CaptureMouse())
            {
                _dragged = null;
                return;
            }
            e.Handled = true;
            if (Rotating != null)
                Rotating(this, EventArgs.Empty);
        }

        private void HandleMouseMove(object sender, MouseEventArgs e)
        {
            if (_dragged == null)
                return;
            var angle = Vector.AngleBetween(_start, e.GetPosition(Parent) - _center);
            if (_dragged.IsAngleSnapping || (Keyboard.Modifiers & ModifierKeys.Shift) != 0)
                angle = Math.Round(angle / 15) * 15;
            // The turn about the centre in the parent, taken back before the layout offset and the
            // transform origin that the render transform sits between.
            var offset = VisualTreeHelper.GetOffset(AssociatedObject);
            var origin = AssociatedObject.RenderTransformOrigin;
            var matrix = _startMatrix;
            matrix.RotateAt(angle, _center.X - offset.X - origin.X * AssociatedObject.RenderSize.Width, _center.Y - offset.Y - origin.Y * AssociatedObject.RenderSize.Height);
            var transform = new MatrixTransform(matrix);
            var element = DocumentHelper.GetElementFromOutput(AssociatedObject);
            if (element != null)
                element.RenderTransform = transform;
            else
                AssociatedObject.RenderTransform = transform;
        }
    }

    /// <summary>
    /// Shows the bounds of a group while one of its children is selected.
    /// </summary>
    public sealed class GroupBoundsBehavior : AdornedBehavior<FrameworkElement, Adorner>
    {
        protected override Adorner OnRequestAdorner()
        {
            return new Adorner();
        }
    }

    public sealed class MoveEventArgs : EventArgs
    {
        public MoveEventArgs(Vector offset)
        {
            Offset = offset;
        }

        /// <summary>
        /// The distance moved since the drag started.
        /// </summary>
        public Vector Offset { get; private set; }
    }

    public sealed class ReviewMoveEventArgs : EventArgs
    {
        public ReviewMoveEventArgs(Vector offset)
        {
            Offset = offset;
        }

        public Vector Offset { get; private set; }
    }

    public sealed class RescaleEventArgs : EventArgs
    {
        public RescaleEventArgs(Vector scale)
        {
            Scale = scale;
        }

        public Vector Scale { get; private set; }
    }
}

namespace Telranix.MediaExpert.Editor
{
    public sealed class MousePositionChangedEventArgs : EventArgs
    {
        public MousePositionChangedEventArgs(Point position)
        {
            Position = position;
        }

        public Point Position { get; private set; }
    }
}
