using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Telranix.Core;
using Telranix.AldeTro.DesignSurface.ViewModels;

namespace Telranix.AldeTro.DesignSurface
{
    /// <summary>
    /// One point (PathPoint) or segment (PathSegment2) of a figure of an element's path; PartIndex
    /// counts the points of the figure, the start point being 0.
    /// </summary>
    public abstract class PathPart
    {
        protected PathPart(Base2DElement element, PathType pathType, int figureIndex, int partIndex)
        {
            Element = element;
            PathType = pathType;
            FigureIndex = figureIndex;
            PartIndex = partIndex;
        }

        public Base2DElement Element { get; private set; }

        public PathType PathType { get; private set; }

        public int FigureIndex { get; private set; }

        public int PartIndex { get; private set; }
    }

    public class PathPoint : PathPart
    {
        public PathPoint(Base2DElement element, PathType pathType, int figureIndex, int partIndex)
            : base(element, pathType, figureIndex, partIndex)
        {
        }
    }

    /// <summary>A segment, named by the index of the point it ends at.</summary>
    public class PathSegment2 : PathPart
    {
        public PathSegment2(Base2DElement element, PathType pathType, int figureIndex, int partIndex)
            : base(element, pathType, figureIndex, partIndex)
        {
        }
    }

    /// <summary>
    /// The points and segments of paths that are selected for editing.
    /// </summary>
    public class PathPartSelectionSet
    {
        private readonly List<PathPart> _selection = new List<PathPart>();

        public event EventHandler Changed;

        public void SetSelection(IEnumerable<PathPart> parts)
        {
            _selection.Clear();
            _selection.AddRange(parts);
            OnChanged();
        }

        public void Clear()
        {
            if (_selection.Count > 0)
            {
                _selection.Clear();
                OnChanged();
            }
        }

        public ICollection<PathPart> GetSelectionByElement(Base2DElement element, PathType pathType)
        {
            return _selection.Where(p => p.Element == element && p.PathType == pathType).ToList();
        }

        private void OnChanged()
        {
            if (Changed != null)
                Changed(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Where the pen is in the path it edits: the figure and the segment.
    /// </summary>
    public class PathEditContext
    {
        public PathEditContext(int figureIndex, int segmentIndex)
        {
            FigureIndex = figureIndex;
            SegmentIndex = segmentIndex;
        }

        public int FigureIndex { get; private set; }

        public int SegmentIndex { get; private set; }
    }

    /// <summary>
    /// The path of an element as the path editor sees it: a copy in single segments that the
    /// editor changes between BeginEditing and EndEditing, when it goes back to the element.
    /// </summary>
    public abstract class PathEditorTarget
    {
        protected PathEditorTarget(PrintViewModel viewModel)
        {
            ViewModel = viewModel;
        }

        public PrintViewModel ViewModel { get; private set; }

        public PathGeometry PathGeometry { get; set; }

        public bool IsEditing { get; private set; }

        public abstract Base2DElement EditingElement { get; }

        public abstract PathType PathType { get; }

        /// <summary>Reloads PathGeometry from the element.</summary>
        public abstract void UpdateCachedPath();

        /// <summary>Ends any edit and takes the path out of the scene.</summary>
        public abstract void RemovePath();

        public void BeginEditing()
        {
            if (IsEditing)
                return;
            IsEditing = true;
            BeginEditingInternal();
        }

        /// <summary>Writes the edited path back; pathJustCreated is true for a path the pen has just drawn.</summary>
        public void EndEditing(bool pathJustCreated)
        {
            if (!IsEditing)
                return;
            IsEditing = false;
            EndEditingInternal(pathJustCreated);
        }

        protected virtual void BeginEditingInternal()
        {
        }

        protected virtual void EndEditingInternal(bool pathJustCreated)
        {
        }
    }

    /// <summary>
    /// Rescales the path of an element that is resized, so the path fills the new size inside the
    /// stroke (the path lies half a stroke inside the element's frame).
    /// </summary>
    public class PathTransformHelper
    {
        private readonly IPathElement _element;
        private readonly PathGeometry _startGeometry;
        private readonly Size _startSize;

        public PathTransformHelper(IPathElement element, Size startSize)
        {
            _element = element;
            _startGeometry = element.PathGeometry.Clone();
            _startSize = startSize;
        }

        public void Update(double scaleX, double scaleY)
        {
            double s = _element.HalfStrokeThickness;
            double innerWidth = _startSize.Width - 2 * s;
            double innerHeight = _startSize.Height - 2 * s;
            double x = innerWidth > 0 ? Math.Max(0, _startSize.Width * scaleX - 2 * s) / innerWidth : 1;
            double y = innerHeight > 0 ? Math.Max(0, _startSize.Height * scaleY - 2 * s) / innerHeight : 1;
            _element.PathGeometry = _startGeometry.TransformGeometry(new ScaleTransform(x, y, s, s));
        }
    }

    public static class PathSegmentHelper
    {
        public static int GetPointCount(PathSegment segment)
        {
            if (segment is BezierSegment) return 3;
            if (segment is QuadraticBezierSegment) return 2;
            if (segment is PolyLineSegment) return ((PolyLineSegment)segment).Points.Count;
            if (segment is PolyBezierSegment) return ((PolyBezierSegment)segment).Points.Count;
            if (segment is PolyQuadraticBezierSegment) return ((PolyQuadraticBezierSegment)segment).Points.Count;
            return 1;
        }

        public static Point GetLastPoint(PathSegment segment)
        {
            if (segment is LineSegment) return ((LineSegment)segment).Point;
            if (segment is BezierSegment) return ((BezierSegment)segment).Point3;
            if (segment is QuadraticBezierSegment) return ((QuadraticBezierSegment)segment).Point2;
            if (segment is ArcSegment) return ((ArcSegment)segment).Point;
            if (segment is PolyLineSegment) return ((PolyLineSegment)segment).Points.Last();
            if (segment is PolyBezierSegment) return ((PolyBezierSegment)segment).Points.Last();
            return ((PolyQuadraticBezierSegment)segment).Points.Last();
        }
    }

    public static class PathFigureHelper
    {
        /// <summary>The start point and the points of every segment.</summary>
        public static int GetPointCount(PathFigure figure)
        {
            return 1 + figure.Segments.Sum(s => PathSegmentHelper.GetPointCount(s));
        }

        /// <summary>A closed figure whose last segment already ends on the start point.</summary>
        public static bool IsCloseSegmentDegenerate(PathFigure figure)
        {
            return figure.IsClosed && figure.Segments.Count > 0 && PathSegmentHelper.GetLastPoint(figure.Segments[figure.Segments.Count - 1]) == figure.StartPoint;
        }

        /// <summary>A closed figure whose last point is its start point, so both stand for one point.</summary>
        public static bool IsReallyClosed(PathFigure figure)
        {
            return IsCloseSegmentDegenerate(figure);
        }

        /// <summary>
        /// The segment that holds a point, and the point's index in it; -1 for the start point.
        /// </summary>
        public static int GetSegmentIndexFromPointIndex(PathFigure figure, int pointIndex, out int segmentPointIndex)
        {
            int first = 1;
            for (int i = 0; i < figure.Segments.Count; i++)
            {
                int count = PathSegmentHelper.GetPointCount(figure.Segments[i]);
                if (pointIndex < first + count)
                {
                    segmentPointIndex = pointIndex - first;
                    return pointIndex < first ? -1 : i;
                }
                first += count;
            }
            segmentPointIndex = 0;
            return -1;
        }
    }
}
