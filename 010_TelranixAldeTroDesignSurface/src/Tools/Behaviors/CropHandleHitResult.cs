/*
 * Names what a crop-frame hit test can report: nothing, one of eight corner or side handles, or
 * Move.
 */
using System.Windows;
using System.Windows.Controls;
using Telranix.AldeTro.DesignSurface.ViewModels;

namespace Telranix.AldeTro.DesignSurface.Tools.Behaviors
{
    public enum CropHandleHitResult
    {
        None,
        TopLeft,
        Top,
        TopRight,
        Left,
        Right,
        BottomLeft,
        Bottom,
        BottomRight,
        Move
    }
}
