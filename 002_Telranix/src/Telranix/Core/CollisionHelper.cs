/*
 * Geometry tests for 2D hit testing and intersection on WPF points, vectors and path geometries.
 * The point-in-triangle and point-in-quad tests are built on a same-side cross-product check. The
 * segment routines solve for crossing ratios and feed the path routines. PathSegmentIntersect
 * tests every straight edge of a PathGeometry against one segment, and PathPathIntersect repeats
 * that for every edge of another path, so both need paths made only of line and polyline segments.
 * All methods are stateless.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Telranix.Core
{
    public static class CollisionHelper
    {
        private static bool SameSide(Point p1, Point p2, Point a, Point b)
        {
            // The sign of each cross product tells which side of line a→b a point lies on; equal
            // signs give a non-negative product.
            double cp1 = Vector.CrossProduct((b - a), (p1 - a));
            double cp2 = Vector.CrossProduct((b - a), (p2 - a));

            // A zero product counts as the same side, so a point lying on the line passes, and so
            // does every point when a equals b.
            if (cp1 * cp2 >= 0) return true;
            else return false;
        }

        public static bool PointInTriangle(Point point, Point a, Point b, Point c)
        {
            // A point is inside when, for each edge, it lies on the same side as the opposite
            // vertex; points on an edge count as inside.
            return SameSide(point, a, b, c) && SameSide(point, b, a, c) && SameSide(point, c, a, b);
        }

        public static bool PointInPoly(Point point, Point a, Point b, Point c, Point d)
        {
            // Splits the quad along diagonal a–c into triangles abc and acd, which together cover
            // the quad exactly when that diagonal lies inside it, as it does for a convex quad
            // with vertices given in order.
            return PointInTriangle(point, a, b, c) || PointInTriangle(point, a, c, d);
        }

        public static Point Intersect(Point p1, Vector v1, Point p2, Vector v2)
        {
            // The lines are p1 + u·v1 and p2 + w·v2, and the inverse determinant is infinite for
            // parallel directions, so callers must pass non-parallel vectors. Example: p1 (0,0),
            // v1 (1,0), p2 (2,−1), v2 (0,1) give Proportionality 1, k1 0, k2 2 and the point
            // (2,0).
            double Proportionality = 1 / (v2.Y * v1.X - v1.Y * v2.X);
            double k1 = v1.Y * p1.X - v1.X * p1.Y;
            double k2 = v2.Y * p2.X - v2.X * p2.Y;

            return new Point(
                (v1.X * k2 - v2.X * k1) * Proportionality,
                (v1.Y * k2 - v2.Y * k1) * Proportionality);
        }

        /// <summary>
        /// Returns the intersection of the lines defined by two end points.
        /// </summary>
        public static Point? LineLineIntersect(Point start1, Point end1, Point start2, Point end2)
        {
            // Each line is written as dy·x + dx·y = c, with dx taken as start minus end so the
            // coefficients come straight from the two points.
            double dy1 = end1.Y - start1.Y;
            double dy2 = end2.Y - start2.Y;
            double dx1 = start1.X - end1.X;
            double dx2 = start2.X - end2.X;
            double denom = (dy1 * dx2) - (dy2 * dx1);

            Point? res = null;
            // denom is zero only for parallel or coincident lines, which return null. Example:
            // (0,0)–(2,2) and (0,2)–(2,0) give denom −8, c1 0, c2 −4 and the point (1,1); the
            // result can lie beyond either pair of end points.
            if (denom != 0)
            {
                double c1 = (dy1 * start1.X) + (dx1 * start1.Y);
                double c2 = (dy2 * start2.X) + (dx2 * start2.Y);
                res = new Point(((dx2 * c1) - (dx1 * c2)) / denom, ((dy1 * c2) - (dy2 * c1)) / denom);
            }

            return res;
        }


        public static bool SegmentSegmentIntersect(Point start1, Point end1, Point start2, Point end2, out double s, out double t)
        {
            double dy1 = end1.Y - start1.Y;
            double dy2 = end2.Y - start2.Y;
            double dx1 = start1.X - end1.X;
            double dx2 = start2.X - end2.X;
            double denom = (dy1 * dx2) - (dy2 * dx1);

            s = 0;
            t = 0;

            // Segments that IsClose judges near-parallel are reported as not crossing, with s and
            // t left at 0.
            if (denom.IsClose(0))
            {
                return false;
            }

            // v2 runs along the first segment, v1 along the second, and v3 from the second
            // segment's start to the first segment's start.
            Vector v1 = end2 - start2, v2 = end1 - start1, v3 = start1 - start2;

            double v1Pv3 = VectorHelper.PerpDot(v3, v1);
            double v1Pv2 = VectorHelper.PerpDot(v1, v2);

            // The ratio v1Pv3 / v1Pv2 must lie in [0,1] for the hit to be on the first segment.
            // Comparing the numerator against v1Pv2, with the direction flipped by its sign,
            // checks this without dividing. Both bounds are inclusive, so touching end points
            // count.
            if (v1Pv2 > 0)
            {
                if ((v1Pv3 < 0) || (v1Pv3 > v1Pv2)) return false;
            }
            else
            {
                if ((v1Pv3 > 0) || (v1Pv3 < v1Pv2)) return false;
            }

            double v2Pv3 = VectorHelper.PerpDot(v3, v2);

            // The same inclusive [0,1] check for the second ratio, v2Pv3 / v1Pv2.
            if (v1Pv2 > 0)
            {
                if ((v2Pv3 < 0) || (v2Pv3 > v1Pv2)) return false;
            }
            else
            {
                if ((v2Pv3 > 0) || (v2Pv3 < v1Pv2)) return false;
            }

            // s is the fraction along the first segment, which the point-returning overload uses
            // to place the hit; t is the matching fraction for the second segment.
            s = v1Pv3 / v1Pv2;
            t = v2Pv3 / v1Pv2;

            return true;
        }

        public static Point? SegmentSegmentIntersect(Point start1, Point end1, Point start2, Point end2)
        {
            Point? res = null;
            double s;
            double t;

            if (SegmentSegmentIntersect(start1, end1, start2, end2, out s, out t))
            {
                // Example: s = 0.25 on a segment from (0,0) to (4,0) gives the point (1,0).
                res = start1 + ((end1-start1) * s);
            }

            return res;
        }

        public static List<Point> PathSegmentIntersect(PathGeometry path, bool flatten, Point start, Point end)
        {
            List<Point> list = new List<Point>();

            // Quick reject: the Rect spanned by the segment's end points must overlap the path's
            // bounds before any edge is tested.
            if (path.Bounds.IntersectsWith(new Rect(start, end)))
            {
                // Flattening replaces curves with polyline segments, which the loop below
                // requires; any other segment type makes it throw.
                if (flatten) path = path.GetFlattenedPathGeometry();

                foreach (PathFigure figure in path.Figures)
                {
                    // begin holds the previous vertex, so each edge runs from where the last one
                    // ended; only edges listed in Segments are tested.
                    Point begin = figure.StartPoint;

                    foreach (PathSegment segment in figure.Segments)
                    {
                        if (segment.GetType() == typeof(PolyLineSegment))
                        {
                            PolyLineSegment pls = (PolyLineSegment)segment;

                            foreach (Point p in pls.Points)
                            {
                                Point? i = SegmentSegmentIntersect(begin, p, start, end);
                                // A crossing exactly at a vertex shared by two edges can be added
                                // once for each edge, since both tests include their end points.
                                if (i.HasValue) list.Add(i.Value);
                               
                                begin = p;
                            }
                        }
                        else if (segment.GetType() == typeof(LineSegment))
                        {
                            LineSegment ls = (LineSegment)segment;
                            Point? i = SegmentSegmentIntersect(begin, ls.Point, start, end);
                            if (i.HasValue) list.Add(i.Value);
                            
                            begin = ls.Point;
                        }
                        else throw new ArgumentException("The PathGeometry has to be flattened prior to calling this method!");
                    }
                }
            }

            return list;
        }

        public static List<Point> PathPathIntersect(PathGeometry path1, bool flatten1,PathGeometry path2, bool flatten2 )
        {
            List<Point> list = new List<Point>();

            // The two paths' bounds must overlap before any pair of edges is tested.
            if (path1.Bounds.IntersectsWith(path2.Bounds))
            {
                if (flatten1) path1 = path1.GetFlattenedPathGeometry();
                if (flatten2) path2 = path2.GetFlattenedPathGeometry();

                foreach (PathFigure figure in path1.Figures)
                {
                    Point begin = figure.StartPoint;

                    foreach (PathSegment segment in figure.Segments)
                    {
                        if (segment.GetType() == typeof(PolyLineSegment))
                        {
                            PolyLineSegment pls = (PolyLineSegment)segment;
                            foreach (Point p in pls.Points)
                            {
                                // path2 is passed with flatten false because it was already
                                // flattened above when flatten2 is set; otherwise it must hold
                                // only line segments. Every edge of path1 is tested against every
                                // edge of path2, so the cost grows with the product of their edge
                                // counts.
                                list.AddRange(PathSegmentIntersect(path2, false, begin, p));
                                begin = p;
                            }
                        }
                        else if (segment.GetType() == typeof(LineSegment))
                        {
                            LineSegment ls = (LineSegment)segment;

                            list.AddRange(PathSegmentIntersect(path2, false, begin, ls.Point));
                            begin = ls.Point;
                        }
                        else throw new ArgumentException("The PathGeometry has to be flattened prior to calling this method!");
                    }
                }
            }

            return list;
        }
    }
}
