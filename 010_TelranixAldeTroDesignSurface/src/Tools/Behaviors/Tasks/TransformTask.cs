using System;
using System.Windows;
using System.Windows.Media;
using Telranix.DesignSurface;
using Telranix.DesignSurface.Tools;
using Telranix.AldeTro.DesignSurface.ViewModels;

namespace Telranix.AldeTro.DesignSurface.Tools.Behaviors.Tasks
{
    /// <summary>
    /// A drag task pushed over the behavior that was pressed: the first drag step opens the edit
    /// transaction and calls OnButtonDown with the press position, the end of the drag commits it
    /// as one undo step and pops the task. A click without drag only pops it.
    /// </summary>
    public abstract class TransformTask : FeedbackToolBehavior
    {
        private bool _started;

        protected TransformTask(ToolBehaviorContext toolContext)
            : base(toolContext)
        {
        }

        public abstract string UndoUnitString { get; }

        /// <summary>The primary selection, the element the task transforms.</summary>
        protected Base2DElement EditingElement
        {
            get { return ActiveSceneViewModel.ElementSelectionSet.PrimarySelection as Base2DElement; }
        }

        /// <summary>The tracker of the selection, whose frame follows the task.</summary>
        protected TrackerHelper EditingElementSet
        {
            get { return ActiveSceneViewModel.TrackerHelper; }
        }

        protected override bool OnDrag(Point dragStartPosition, Point dragCurrentPosition, bool scrollNow)
        {
            if (EditingElement == null)
                return false;
            if (!_started)
            {
                _started = true;
                EnsureEditTransaction(UndoUnitString);
                OnButtonDown(dragStartPosition);
            }
            OnDrag(dragStartPosition, dragCurrentPosition);
            return true;
        }

        protected virtual void OnDrag(Point dragStartPosition, Point dragCurrentPosition)
        {
        }

        protected override bool OnDragEnd(Point dragStartPosition, Point dragEndPosition)
        {
            if (ToolBehaviorContext.SnappingEngine != null && ToolBehaviorContext.SnappingEngine.IsStarted)
            {
                ToolBehaviorContext.SnappingEngine.Stop();
                if (ActiveView.SnapLineAdorner != null)
                    ActiveView.SnapLineAdorner.UpdateSnapLines(Rect.Empty, null);
            }
            CommitEditTransaction();
            EditingElementSet.Invalidate();
            PopSelf();
            return true;
        }

        protected override bool OnClickEnd(Point pointerPosition, int clickCount)
        {
            PopSelf();
            return true;
        }

        /// <summary>
        /// Moves the components of the element's transform that the flags name to the target's,
        /// through undo units of the open transaction.
        /// </summary>
        protected void UpdateElementTransform(Base2DElement element, CompositeTransform target, TransformFlags flags)
        {
            if ((flags & TransformFlags.TranslateX) != 0) Set(element, "TranslateX", element.TranslateX, target.TranslateX);
            if ((flags & TransformFlags.TranslateY) != 0) Set(element, "TranslateY", element.TranslateY, target.TranslateY);
            if ((flags & TransformFlags.ScaleX) != 0) Set(element, "ScaleX", element.ScaleX, target.ScaleX);
            if ((flags & TransformFlags.ScaleY) != 0) Set(element, "ScaleY", element.ScaleY, target.ScaleY);
            if ((flags & TransformFlags.SkewX) != 0) Set(element, "SkewX", element.SkewX, target.SkewX);
            if ((flags & TransformFlags.SkewY) != 0) Set(element, "SkewY", element.SkewY, target.SkewY);
            if ((flags & TransformFlags.Rotation) != 0) Set(element, "Rotation", element.Rotation, target.Rotation);
        }

