/*
 * Geometry helpers for WPF: they bake transforms into a PathGeometry, write a geometry as
 * abbreviated XAML, interpolate points and vectors, and find the closest point on a line segment.
 * They also build a cubic Bézier path through points with Catmull-Rom style tangents, and thin a
 * point list by dropping points that stay within a tolerance of a chord. The closest-point helpers
 * build on one another, and Simplify relies on recursiveToleranceBar to pick how far ahead it may
 * jump.
 */
using System;
using System.Collections.Generic;
using System.Windows.Markup;
using System.Windows;
using System.Windows.Media;

namespace Telranix.Core
{
    public static class GeometryHelper
    {
        /// <summary>
        /// Sets a temporary transform on the input so the figures copied by AddGeometry pick up the
        /// combined transform, then puts the original transform back so the caller's geometry is
        /// left as it was.
        /// </summary>
        public static PathGeometry TransformGeometry(this Geometry geometry, Transform transform)
        {
            var result = new PathGeometry();
            var geometryTransform = geometry.Transform;
            var matrix = transform.Value;
            if (geometryTransform == null || TransformHelper.IsIdentity(geometryTransform))
            {
                geometry.Transform = new MatrixTransform { Matrix = matrix };
            }
            else
            {
                // WPF matrices multiply in row-vector order, so the geometry's own transform is
                // applied first and the given transform second.
                geometry.Transform = new MatrixTransform { Matrix = geometryTransform.Value * matrix };
            }
            result.AddGeometry(geometry);
            geometry.Transform = geometryTransform;

            return result;
        }

        /// <summary>
        /// Serializes with XamlWriter and strips the outer element to leave only the inner markup;
        /// geometries other than StreamGeometry and PathGeometry are flattened first, turning
        /// curves into line segments.
        /// </summary>
        public static string ToAbbreviatedGeometry(this Geometry geometry)
        {
            if (geometry is StreamGeometry)
            {
                string result = XamlWriter.Save(geometry);
                result = result.Replace("<StreamGeometry xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\">", "");
                result = result.Replace("</StreamGeometry>", "");
                return result;
            }
            else
            {
                var pathGeometry = geometry as PathGeometry ?? geometry.GetFlattenedPathGeometry();
                string result = XamlWriter.Save(pathGeometry);
                result = result.Replace("<PathGeometry xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\">", "");
                result = result.Replace("</PathGeometry>", "");
                return result;
            }
        }

        public static Point Midpoint(Point lhs, Point rhs)
        {
            return new Point((lhs.X + rhs.X) / 2.0, (lhs.Y + rhs.Y) / 2.0);
        }

        public static double Lerp(double x, double y, double s)
        {
            // s=0 gives x and s=1 gives y, so Lerp(2, 10, 0.25) gives 4; values of s outside 0 to
            // 1 extrapolate past the ends.
            return x + s * (y - x);
        }

        public static Point Lerp(Point pointA, Point pointB, double alpha)
        {
            var result = new Point(
                  Lerp(pointA.X, pointB.X, alpha),
                  Lerp(pointA.Y, pointB.Y, alpha));
            return result;
        }
        public static Vector Lerp(Vector vectorA, Vector vectorB, double alpha)
        {
            var result = new Vector(
                  Lerp(vectorA.X, vectorB.X, alpha),
                  Lerp(vectorA.Y, vectorB.Y, alpha));
            return result;
        }

        /// <summary>
        /// Returns the unclamped projection parameter along the line. For example, the point (5,5)
        /// on (0,0)-(10,0) gives 50/100 = 0.5, and (20,0) gives 2. A zero-length segment gives NaN.
        /// </summary>
        public static double ClosestPointFractionLengthOnLineSegment(Point point, Point lineStart, Point lineEnd)
        {
            var line = lineEnd - lineStart;
            double lineLength = line.LengthSquared;
            if (lineLength.IsZero() == false)
            {
                var v = point - lineStart;
                return MathExtentions.Dot(v, line) / lineLength;
            }
            else
            {
                return double.NaN;
            }
        }

