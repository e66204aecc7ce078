namespace Telranix.MediaExpert.Editor.Helpers
{
    /// <summary>
    /// EXIF orientation.
    /// </summary>
    public enum ExifOrientation : ushort
    {
        /// <summary>
        /// Normal.
        /// </summary>
        Normal = 1,

        /// <summary>
        /// Normal flipped on the Y axis.
        /// </summary>
        NormalFlipY = 2,

        /// <summary>
        /// Rotated 180 degrees.
        /// </summary>
        Rotated180 = 3,

        /// <summary>
        /// Rotated 180 degrees, flipped on the Y axis.
        /// </summary>
        Rotated180FlipY = 4,

        /// <summary>
        /// Rotated left, flipped on the X axis.
        /// </summary>
        RotatedLeftFlipX = 5,

        /// <summary>
        /// Rotated left.
        /// </summary>
        RotatedLeft = 6,

        /// <summary>
        /// Rotated right, flipped on the X axis.
        /// </summary>
        RotatedRightFlipX = 7,

        /// <summary>
        /// Rotated right.
        /// </summary>
        RotatedRight = 8
    }
}
