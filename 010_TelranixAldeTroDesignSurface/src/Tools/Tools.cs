/*
 * Provides the design surface's editing tools, each building a fresh behavior for a context when
 * asked. The selection behavior decides on each press whether to push a task (resize, center,
 * rotate or translate) or start a rubber band, which it draws as dashed feedback while dragging
 * and turns into a selection on release. The selection and crop tools share one snapping engine
 * per context through the same helper. The pen behavior gathers clicked points and rebuilds one
 * path element from them inside an edit transaction, which it commits or cancels when the path
 * ends. A static weak table keeps one path editor target per element across all pen tools.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Telranix.Core;
using Telranix.DesignSurface;
using Telranix.DesignSurface.Tools;
using Telranix.AldeTro.DesignSurface.Models;
using Telranix.AldeTro.DesignSurface.ViewModels;
using Telranix.AldeTro.DesignSurface.Tools.Behaviors;
using Telranix.AldeTro.DesignSurface.Tools.Behaviors.Tasks;

namespace Telranix.AldeTro.DesignSurface.Tools
{
    /// <summary>
    /// Selects, moves and resizes the elements of the zone.
    /// </summary>
    public class SelectionTool : Tool, ISelectionTool
    {
        public SelectionTool()
            : base(StringTable.Tool_Selection, null, ToolCategory.Selection)
        {
        }

        /// <summary>
        /// The snapping engine is ensured before the behavior is built, so the tasks it pushes find
        /// an engine already on the context.
        /// </summary>
        public override ToolBehavior CreateToolBehavior(ToolBehaviorContext context)
        {
            EnsureSnappingEngine(context);
            return new SelectionBehavior(context);
        }

        /// <summary>
        /// The moves and resizes of a view snap to the lines of its zone and elements.
        /// </summary>
        internal static void EnsureSnappingEngine(ToolBehaviorContext context)
        {
            // Only the first tool to build a behavior on a context creates the engine; later
            // calls, the crop tool's included, reuse it.
            if (context.SnappingEngine == null)
                context.SnappingEngine = new SnappingEngine();
        }
    }

    /// <summary>
    /// A press on a handle of the selection frame resizes (or moves the pivot), a press on an
    /// element selects it and a drag moves it (Shift adds or removes it), a drag on the empty zone
    /// selects what the rectangle holds.
    /// </summary>
    public class SelectionBehavior : FeedbackToolBehavior
    {
        /// <summary>
        /// Where the last translate started; PushTranslate compares each new press with it to spot
        /// repeated presses on one spot.
        /// </summary>
        private Point _lastClick;
        /// <summary>
        /// How many translates in a row started within 2 units of the previous one; a press
        /// elsewhere resets it to 0.
        /// </summary>
        private int _clickIndex;
        /// <summary>
        /// Set only when a press lands on empty zone; OnDrag and OnDragEnd do nothing while it is
        /// false.
        /// </summary>
        private bool _rubberBand;

        public SelectionBehavior(ToolBehaviorContext toolContext)
            : base(toolContext)
        {
        }

        /// <summary>
        /// The selection adorner shows only while this behavior is attached; OnDetach collapses it
        /// again.
        /// </summary>
        protected override void OnAttach()
        {
            ActiveView.SelectionAdornerVisibility = Visibility.Visible;
        }

        protected override void OnDetach()
        {
            ActiveView.SelectionAdornerVisibility = Visibility.Collapsed;
            base.OnDetach();
        }

        /// <summary>
        /// Handles are tested only when something is selected, and before the element under the
        /// pointer, so a handle lying over another element wins. Without a view model or insertion
        /// point the press is left unhandled.
        /// </summary>
        protected override bool OnButtonDown(Point pointerPosition)
        {
            // Cleared on every press so a rubber band from a drag that never ended cannot carry
            // over.
            _rubberBand = false;
            PrintViewModel viewModel = ActiveSceneViewModel;
            if (viewModel == null || viewModel.ActiveSceneInsertionPoint == null)
                return false;
            SceneElementSelectionSet selection = viewModel.ElementSelectionSet;
            if (selection.Count > 0)
            {
                // The tracker is brought up to date first so the hit test uses the current bounds
                // of the selection.
                viewModel.TrackerHelper.UpdateIfNecessary();
                SelectionHandleHitResult hit = viewModel.TrackerHelper.SelectionHandleHitTest(pointerPosition);
                EdgeFlags edges = GetEdges(hit);
                // For example, a hit on TopLeftLine gives Left and Top, so the pushed resize moves
                // those two edges.
                if (edges != EdgeFlags.NoEdge)
                {
                    PushBehavior(new ResizeTask(ToolBehaviorContext) { EdgeFlags = edges });
                    return true;
                }
                if (hit == SelectionHandleHitResult.Center)
                {
                    PushBehavior(new CenterElementsTask(ToolBehaviorContext));
                    return true;
                }
                if (hit == SelectionHandleHitResult.RotationRight)
                {
                    PushBehavior(new RotateTask(ToolBehaviorContext));
                    return true;
                }
                // A press anywhere in the frame moves the whole selection without changing which
                // elements are selected.
                if (hit == SelectionHandleHitResult.Move || hit == SelectionHandleHitResult.Selection)
                {
                    PushTranslate(pointerPosition);
                    return true;
                }
            }
            SceneElement element = ActiveView.GetSelectableElementAtPoint(pointerPosition, false);
            if (element == null)
            {
                // Without Shift a press on empty zone clears the selection first; with Shift the
                // rectangle adds to what is already selected.
                if (!IsShiftDown)
                    selection.Clear();
                _rubberBand = true;
                return true;
            }
            // A Shift press toggles the element and returns without a translate, so it never moves
            // anything; an added element is appended and becomes the primary selection.
            if (IsShiftDown)
            {
                if (selection.IsSelected(element))
                    selection.RemoveSelection(element);
                else
                    selection.SetSelection(selection.Selection.Concat(new[] { element }).ToList(), element);
                return true;
            }
            // Pressing an element that is already selected keeps the rest of the selection, so the
            // whole group moves together.
            if (!selection.IsSelected(element))
                selection.SetSelection(element);
            PushTranslate(pointerPosition);
            return true;
        }

        /// <summary>
        /// Presses repeated on the same spot count up, so clicks cycle through the stacked elements.
        /// </summary>
        private void PushTranslate(Point pointerPosition)
        {
            // Example: presses at (10,10) then (11,10.5) lie about 1.1 apart, under 2, so the
            // index goes from 0 to 1; a press at (20,10) resets it to 0. Since _lastClick starts
            // at (0,0), a first press near the origin also counts up.
            _clickIndex = (pointerPosition - _lastClick).Length < 2 ? _clickIndex + 1 : 0;
            _lastClick = pointerPosition;
            PushBehavior(new TranslateTask(ToolBehaviorContext) { _clickIndex = _clickIndex, _lastMousePosition = pointerPosition });
        }

        /// <summary>
        /// Both line hits share the flags of their corner; every other hit, Center, RotationRight
        /// and Move among them, gives NoEdge so the caller tests the next case.
        /// </summary>
        private static EdgeFlags GetEdges(SelectionHandleHitResult hit)
        {
            switch (hit)
            {
                case SelectionHandleHitResult.TopLeft:
                case SelectionHandleHitResult.TopLeftLine: return EdgeFlags.Left | EdgeFlags.Top;
                case SelectionHandleHitResult.Top: return EdgeFlags.Top;
                case SelectionHandleHitResult.TopRight: return EdgeFlags.Right | EdgeFlags.Top;
                case SelectionHandleHitResult.Left: return EdgeFlags.Left;
                case SelectionHandleHitResult.Right: return EdgeFlags.Right;
                case SelectionHandleHitResult.BottomLeft: return EdgeFlags.Left | EdgeFlags.Bottom;
                case SelectionHandleHitResult.Bottom: return EdgeFlags.Bottom;
                case SelectionHandleHitResult.BottomRight:
                case SelectionHandleHitResult.BottomRightLine: return EdgeFlags.Right | EdgeFlags.Bottom;
                default: return EdgeFlags.NoEdge;
            }
        }

        /// <summary>
        /// Returning false when no rubber band is active leaves the drag to the pushed task. The
        /// pen width of 1 / Zoom keeps the outline the same width on screen at any zoom, e.g. 0.25
        /// units at zoom 4.
        /// </summary>
        protected override bool OnDrag(Point dragStartPosition, Point dragCurrentPosition, bool scrollNow)
        {
            if (!_rubberBand)
                return false;
            DrawingContext context = OpenFeedback();
            context.DrawRectangle(null, new Pen(Brushes.Gray, 1 / ActiveView.Zoom) { DashStyle = DashStyles.Dash }, new Rect(dragStartPosition, dragCurrentPosition));
            CloseFeedback();
            return true;
        }

        protected override bool OnDragEnd(Point dragStartPosition, Point dragEndPosition)
        {
            if (!_rubberBand)
                return false;
            _rubberBand = false;
            ClearFeedback();
            // A Rect built from two corners is normalized, so dragging up or to the left gives the
            // same rectangle.
            Rect rect = new Rect(dragStartPosition, dragEndPosition);
            // Only selectable 2D direct children of the insertion point count, and only when their
            // whole bounds lie inside the rectangle; partly covered elements stay out.
            List<SceneElement> hits = ActiveSceneViewModel.ActiveSceneInsertionPoint.Children
                .Where(e => e.IsSelectable && e is Base2DElement && rect.Contains(((Base2DElement)e).GetBoundsInParent())).ToList();
            // Hits are joined to the current selection with duplicates dropped and the first hit
            // made primary; an empty rectangle leaves the selection as the press left it.
            if (hits.Count > 0)
                ActiveSceneViewModel.ElementSelectionSet.SetSelection(ActiveSceneViewModel.ElementSelectionSet.Selection.Concat(hits).Distinct().ToList(), hits[0]);
            return true;
        }
    }

    /// <summary>
    /// Crops the selected picture: its frame and the picture inside it (CropBehavior per press).
    /// </summary>
    public class CropTool : Tool
    {
        public CropTool()
            : base(StringTable.Tool_Crop, null, ToolCategory.Custom)
        {
        }

        public override ToolBehavior CreateToolBehavior(ToolBehaviorContext context)
        {
            // Shares the selection tool's helper, so both tools use the same snapping engine on
            // one context.
            SelectionTool.EnsureSnappingEngine(context);
            return new CropToolBehavior(context);
        }

        private class CropToolBehavior : FeedbackToolBehavior
        {
            public CropToolBehavior(ToolBehaviorContext context)
                : base(context)
            {
            }

            protected override void OnAttach()
            {
                ActiveView.CropAdornerVisibility = Visibility.Visible;
            }

            protected override void OnDetach()
            {
                ActiveView.CropAdornerVisibility = Visibility.Collapsed;
                base.OnDetach();
            }

            protected override bool OnButtonDown(Point pointerPosition)
            {
                // Each press starts a new crop behavior at the press position, and its result is
                // passed on as this behavior's.
                return ToolBehaviorContext.PushBehavior(new CropBehavior(ToolBehaviorContext), pointerPosition);
            }

            // The crop frame stays shown between two crops (the crop behavior hides it when it ends).
            protected override bool OnHover(Point pointerPosition)
            {
                // The adorner is shown again on every hover; returning false leaves the hover
                // unhandled otherwise.
                ActiveView.CropAdornerVisibility = Visibility.Visible;
                return false;
            }
        }
    }

    /// <summary>
    /// Makes an element of a shape node type (rectangle, polygon...) by dragging its frame.
    /// </summary>
    public class ShapeTool : Tool
    {
        public ShapeTool(Type shapeType, string caption)
            : base(caption, null, ToolCategory.Shape)
        {
            ShapeType = shapeType;
        }

        public Type ShapeType { get; private set; }

        public override ToolBehavior CreateToolBehavior(ToolBehaviorContext context)
        {
            // The same drag-to-create behavior serves every shape; only the node type and caption
            // differ.
            return new ElementDragCreateBehavior(context, ShapeType, Caption);
        }
    }

    /// <summary>
    /// Makes a rich text element by dragging its frame.
    /// </summary>
    public class TextTool : Tool
    {
        public TextTool()
            : base(StringTable.Tool_Text, null, ToolCategory.Text)
        {
        }

        public override ToolBehavior CreateToolBehavior(ToolBehaviorContext context)
        {
            // Text reuses the shape drag-create behavior with the rich text node type.
            return new ElementDragCreateBehavior(context, typeof(RichTextDocumentNode), Caption);
        }
    }

    /// <summary>
    /// Draws a free-hand path.
    /// </summary>
    public class PencilTool : Tool
    {
        public PencilTool()
            : base(StringTable.Tool_Pencil, null, ToolCategory.Drawing)
        {
        }

        public override ToolBehavior CreateToolBehavior(ToolBehaviorContext context)
        {
            return new PencilCreateBehavior(context);
        }
    }

    /// <summary>
    /// Draws a path point by point: each click adds a point, a click on the first point closes the
    /// figure, a double click, Enter or Escape ends the path. The pen adorner shows the points.
    /// </summary>
    public class PenTool : Tool
    {
        public PenTool()
            : base(StringTable.Tool_Pen, null, ToolCategory.Drawing)
        {
        }

        public override ToolBehavior CreateToolBehavior(ToolBehaviorContext context)
        {
            return new PenCreateBehavior(context);
        }

        /// <summary>
        /// The editable path of an element, or null for an element that has none of that type.
        /// </summary>
        public static PathEditorTarget GetPathEditorTarget(Base2DElement element, PathType pathType)
        {
            // Null is returned for an element that is no path element, has no geometry yet, or
            // when any path type other than ScenePath is asked.
            IPathElement pathElement = element as IPathElement;
            if (pathElement == null || pathElement.PathGeometry == null || pathType != PathType.ScenePath)
                return null;
            // One target lives as long as its element, so later calls only refresh its copy.
            ScenePathEditorTarget target;
            // A target that already exists is refreshed rather than rebuilt.
            if (_pathEditorTargets.TryGetValue(element, out target))
                target.UpdateCachedPath();
            else
                _pathEditorTargets.Add(element, target = new ScenePathEditorTarget(element));
            return target;
        }

        /// <summary>
        /// The table holds its keys weakly, so an entry goes when its element is collected; being
        /// static, it is shared by every pen tool.
        /// </summary>
        private static readonly ConditionalWeakTable<Base2DElement, ScenePathEditorTarget> _pathEditorTargets = new ConditionalWeakTable<Base2DElement, ScenePathEditorTarget>();

        private class PenCreateBehavior : PathCreateBehavior
        {
            /// <summary>
            /// The clicked positions in order; the first one is the start point of the figure.
            /// </summary>
            private readonly List<Point> _points = new List<Point>();
            private bool _closed;

            public PenCreateBehavior(ToolBehaviorContext context)
                : base(context)
            {
            }

            protected override void OnAttach()
            {
                ActiveView.PenAdornerVisibility = Visibility.Visible;
            }

            protected override void OnDetach()
            {
                // Detaching ends any path in progress, so changing tools commits or cancels it.
                Finish();
                ActiveView.PenAdornerVisibility = Visibility.Collapsed;
                base.OnDetach();
            }

            /// <summary>
            /// The press is claimed but adds nothing; points are added when the click or drag ends.
            /// </summary>
            protected override bool OnButtonDown(Point pointerPosition)
            {
                return true;
            }

            protected override bool OnDragEnd(Point dragStartPosition, Point dragEndPosition)
            {
                // A drag counts as a single click at the release point.
                return OnClickEnd(dragEndPosition, 1);
            }

            protected override bool OnClickEnd(Point pointerPosition, int clickCount)
            {
                // A double click ends the path without adding the clicked point.
                if (clickCount >= 2)
                {
                    Finish();
                    return true;
                }
                // The squared distance is compared with CloseDistance over zoom squared, so the
                // snap radius stays constant on screen: at zoom 2 the allowed distance in the
                // document is half as long. At least three points are needed, so a closed figure
                // is at least a triangle; the closing click adds no point.
                if (_points.Count >= 3 && _points[0].DistanceSquared(pointerPosition) <= CloseDistance / (ActiveView.Zoom * ActiveView.Zoom))
                {
                    _closed = true;
                    Update();
                    Finish();
                    return true;
                }
                _points.Add(pointerPosition);
                Update();
                return true;
            }

            protected override bool OnKey(KeyEventArgs e)
            {
                if (e.Key != Key.Enter && e.Key != Key.Escape)
                    return false;
                Finish();
                return true;
            }

            /// <summary>
            /// Rebuilds the path from the points: the element's frame is the points' bounds
            /// widened by half a stroke, the path lies inside it.
            /// </summary>
            private void Update()
            {
                // The first point opens the edit transaction and creates the element; later points
                // reuse both.
                if (EditingElement == null)
                {
                    EnsureEditTransaction(StringTable.UndoUnit_CreatePath);
                    EditingElement = CreatePathElement();
                }
                PathElement pathElement = (PathElement)EditingElement;
                // The figure is rebuilt from all points on every call rather than extended.
                PathFigure figure = new PathFigure { StartPoint = _points[0], IsClosed = _closed };
                foreach (Point point in _points.Skip(1))
                    figure.Segments.Add(new LineSegment(point, true));
                PathGeometry geometry = new PathGeometry();
                geometry.Figures.Add(figure);
                // Example: points (10,20) and (50,80) with a half stroke of 2 give bounds
                // (10,20,40,60); the geometry is shifted by (-8,-18) to start at (2,2), and the
                // frame becomes (8,18) with width 44 and height 64.
                Rect bounds = geometry.Bounds;
                double s = pathElement.HalfStrokeThickness;
                pathElement.PathGeometry = geometry.TransformGeometry(new TranslateTransform(s - bounds.X, s - bounds.Y));
                bounds.Inflate(s, s);
                pathElement.Width = bounds.Width;
                pathElement.Height = bounds.Height;
                pathElement.TranslateX = bounds.X;
                pathElement.TranslateY = bounds.Y;
                // Selecting the path makes the tracker show its frame while it is drawn.
                ActiveSceneViewModel.ElementSelectionSet.SetSelection(pathElement);
                if (ActiveView.PenAdorner != null)
                {
                    // With a single point the figure has no segments, so the second argument is
                    // -1.
                    ActiveView.PenAdorner.PathEditContext = new PathEditContext(0, figure.Segments.Count - 1);
                    ActiveView.PenAdorner.EditingElement = pathElement;
                }
            }

            /// <summary>
            /// Ends the path: a path of one point is dropped, any other is one undo step.
            /// </summary>
            private void Finish()
            {
                // Nothing to end when no click has created an element since the last finish.
                if (EditingElement == null)
                    return;
                // A path of one point has no segment, so its transaction is cancelled instead of
                // committed.
                if (_points.Count > 1)
                    CommitEditTransaction();
                else
                    CancelEditTransaction();
                // Everything is reset so the next click starts a new path.
                EditingElement = null;
                _points.Clear();
                _closed = false;
                if (ActiveView.PenAdorner != null)
                {
                    ActiveView.PenAdorner.EditingElement = null;
                    ActiveView.PenAdorner.PathEditContext = null;
                }
                // The tracker is invalidated so the selection frame is recomputed for the finished
                // path.
                ActiveSceneViewModel.TrackerHelper.Invalidate();
            }
        }
    }
}
