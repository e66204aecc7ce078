using System;
using System.Windows;
using System.Windows.Media;
using Telranix.DesignSurface;
using Telranix.DesignSurface.Tools;
using Telranix.AldeTro.DesignSurface.ViewModels;

namespace Telranix.AldeTro.DesignSurface.Tools.Behaviors
{
    /// <summary>
    /// Creates an element of a node type in the current zone over the rectangle dragged (Shift: a
    /// square), or at its default size where the view is clicked. One undo step.
    /// </summary>
    public class ElementDragCreateBehavior : ElementCreateBehavior
    {
        private static readonly Size DefaultSize = new Size(100, 100);
        private readonly Type _nodeType;
        private readonly string _undoDescription;

        /// <summary>Whether the last selection tool comes back once an element is made.</summary>
        public static bool JumpToSelectionTool = true;

        /// <summary>Whether the new element is selected.</summary>
        public static bool AddToSelection = true;

        public ElementDragCreateBehavior(ToolBehaviorContext toolContext, Type nodeType, string undoDescription)
            : base(toolContext)
        {
            _nodeType = nodeType;
            _undoDescription = undoDescription;
        }

        protected override bool OnButtonDown(Point pointerPosition)
        {
            return true;
        }

        protected override bool OnDrag(Point dragStartPosition, Point dragCurrentPosition, bool scrollNow)
        {
            DrawingContext context = OpenFeedback();
            context.DrawRectangle(null, new Pen(Brushes.Black, 1 / ActiveView.Zoom), GetRect(dragStartPosition, dragCurrentPosition));
            CloseFeedback();
            return true;
        }

        protected override bool OnDragEnd(Point dragStartPosition, Point dragEndPosition)
        {
            ClearFeedback();
            Rect rect = GetRect(dragStartPosition, dragEndPosition);
            if (rect.Width < 2 || rect.Height < 2)
                rect = new Rect(dragStartPosition, DefaultSize);
            Create(rect);
            return true;
        }

        protected override bool OnClickEnd(Point pointerPosition, int clickCount)
        {
            Create(new Rect(pointerPosition, DefaultSize));
            return true;
        }

        private Rect GetRect(Point start, Point end)
        {
            if (IsShiftDown)
            {
                double side = Math.Max(Math.Abs(end.X - start.X), Math.Abs(end.Y - start.Y));
                end = new Point(start.X + (end.X < start.X ? -side : side), start.Y + (end.Y < start.Y ? -side : side));
            }
            return new Rect(start, end);
        }

        private void Create(Rect rect)
        {
            if (ActiveSceneViewModel == null || ActiveSceneViewModel.ActiveSceneInsertionPoint == null)
                return;
            EnsureEditTransaction(_undoDescription);
            EditingElement = InsertElement(_nodeType) as Base2DElement;
            EditingElement.Width = rect.Width;
            EditingElement.Height = rect.Height;
            EditingElement.TranslateX = rect.X;
            EditingElement.TranslateY = rect.Y;
            if (AddToSelection)
                ActiveSceneViewModel.ElementSelectionSet.SetSelection(EditingElement);
            CommitEditTransaction();
            ActiveSceneViewModel.TrackerHelper.Invalidate();
            if (JumpToSelectionTool && ToolBehaviorContext.ToolManager != null)
                ToolBehaviorContext.ToolManager.ActiveTool = ToolBehaviorContext.ToolManager.LastSelectionTool;
        }
    }

    /// <summary>
    /// Base of the behaviors that draw a path (pen, pencil): they add a path element to the zone.
    /// </summary>
    public class PathCreateBehavior : ElementCreateBehavior
    {
        /// <summary>The squared distance, in screen pixels, at which an end point closes the figure.</summary>
        protected const double CloseDistance = 64.0;

        public PathCreateBehavior(ToolBehaviorContext toolContext)
            : base(toolContext)
        {
        }

        protected PathElement CreatePathElement()
        {
            return InsertElement(typeof(Models.PathDocumentNode)) as PathElement;
        }
    }
}
