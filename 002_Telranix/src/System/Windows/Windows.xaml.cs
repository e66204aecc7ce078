/*
 * Extension helpers that treat a WPF Thickness as a four-sided value: they rotate its sides,
 * negate it, add or subtract two of them, sum opposite sides into a width, height or Size, and
 * compare two of them side by side.
 */
using System.Windows;

namespace System.Windows
{
    public static class ThicknessExtensions
    {
        /// <summary>
        /// Each side takes the value of the next side clockwise; for example (1,2,3,4) in Left,
        /// Top, Right, Bottom order becomes (2,3,4,1).
        /// </summary>
        public static Thickness RotateLeft(this Thickness thickness)
        {
            return new Thickness(thickness.Top, thickness.Right, thickness.Bottom, thickness.Left);
        }
        /// <summary>
        /// The inverse of RotateLeft: (1,2,3,4) becomes (4,1,2,3), and applying RotateLeft
        /// afterwards gives back (1,2,3,4).
        /// </summary>
        public static Thickness RotateRight(this Thickness thickness)
        {
            return new Thickness(thickness.Bottom, thickness.Left, thickness.Top, thickness.Right);
        }
        /// <summary>
        /// Swaps Left with Right and Top with Bottom, so (1,2,3,4) becomes (3,4,1,2), the same as
        /// two RotateLeft calls.
        /// </summary>
        public static Thickness Rotate180(this Thickness thickness)
        {
            return new Thickness(thickness.Right, thickness.Bottom, thickness.Left, thickness.Top);
        }

        /// <summary>
        /// Negates every side, so adding the result to the original yields a zero thickness.
        /// </summary>
        public static Thickness Opposite(this Thickness thickness)
        {
            return new Thickness(-thickness.Left, -thickness.Top, -thickness.Right, -thickness.Bottom);
        }

        /// <summary>
        /// The horizontal sides give the width and the vertical sides the height; for example
        /// (1,2,3,4) gives 4 by 6.
        /// </summary>
        public static Size Size(this Thickness thickness)
        {
            return new Size(thickness.Left + thickness.Right, thickness.Top + thickness.Bottom);
        }
        public static double Width(this Thickness thickness)
        {
            return thickness.Left + thickness.Right;
        }

        public static double Height(this Thickness thickness)
        {
            return thickness.Top + thickness.Bottom;
        }

        /// <summary>
        /// All four sides must be close under the double IsClose extension; one side that differs
        /// makes the whole result false.
        /// </summary>
        public static bool IsClose(this Thickness thickness1, Thickness thickness2)
        {
            return thickness1.Left.IsClose(thickness2.Left) &&
                   thickness1.Top.IsClose(thickness2.Top) &&
                   thickness1.Right.IsClose(thickness2.Right) &&
                   thickness1.Bottom.IsClose(thickness2.Bottom);
        }

        /// <summary>
        /// Adds side by side; Subtract below is its inverse, so a.Add(b).Subtract(b) gives back a.
        /// </summary>
        public static Thickness Add(this Thickness thickness1, Thickness thickness2)
        {
            return new Thickness(
                thickness1.Left + thickness2.Left,
                thickness1.Top + thickness2.Top,
                thickness1.Right + thickness2.Right,
                thickness1.Bottom + thickness2.Bottom);
        }

        public static Thickness Subtract(this Thickness thickness1, Thickness thickness2)
        {
            return new Thickness(
                thickness1.Left - thickness2.Left,
                thickness1.Top - thickness2.Top,
                thickness1.Right - thickness2.Right,
                thickness1.Bottom - thickness2.Bottom);
        }
    }
}
