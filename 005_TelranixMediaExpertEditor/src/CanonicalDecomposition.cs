using System;
using System.Windows;
using System.Windows.Media;

namespace Telranix.MediaExpert.Editor
{
    /// <summary>
    /// Splits an affine matrix into scale, skew (along X), rotation and translation, applied in
    /// that order (see CanonicalTransformOrder); Value puts them together again.
    /// </summary>
    public sealed class CanonicalDecomposition
    {
        public CanonicalDecomposition(Matrix matrix)
        {
            ScaleX = Math.Sqrt(matrix.M11 * matrix.M11 + matrix.M12 * matrix.M12);
            var angle = Math.Atan2(matrix.M12, matrix.M11);
            var cos = Math.Cos(angle);
            var sin = Math.Sin(angle);
            ScaleY = matrix.M22 * cos - matrix.M21 * sin;
            SkewX = ScaleY == 0 ? 0 : Math.Atan((matrix.M21 * cos + matrix.M22 * sin) / ScaleY) * 180 / Math.PI;
            RotationAngle = angle * 180 / Math.PI;
            Translation = new Vector(matrix.OffsetX, matrix.OffsetY);
        }

        public double ScaleX { get; set; }

        public double ScaleY { get; set; }

        public Vector Scale
        {
            get { return new Vector(ScaleX, ScaleY); }
            set
            {
                ScaleX = value.X;
                ScaleY = value.Y;
            }
        }

        /// <summary>
        /// The skew angle along X, in degrees.
        /// </summary>
        public double SkewX { get; set; }

        /// <summary>
        /// The rotation angle, in degrees.
        /// </summary>
        public double RotationAngle { get; set; }

        public Vector Translation { get; set; }

        public Matrix Value
        {
            get
            {
                var matrix = Matrix.Identity;
                matrix.Scale(ScaleX, ScaleY);
                matrix.Skew(SkewX, 0);
                matrix.Rotate(RotationAngle);
                matrix.Translate(Translation.X, Translation.Y);
                return matrix;
            }
        }
    }
}
