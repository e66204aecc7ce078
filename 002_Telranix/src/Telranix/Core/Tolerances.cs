using System;
using System.Windows;

namespace Telranix.Core
{
    /// <summary>
    /// Distance tolerances of the geometry helpers: lengths below DistanceTolerance count as zero.
    /// </summary>
    public static class Tolerances
    {
        public const double DistanceTolerance = 1e-6;
        public const double SquaredDistanceTolerance = DistanceTolerance * DistanceTolerance;

        public static bool IsClose(Point point1, Point point2)
        {
            return IsZero(point1 - point2);
        }

        public static bool IsZero(Vector vector)
        {
            return vector.LengthSquared < SquaredDistanceTolerance;
        }
    }
}
