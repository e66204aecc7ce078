using System.Windows;
using System.Windows.Media;
using System;


namespace Telranix.AldeTro.DesignSurface.ViewModels {

    /// <summary>
    /// Describes ScenePath path types.
    /// </summary>
    public enum PathType
    {
        /// <summary>
        /// None is the default value 0, so an unset path type reads as None. ClippingMask marks
        /// paths used as masks apart from ordinary scene paths.
        /// </summary>
        None,
        ScenePath,
        ClippingMask
    }


    /// <summary>
    /// Helper interface for elements that use a path for data visualisation.
    /// </summary>
    public interface IPathElement {
        
        /// <summary>
        /// The path used by the element's control.
        /// </summary>
        PathGeometry PathGeometry { get; set; }

        /// <summary>
        /// Half of the element's path stroke thickness.
        /// </summary>
        double HalfStrokeThickness { get; }

        /// <summary>
        /// Tries to create a pathtransfomr helper for the sceneelement.
        /// Returns null if its impossible.
        /// </summary>
        /// <param name="startSize">The size at the begining of the transform</param>
        /// <returns>The newly created path transform helper.</returns>
        PathTransformHelper TryCreateTransformHelper(Size startSize);
    }
}