        public static Point ClosestPointOnLineSegment(Point point, Point lineStart, Point lineEnd)
        {
            double fraction = ClosestPointFractionLengthOnLineSegment(point, lineStart, lineEnd);
            // A NaN parameter, from a zero-length segment, falls back to the start point like any
            // parameter at or below zero.
            if (double.IsNaN(fraction) || fraction <= 0)
            {
                return lineStart;
            }
            else if (fraction >= 1)
            {
                return lineEnd;
            }
            else
            {
                return Lerp(lineStart, lineEnd, fraction);
            }
        }

        public static double ClosestPointDistanceOnLineSegment(Point point, Point lineStart, Point lineEnd)
        {
            return (point.Distance(ClosestPointOnLineSegment(point, lineStart, lineEnd)));
        }

        public static double ClosestPointDistanceSquaredOnLineSegment(Point point, Point lineStart, Point lineEnd)
        {
            return (point.DistanceSquared(ClosestPointOnLineSegment(point, lineStart, lineEnd)));
        }

        public static bool GetClosestPointOnLineSegment(Point point, Point a, Point b, double toleranceSquared, out double resultParameter, out Point resultPoint, out double resultDistanceSquared)
        {
            return GetClosestPointOnTransformedLineSegment(point, a, b, Matrix.Identity, toleranceSquared, out resultParameter, out resultPoint, out resultDistanceSquared);
        }

        /// <summary>
        /// The query point is in transformed space while a and b are not; resultPoint is
        /// interpolated between the untransformed a and b, and only the distance is measured after
        /// transforming it.
        /// </summary>
        public static bool GetClosestPointOnTransformedLineSegment(Point point, Point a, Point b, Matrix matrix, double toleranceSquared,
            out double resultParameter, out Point resultPoint, out double resultDistanceSquared)
        {
            // Matrix.Transform on a Vector ignores the translation, which is correct here because
            // only the direction of the transformed segment is needed.
            var p = matrix.Transform(b - a);
            var v = point - matrix.Transform(a);
            var f = p.LengthSquared;
            // A nearly zero-length transformed segment takes parameter 0, so the result snaps to
            // a.
            if (f < Tolerances.SquaredDistanceTolerance)
            {
                resultParameter = 0;
            }
            else
            {
                resultParameter = MathExtentions.Dot(p, v) / f;
            }
            if (resultParameter <= 0)
            {
                resultParameter = 0;
                resultPoint = a;
            }
            else if (resultParameter >= 1)
            {
                resultParameter = 1;
                resultPoint = b;
            }
            else
            {
                resultPoint = MathExtentions.Lerp(a, b, resultParameter);
            }
            var delta = matrix.Transform(resultPoint) - point;
            resultDistanceSquared = delta.LengthSquared;
            // The out values are set even when the point lies outside the tolerance; the return
            // value only says whether it lies within it.
            return resultDistanceSquared <= toleranceSquared;
        }

