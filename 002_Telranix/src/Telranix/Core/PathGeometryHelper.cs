using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Telranix.Core
{
    /// <summary>
    /// Copies of path geometries, and the two segment forms a path takes: the path editor works on
    /// single segments (one anchor each), the stored path keeps runs of them as poly segments.
    /// </summary>
    public static class PathGeometryHelper
    {
        /// <summary>
        /// Returns a modifiable deep copy, or null for no geometry.
        /// </summary>
        public static Geometry CloneGeometry(Geometry geometry)
        {
            return geometry == null ? null : geometry.Clone();
        }

        /// <summary>
        /// The start point of the first figure, or (0,0) for a path without figures.
        /// </summary>
        public static Point GetFirstPoint(PathGeometry geometry)
        {
            return geometry.Figures.Count > 0 ? geometry.Figures[0].StartPoint : new Point();
        }

        /// <summary>
        /// Replaces every poly line, poly Bezier and poly quadratic Bezier segment by its single
        /// segments, in place. A poly Bezier of 6 points becomes two Bezier segments.
        /// </summary>
        public static void SplitPolySegmentsToSingleSegments(PathGeometry geometry)
        {
            foreach (PathFigure figure in geometry.Figures)
            {
                var segments = new List<PathSegment>();
                foreach (PathSegment segment in figure.Segments)
                {
                    var line = segment as PolyLineSegment;
                    var bezier = segment as PolyBezierSegment;
                    var quadratic = segment as PolyQuadraticBezierSegment;
                    if (line != null)
                    {
                        foreach (Point p in line.Points)
                            segments.Add(new LineSegment(p, segment.IsStroked) { IsSmoothJoin = segment.IsSmoothJoin });
                    }
                    else if (bezier != null)
                    {
                        for (int i = 0; i + 2 < bezier.Points.Count; i += 3)
                            segments.Add(new BezierSegment(bezier.Points[i], bezier.Points[i + 1], bezier.Points[i + 2], segment.IsStroked) { IsSmoothJoin = segment.IsSmoothJoin });
                    }
                    else if (quadratic != null)
                    {
                        for (int i = 0; i + 1 < quadratic.Points.Count; i += 2)
                            segments.Add(new QuadraticBezierSegment(quadratic.Points[i], quadratic.Points[i + 1], segment.IsStroked) { IsSmoothJoin = segment.IsSmoothJoin });
                    }
                    else
                    {
                        segments.Add(segment);
                    }
                }
                figure.Segments = new PathSegmentCollection(segments);
            }
        }

        /// <summary>
        /// Joins each run of two or more neighbouring line, Bezier or quadratic Bezier segments of
        /// the same kind and stroke into one poly segment, in place; the opposite of
        /// SplitPolySegmentsToSingleSegments.
        /// </summary>
        public static void CollapseSingleSegmentsToPolySegments(PathGeometry geometry)
        {
            foreach (PathFigure figure in geometry.Figures)
            {
                var segments = new List<PathSegment>();
                var run = new List<PathSegment>();
                foreach (PathSegment segment in figure.Segments)
                {
                    if (run.Count > 0 && (segment.GetType() != run[0].GetType() || segment.IsStroked != run[0].IsStroked || segment.IsSmoothJoin != run[0].IsSmoothJoin))
                        FlushRun(run, segments);
                    if (segment is LineSegment || segment is BezierSegment || segment is QuadraticBezierSegment)
                        run.Add(segment);
                    else
                        segments.Add(segment);
                }
                FlushRun(run, segments);
                figure.Segments = new PathSegmentCollection(segments);
            }
        }

        private static void FlushRun(List<PathSegment> run, List<PathSegment> segments)
        {
            if (run.Count == 1)
            {
                segments.Add(run[0]);
            }
            else if (run.Count > 1)
            {
                var points = new PointCollection();
                PathSegment poly;
                if (run[0] is LineSegment)
                {
                    foreach (LineSegment s in run) points.Add(s.Point);
                    poly = new PolyLineSegment(points, run[0].IsStroked);
                }
                else if (run[0] is BezierSegment)
                {
                    foreach (BezierSegment s in run) { points.Add(s.Point1); points.Add(s.Point2); points.Add(s.Point3); }
                    poly = new PolyBezierSegment(points, run[0].IsStroked);
                }
                else
                {
                    foreach (QuadraticBezierSegment s in run) { points.Add(s.Point1); points.Add(s.Point2); }
                    poly = new PolyQuadraticBezierSegment(points, run[0].IsStroked);
                }
                poly.IsSmoothJoin = run[0].IsSmoothJoin;
                segments.Add(poly);
            }
            run.Clear();
        }
    }
}
