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

        private void HandleMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!IsEnabled)
                return;
            _start = e.GetPosition(Parent);
            var transform = MovedElement.RenderTransform;
            _startMatrix = transform == null ? Matrix.Identity : transform.Value;
            _isMoving = AssociatedObject.CaptureMouse();
            if (!_isMoving)
                return;
            e.Handled = true;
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
            var element = DocumentHelper.GetElementFromVisual(MovedElement);
            if (element != null && element.Output == MovedElement)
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
    /// Shows the rescale adorner (its handles come from AdornerStyle) over the element.
    /// </summary>
    public sealed class RescaleBehavior : AdornedBehavior<FrameworkElement, Adorner>
    {
        public event EventHandler RescaleStarted;

        public event EventHandler RescaleCompleted;

        public event RescaleEventHandler Rescaling;

        protected override Adorner OnRequestAdorner()
        {
            return new Adorner();
        }


    }

    /// <summary>
    /// Shows the rotate adorner over the element.
    /// </summary>
    public sealed class RotateBehavior : AdornedBehavior<FrameworkElement, RotateAdorner>
    {
        public event EventHandler Rotating;

        public event EventHandler Rotated;

        protected override RotateAdorner OnRequestAdorner()
        {
            return new RotateAdorner();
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
