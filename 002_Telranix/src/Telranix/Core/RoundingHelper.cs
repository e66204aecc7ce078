using System;
using System.Windows;

namespace Telranix.Core
{
    /// <summary>
    /// Rounds edited lengths and relative positions so that repeated edits do not pile up
    /// floating point noise.
    /// </summary>
    public static class RoundingHelper
    {
        // Lengths are in device independent pixels; relative positions lie between 0 and 1.
        private const int LengthDecimals = 3;
        private const int PositionDecimals = 6;

        public static double RoundLength(double value)
        {
            return Math.Round(value, LengthDecimals);
        }

        public static Point RoundPosition(Point value)
        {
            return new Point(Math.Round(value.X, PositionDecimals), Math.Round(value.Y, PositionDecimals));
        }
    }
}
