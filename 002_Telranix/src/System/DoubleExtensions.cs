/*
 * Tolerance-based comparisons for doubles and for WPF Vector and Size values, all built on
 * IsClose. Exact equality passes at once. Otherwise two numbers are close when their difference is
 * below a tolerance that grows with their magnitudes. The ordering helpers treat close values as
 * equal.
 */
using System;
using System.Linq;
using System.Windows;

namespace System
{
    public static class DoubleExtensions
    {
        public static bool IsClose(this double value1, double value2)
        {
            if (value1 == value2)
            {
                return true;
            }

            // The +10 keeps the tolerance above zero for values near zero. For 1.0 and 1.0 +
            // 1e-16, eps is 12 × 1.11e-16 ≈ 1.33e-15, so the two count as equal.
            double eps = (Math.Abs(value1) + Math.Abs(value2) + 10.0) * 1.1102230246251568E-16;
            double difference = value1 - value2;
            return -eps < difference && eps > difference;
        }

        public static double Abs(this double value)
        {
            return Math.Abs(value);
        }

        public static double Clamp(this double value, double min, double max)
        {
            // If min exceeds max, min is returned.
            return Math.Max(min, Math.Min(value, max));
        }

        public static bool IsZero(this double value)
        {
            return value.IsClose(0.0);
        }

        public static bool IsMultipleOf(this double value, double multipleValue)
        {
            // For 7.5 and 2.5 the quotient is 3, which rounds to itself, so the result is true.
            // For 7 and 2.5 the quotient is 2.8, compared against 3, so the result is false.
            double quotient = value / multipleValue;
            return quotient.IsClose(Math.Round(quotient));
        }

        public static bool IsClose(this Vector vector1, Vector vector2)
        {
            return IsClose(vector1.X, vector2.X) && IsClose(vector1.Y, vector2.Y);
        }

        public static bool IsClose(this Size size1, Size size2)
        {
            return IsClose(size1.Width, size2.Width) && IsClose(size1.Height, size2.Height);
        }

        public static bool GreaterThan(this double value1, double value2)
        {
            return value1 > value2 && !value1.IsClose(value2);
        }

        public static bool LessThan(this double value1, double value2)
        {
            return value1 < value2 && !value1.IsClose(value2);
        }

        public static bool GreaterThanOrClose(this double value1, double value2)
        {
            return value1 > value2 || value1.IsClose(value2);
        }

        public static bool LessThanOrClose(this double value1, double value2)
        {
            return value1 < value2 || value1.IsClose(value2);
        }
    }
}
