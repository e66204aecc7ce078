namespace Telranix.MediaExpert.Editor
{
    /// <summary>
    /// Defines the positions of the individual transforms in a canonical
    /// transform group.
    /// </summary>
    public static class CanonicalTransformOrder
    {
        /// <summary>
        /// The index of the rotate transform.
        /// </summary>
        public const int RotateIndex = 2;

        /// <summary>
        /// The index of the scale transform.
        /// </summary>
        public const int ScaleIndex = 0;

        /// <summary>
        /// The index of the skew transform.
        /// </summary>
        public const int SkewIndex = 1;

        /// <summary>
        /// The number of transforms.
        /// </summary>
        public const int TransformCount = 4;

        /// <summary>
        /// The index of the translate transform.
        /// </summary>
        public const int TranslateIndex = 3;
    }
}
