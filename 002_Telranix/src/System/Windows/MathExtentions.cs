/*
 * Stateless WPF 2D geometry helpers: anchor points on a Rect, basis and inverse operations on a
 * Matrix, vector normalization, direction snapping and angle conversion, distances, interpolation,
 * and projecting a point onto a line or segment. Most methods stand alone. The closest-point
 * family builds on itself: the projection fraction feeds the clamped segment point, which feeds
 * both distance variants, and Lerp turns a fraction into a point. Each method handles degenerate
 * input in its own way, with a fallback vector, NaN, an exception or Rect.Empty.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Diagnostics.Contracts;
using System.Windows.Controls;
using Telranix.Core;

namespace System.Windows
{
    public static class MathExtentions
    {
        public static Point Center(this Rect rect)
        {
            return new Point(rect.X + rect.Width * 0.5, rect.Y + rect.Height * 0.5);
        }

        public static Point TopCenter(this Rect rect)
        {
            return new Point(rect.X + rect.Width * 0.5, rect.Y);
        }

        public static Point BottomCenter(this Rect rect)
        {
            return new Point(rect.X + rect.Width * 0.5, rect.Y + rect.Height);
        }

        public static Point MiddleLeft(this Rect rect)
        {
            return new Point(rect.X, rect.Y + rect.Height * 0.5);
        }

        public static Point MiddleRight(this Rect rect)
        {
            return new Point(rect.X + rect.Width, rect.Y + rect.Height * 0.5);
        }

        /// <summary>
        /// origin is a fraction of the size, not a point: (0,0) gives the top-left corner,
        /// (0.5,0.5) matches Center(), and (1,1) gives the bottom-right; values outside 0..1 land
        /// outside the rectangle.
        /// </summary>
        public static Point Center(this Rect rect, Point origin)
        {
            return new Point(rect.X + rect.Width * origin.X, rect.Y + rect.Height * origin.Y);
        }

        public static Vector BasisX(this Matrix matrix)
        {
            return new Vector(matrix.M11, matrix.M12);
        }

        public static Vector BasisY(this Matrix matrix)
        {
            return new Vector(matrix.M21, matrix.M22);
        }

        public static Vector Perpendicular(this Vector vector)
        {
            return new Vector(-vector.Y, vector.X);
        }

        public static double Dot(this Vector vector1, Vector vector2)
        {
            return vector1.X * vector2.X + vector1.Y * vector2.Y;
        }

        /// <summary>
        /// Both vectors must reach the squared distance tolerance, or the answer is false. The
        /// cosine of the angle between them must then be below -0.99999, roughly within a quarter
        /// degree of exactly opposite.
        /// </summary>
        public static bool IsOpposite(this Vector vector1, Vector vector2)
        {
            double lenSq1 = vector1.LengthSquared;
            double lenSq2 = vector2.LengthSquared;

            if (lenSq1 >= Tolerances.SquaredDistanceTolerance && lenSq2 >= Tolerances.SquaredDistanceTolerance)
            {
                double cos = Dot(vector1, vector2) / Math.Sqrt(lenSq1 * lenSq2);
                return cos < -0.99999;
            }
            else
            {
                return false;
            }
        }

        public static Vector Normalized(this Vector vector)
        {
            Vector ret = new Vector(vector.X, vector.Y);
            double len = ret.Length;
            // A near-zero vector returns the unit vector (0,1) instead of dividing by a tiny
            // length.
            if (len <= Tolerances.DistanceTolerance)
                return new Vector(0, 1);
            return ret / len;
        }

        /// <summary>
        /// Projects the vector onto the closest of axisCount evenly spaced directions starting at
        /// +X. For (3,1) with axisCount 4 the dots are 3, 1, -3, -1, so the result is (3,0). If no
        /// axis has a positive dot (zero vector, or axisCount 0 or less), the input comes back
        /// unchanged.
        /// </summary>
        public static Vector Snap(this Vector vector, int axisCount)
        {
            double maxDot = 0;
            Vector ret = vector;
            for (int i = 0; i < axisCount; i++)
            {
                double angle = 2 * Math.PI * i / axisCount;

                Vector axisVector = new Vector(Math.Cos(angle), Math.Sin(angle));
                double dot = vector * axisVector;

                if (dot> maxDot)
                {
                    maxDot = dot;
                    ret = axisVector * dot;
                }
            }

            return ret;
        }

        public static Vector FromAngle(double angle)
        {
            angle *= Math.PI / 180.0;
            return new Vector(Math.Cos(angle), Math.Sin(angle));
        }

        public static double DistanceSquared(this Point point1, Point point2)
        {
            double dx = point1.X - point2.X;
            double dy = point1.Y - point2.Y;
            return dx * dx + dy * dy;
        }

        public static double Distance(this Point point1, Point point2)
        {
            double dx = point1.X - point2.X;
            double dy = point1.Y - point2.Y;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// t is not clamped: 0 gives point1, 1 gives point2, and other values extrapolate along the
        /// line.
        /// </summary>
        public static Point Lerp(this Point point1, Point point2, double t)
        {
            double s = (1.0 - t);
            return new Point(s * point1.X + t * point2.X, s * point1.Y + t * point2.Y);
        }

        public static Point Midpoint(this Point a, Point b)
        {
            return new Point((a.X + b.X) * 0.5, (a.Y + b.Y) * 0.5);
        }

        /// <summary>
        /// Unlike Matrix.Invert, a singular matrix does not throw. Its linear part is rebuilt from
        /// the longer transformed axis ud plus a unit vector perpendicular to it, the offset is
        /// kept, and that matrix is inverted. Example: scale (2,0;0,0) gives basisX (2,0) and
        /// basisY (0,0), so ud=(2,0), vd=(0,1), and the inverse scales X by 0.5 and Y by 1.
        /// </summary>
        public static Matrix SafeInverse(this Matrix matrix)
        {
            Matrix ret = matrix;

            if (!ret.HasInverse)
            {
                Vector basisX = new Vector(1.0, 0.0) * ret;
                Vector basisY = new Vector(0.0, 1.0) * ret;

                bool valuableX = basisX.LengthSquared > basisY.LengthSquared;

                Vector ud = valuableX ? basisX : basisY;
                if (ud.LengthSquared < Tolerances.DistanceTolerance)
                    ud = new Vector(1.0, 0.0);

                Vector vd = new Vector(-ud.Y, ud.X);
                vd = vd / vd.Length;

                if (valuableX)
                    ret = new Matrix(ud.X, ud.Y, vd.X, vd.Y, ret.OffsetX, ret.OffsetY);
                else
                    ret = new Matrix(vd.X, vd.Y, ud.X, ud.Y, ret.OffsetX, ret.OffsetY);
            }
            ret.Invert();
            return ret;
        }

        public static Rect Inflate(this Rect rect, Thickness thickness)
        {
            return Inflate(rect, thickness.Left, thickness.Top, thickness.Right, thickness.Bottom);
        }

        /// <summary>
        /// The offsets push each side outward, and negative values pull it in. An empty rect
        /// throws. If the size shrinks below zero the result is Rect.Empty, because the
        /// Width/Height setters reject negative values. Example: (0,0,4,4) with left 1 and right -6
        /// gives width -1, so Empty.
        /// </summary>
        public static Rect Inflate(this Rect r, double left, double top, double right, double bottom)
        {
            Rect rect = r;
            if (rect.IsEmpty)
            {
                throw new InvalidOperationException("Cannot Call Method");
            }
            rect.X -= left;
            rect.Y -= top;
            double width = rect.Width + left + right;
            double height = rect.Height + top + bottom;
            if ((width < 0.0) || (height < 0.0))
            {
                rect = Rect.Empty;
            }
            else
            {
                rect.Width = width;
                rect.Height = height;
            }
            return rect;
        }

        public static double ToDegrees(this double x)
        {
            return x * (180 / Math.PI);
        }

        public static double ToRadians(this double x)
        {
            return x * (Math.PI / 180.0);
        }

        /// <summary>
        /// axisConstraint 0 leaves the vector free; otherwise it is first snapped to the nearest of
        /// that many directions. The result is mapped through the inverse of transform, which
        /// throws if transform has no inverse.
        /// </summary>
        public static Vector GetCorrespondingVector(this Vector vector, Matrix transform, int axisConstraint)
        {
            Vector constrainedCurrentVector = axisConstraint == 0 ? vector : vector.GetConstrainedVector(axisConstraint);
            Matrix inv = transform;
            inv.Invert();
            return constrainedCurrentVector * inv;
        }

        public static Vector GetConstrainedVector(this Vector vector, int axisCount)
        {
            double maxDot = 0;
            Vector ret = vector;
            for (int i = 0; i < axisCount; i++)
            {
                double angle = 2 * Math.PI * i / axisCount;

                Vector axisVector = new Vector(Math.Cos(angle), Math.Sin(angle));
                double dot = Dot(vector, axisVector);

                if (dot > maxDot)
                {
                    maxDot = dot;
                    ret = axisVector * dot;
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns the projection parameter along lineStart to lineEnd, unclamped. For point (5,5)
        /// and segment (0,0)-(10,0), the dot of 50 over the squared length of 100 gives 0.5. A
        /// zero-length segment yields NaN.
        /// </summary>
        public static double ClosestPointFractionLengthOnLineSegment(Point point, Point lineStart, Point lineEnd)
        {
            Vector delta = lineEnd - lineStart;
            double deltaLengthSquared = delta.LengthSquared;
            if (deltaLengthSquared.IsZero() == false)
            {
                Vector v = point - lineStart;
                return Dot(v, delta) / deltaLengthSquared;
            }
            return Double.NaN;
        }

        public static Point ClosestPointOnLineSegment(Point point, Point lineStart, Point lineEnd)
        {
            double frac = ClosestPointFractionLengthOnLineSegment(point, lineStart, lineEnd);
            // NaN (zero-length segment) and fractions at or before the start clamp to lineStart;
            // fractions past the end clamp to lineEnd.
            if (Double.IsNaN(frac) || frac <= 0.0)
            {
                return lineStart;
            }
            else if (frac >= 1.0)
            {
                return lineEnd;
            }
            return Lerp(lineStart, lineEnd, frac);
        }

        public static Point ClosestPointOnLine(Point point, Point lineStart, Point lineEnd)
        {
            // Nothing is clamped, so the point can lie beyond either end; a zero-length segment
            // passes NaN through Lerp, giving NaN coordinates.
            double frac = ClosestPointFractionLengthOnLineSegment(point, lineStart, lineEnd);
            return Lerp(lineStart, lineEnd, frac);
        }

        public static double ClosestPointDistanceOnLineSegment(Point point, Point lineStart, Point lineEnd)
        {
            Point p = ClosestPointOnLineSegment(point, lineStart, lineEnd);
            return Distance(point, p);
        }

        public static double ClosestPointDistanceSquaredOnLineSegment(Point point, Point lineStart, Point lineEnd)
        {
            Point p = ClosestPointOnLineSegment(point, lineStart, lineEnd);
            return DistanceSquared(point, p);
        }

        public static double SquaredDistance(Point point1, Point point2)
        {
            double d1 = point1.X - point2.X;
            double d2 = point1.Y - point2.Y;

            return d1 * d1 + d2 * d2;
        }

    }
}
