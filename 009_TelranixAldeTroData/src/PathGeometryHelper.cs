using System.Windows.Media;

namespace Telranix.AldeTro.Data
{
    /// <summary>
    /// Geometry copies for the thumbnails, which change the copy's transform.
    /// </summary>
    internal static class PathGeometryHelper
    {
        /// <summary>
        /// Returns a modifiable deep copy, or null for no geometry.
        /// </summary>
        public static Geometry CloneGeometry(Geometry geometry)
        {
            return geometry == null ? null : geometry.Clone();
        }
    }
}