        private void Set(Base2DElement element, string property, double oldValue, double newValue)
        {
            if (oldValue != newValue)
                EditTransaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(ActiveSceneViewModel, element.DocumentNode, property, oldValue, newValue));
        }
    }

    /// <summary>
    /// Scales the primary element by dragging the edges its EdgeFlags name; the opposite edges stay
    /// put (Alt: the middle stays put; Shift on a corner keeps the aspect ratio).
    /// </summary>
    public abstract class ScaleTask : TransformTask
    {
        private Matrix _rootToElement;

        protected ScaleTask(ToolBehaviorContext toolContext)
            : base(toolContext)
        {
        }

        public EdgeFlags EdgeFlags { get; set; }

        protected Rect StartBounds { get; private set; }

        /// <summary>The render transform origin, in element coordinates, at the start.</summary>
        protected Point StartCenter { get; private set; }

        protected CompositeTransform StartTransform { get; private set; }

        protected Point StartPointerPosition { get; private set; }

        protected Point CurrentPointerPosition { get; private set; }

        protected bool TestFlags(EdgeFlags flags)
        {
            return (EdgeFlags & flags) != 0;
        }

        protected virtual void Initialize()
        {
            StartBounds = EditingElement.GetBounds();
            StartCenter = EditingElement.GetRenderTransformOriginInElementCoordinates();
            StartTransform = new CompositeTransform(((TransformGroup)EditingElement.RenderTransform).CloneCurrentValue());
            _rootToElement = EditingElement.GetTransformToRoot();
            _rootToElement.Invert();
        }

        protected override bool OnButtonDown(Point pointerPosition)
        {
            StartPointerPosition = pointerPosition;
            CurrentPointerPosition = pointerPosition;
            Initialize();
            return true;
        }

        protected override void OnDrag(Point dragStartPosition, Point dragCurrentPosition)
        {
            CurrentPointerPosition = dragCurrentPosition;
            Point start = _rootToElement.Transform(StartPointerPosition);
            Point current = _rootToElement.Transform(dragCurrentPosition);
            Rect b = StartBounds;
            Point middle = new Point(b.Left + b.Width / 2, b.Top + b.Height / 2);
            Point fixedPoint = new Point(TestFlags(EdgeFlags.Left) ? b.Right : b.Left, TestFlags(EdgeFlags.Top) ? b.Bottom : b.Top);
            if (IsAltDown)
                fixedPoint = middle;
            Vector scale = new Vector(1, 1);
            if (TestFlags(EdgeFlags.Left | EdgeFlags.Right) && start.X != fixedPoint.X)
                scale.X = (current.X - fixedPoint.X) / (start.X - fixedPoint.X);
            if (TestFlags(EdgeFlags.Top | EdgeFlags.Bottom) && start.Y != fixedPoint.Y)
                scale.Y = (current.Y - fixedPoint.Y) / (start.Y - fixedPoint.Y);
            bool corner = TestFlags(EdgeFlags.Left | EdgeFlags.Right) && TestFlags(EdgeFlags.Top | EdgeFlags.Bottom);
            if (corner && IsShiftDown)
            {
                double s = Math.Max(Math.Abs(scale.X), Math.Abs(scale.Y));
                scale = new Vector(s * Math.Sign(scale.X == 0 ? 1 : scale.X), s * Math.Sign(scale.Y == 0 ? 1 : scale.Y));
            }
            ApplyScale(scale, fixedPoint);
        }

        /// <summary>Applies the scale, relative to the start, around the fixed point (element coordinates).</summary>
        protected abstract void ApplyScale(Vector scale, Point center);
    }

    /// <summary>
    /// Moves the pivot of the selection to the dragged point.
    /// </summary>
    public abstract class CenterTask : TransformTask
    {
        protected CenterTask(ToolBehaviorContext toolContext)
            : base(toolContext)
        {
        }

        protected virtual void Initialize()
        {
        }

        protected override bool OnButtonDown(Point pointerPosition)
        {
            Initialize();
            return true;
        }

        protected override void OnDrag(Point dragStartPosition, Point dragCurrentPosition)
        {
            Matrix toSet = EditingElementSet.GetRenderTransform();
            toSet.Invert();
            UpdateCenterPoint(toSet.Transform(dragCurrentPosition));
        }

        protected abstract void UpdateCenterPoint(Point centerPoint);
    }

    /// <summary>
    /// Rotates the primary element around its render transform origin by the angle the pointer
    /// turns around that point (Shift: in steps of 15 degrees).
    /// </summary>
    public class RotateTask : TransformTask
    {
        private Point _center;
        private double _startAngle;
        private CompositeTransform _startTransform;

        public RotateTask(ToolBehaviorContext toolContext)
            : base(toolContext)
        {
        }

        public override string UndoUnitString
        {
            get { return StringTable.UndoUnit_Rotate; }
        }

        protected override bool OnButtonDown(Point pointerPosition)
        {
            _center = EditingElement.GetTransformToRoot().Transform(EditingElement.GetRenderTransformOriginInElementCoordinates());
            _startAngle = GetAngle(pointerPosition);
            _startTransform = new CompositeTransform(((TransformGroup)EditingElement.RenderTransform).CloneCurrentValue());
            return true;
        }

        protected override void OnDrag(Point dragStartPosition, Point dragCurrentPosition)
        {
            double rotation = _startTransform.Rotation + GetAngle(dragCurrentPosition) - _startAngle;
            if (IsShiftDown)
                rotation = Math.Round(rotation / 15.0) * 15.0;
            CompositeTransform target = (CompositeTransform)_startTransform.Clone();
            target.Rotation = rotation;
            UpdateElementTransform(EditingElement, target, TransformFlags.Rotation);
            EditingElementSet.Invalidate();
        }

        private double GetAngle(Point point)
        {
            return Math.Atan2(point.Y - _center.Y, point.X - _center.X) * 180.0 / Math.PI;
        }
    }
}
