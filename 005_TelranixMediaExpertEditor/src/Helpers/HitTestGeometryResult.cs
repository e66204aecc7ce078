using System.Windows.Media;

namespace Telranix.MediaExpert.Editor.Helpers
{
    /// <summary>
    /// Represents the hit test of a geometry.
    /// </summary>
    public struct HitTestGeometryResult
    {
        /// <summary>
        /// The intersection detail.
        /// </summary>
        public readonly IntersectionDetail Detail;

        /// <summary>
        /// The element.
        /// </summary>
        public readonly ElementBase Element;

        /// <summary>
        /// The geometry
        /// </summary>
        public readonly Geometry Geometry;

        /// <summary>
        /// This result carries the part of the query geometry that falls inside the element, in the
        /// element's own coordinates.
        /// </summary>
        internal HitTestGeometryResult(ElementBase element, Geometry geometry, IntersectionDetail detail)
        {
            Detail = detail;
            this.Element        = element;
            Geometry = geometry;
        }
    }
}