        /// <summary>
        /// Input Points[0] MUST BE identical to Points[Points.Length - 1] if isClosed == true
        /// </summary>
        public static PathGeometry GetPathGeometryFromCatmullRomSpline(IList<Point> points, double k, bool isClosed)
        {
            // Each span from points[i] to points[i+1] becomes one cubic Bézier with control points
            // points[i] + (points[i+1] - points[i-1])*k and points[i+1] - (points[i+2] -
            // points[i])*k, so count points give count-1 spans of three Bézier points each.
            var geometry = new PathGeometry();
            var pathFigure = new PathFigure();
            geometry.Figures.Add(pathFigure);
            if (points.Count > 2)
            {
                var lastPoint = points[points.Count - 1];
                if (isClosed == true)
                {
                    // The caller's list is overwritten here and restored at the end, so it must be
                    // writable.
                    points[points.Count - 1] = points[0];
                }

                var bezier = new PolyBezierSegment();
                pathFigure.Segments.Add(bezier);
                pathFigure.StartPoint = points[0];
                int j = points.Count - 2;
                // In the open case the start tangent uses points[1] - points[0]; in the closed
                // case it wraps to points[j], the point before the closing duplicate.
                bezier.Points.Add(points[0] + (points[1] - points[isClosed ? j : 0]) * k);
                bezier.Points.Add(points[1] - (points[2] - points[0]) * k);
                bezier.Points.Add(points[1]);
                // For 4 open points j is 2, so this runs once for the span 1 to 2 between the
                // first span and the last span.
                for (int i = 1; i < j; i++)
                {
                    bezier.Points.Add(points[i] + (points[i + 1] - points[i - 1]) * k);
                    bezier.Points.Add(points[i + 1] + (points[i] - points[i + 2]) * k);
                    bezier.Points.Add(points[i + 1]);
                }
                bezier.Points.Add(points[j] + (points[j + 1] - points[j - 1]) * k);
                // In the open case the end tangent uses points[j+1] - points[j]; in the closed
                // case it wraps to points[1] - points[j].
                bezier.Points.Add(points[j + 1] - (points[(isClosed ? 0 : j) + 1] - points[j]) * k);
                bezier.Points.Add(points[j + 1]);
                if (isClosed)
                {
                    points[points.Count - 1] = lastPoint;
                }
            }
            else if (points.Count > 0)
            {
                // One point gives an empty figure at that point and two points give a straight
                // line; an empty list leaves the figure with no segments.
                pathFigure.StartPoint = points[0];
                if (points.Count == 2)
                {
                    pathFigure.Segments.Add(new LineSegment { Point = points[1] });
                }
            }
            return geometry;
        }
        public static PointCollection Simplify(PointCollection points, double tolerance, int lookAhead)
        {
            try
            {
                double toleranceSquared = tolerance * tolerance;
                // A look-ahead of 1 or less returns the input collection itself, not a copy.
                if (lookAhead <= 1)
                {
                    return points;
                }
                PointCollection ret = new PointCollection();
                int count = points.Count;
                if (lookAhead > (count - 1))
                {
                    lookAhead = (count - 1);
                }
                // An empty input with lookAhead above 1 throws here and the catch returns null.
                ret.Add(points[0]);
                int lookAheadRetVal;
                // Example: (0,0),(1,0.1),(2,0),(3,5) with tolerance 0.5 and lookAhead 3 keeps
                // (0,0),(2,0),(3,5). Point 1 lies about 0.8 from the chord to (3,5) but only 0.1
                // from the chord to (2,0), so the first jump is 2.
                for (int currentIndex = 0; currentIndex < count; currentIndex++)
                {
                    if ((currentIndex + lookAhead) > (count - 1))
                    {
                        // Near the end the window shrinks so it never reaches past the last point,
                        // and the reduced value carries into later steps.
                        lookAhead = (count - currentIndex) - 1;
                    }
                    lookAheadRetVal = recursiveToleranceBar(points, currentIndex, lookAhead, toleranceSquared);
                    if (lookAheadRetVal > 0)
                    {
                        ret.Add(points[currentIndex + lookAheadRetVal]);
                        // Together with the loop increment this moves currentIndex to the point
                        // just added.
                        currentIndex = currentIndex + (lookAheadRetVal - 1);
                    }
                }
                return ret;
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Checks each point between i and i+lookAhead against the infinite line through the chord.
        /// The first one at or beyond tolerance shrinks the window by one and tries again, and the
        /// window that fits is returned. A window of 1 has no points between, so it always fits.
        /// </summary>
        private static int recursiveToleranceBar(PointCollection points, int i, int lookAhead, double toleranceSquared)
        {
            var to = i + lookAhead;
            var toI = points[to] - points[i];
            var toLengthSquared = toI.LengthSquared;
            for (var k = i + 1; k < to; k++)
            {
                var ki = points[k] - points[i];
                // A zero-length chord projects every point onto points[i], so the test becomes the
                // distance to points[i].
                var f = toLengthSquared == 0 ? 0 : (ki.X * toI.X + ki.Y * toI.Y) / toLengthSquared;
                var project = points[i] + f * toI;
                var r = project.DistanceSquared(points[k]);
                if (r >= toleranceSquared)
                {
                    lookAhead = lookAhead - 1;
                    if (lookAhead <= 0)
                    {
                        return 0;
                    }
                    else
                    {
                        return recursiveToleranceBar(points, i, lookAhead, toleranceSquared);
                    }
                }
            }
            return lookAhead;
        }
    }
}
