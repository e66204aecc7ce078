using Telranix.AldeTro.DesignSurface.ViewModels;
using System.Windows;

namespace Telranix.AldeTro.DesignSurface.Tools.Behaviors
{
    /// <summary>
    /// Enumerates horizontal and vertical snapline orientations.
    /// </summary>
    public enum SnapLineOrientation
    {
        /// <summary>
        /// Picks whether a snapline runs across or down the surface.
        /// </summary>
        Horizontal,
        Vertical
    }
    /// <summary>
    /// Enumerates snapline locations.
    /// </summary>
    public enum SnapLineLocation
    {
        /// <summary>
        /// Each value names one position for either orientation, depending on whether the line is
        /// vertical or horizontal.
        /// </summary>
        LeftOrTop,
        CenterOrMiddle,
        RightOrBottom
    }
}
