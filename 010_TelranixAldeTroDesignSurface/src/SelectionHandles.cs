using System;
using Telranix.DesignSurface;
using Telranix.AldeTro.DesignSurface.ViewModels;
using System.Windows.Media.Imaging;
using System.Windows;
namespace Telranix.AldeTro.DesignSurface
{
    /// <summary>
    /// Enumerates the handle transformation constraint flags.
    /// </summary>
    [Flags]
    public enum TransformFlags {
        /// <summary>
        /// Sceneelement transformation isn't allowed.
        /// </summary>
        None = 0,
        /// <summary>
        /// Scales the sceneelement along its x axis.
        /// </summary>
        ScaleX = 0x01,
        /// <summary>
        /// Scales the sceneelement along its y axis.
        /// </summary>
        ScaleY = 0x02,
        /// <summary>
        /// Scales the sceneelement along both the x and y axis.
        /// </summary>
        Scale = ScaleX | ScaleY,
        /// <summary>
        /// Rotates the sceneelement around its local center using a point on its edge as anchor.
        /// </summary>
        Rotation = 0x04,
        /// <summary>
        /// Skews the sceneelement removing its width.
        /// </summary>
        SkewX = 0x08,
        /// <summary>
        /// Skews the sceneelement removing its height.
        /// </summary>
        SkewY = 0x10,
        /// <summary>
        /// Skews the sceneelement removing its surface.
        /// </summary>
        Skew = SkewX | SkewY,
        /// <summary>
        /// Translates the sceneelement along the local x axis.
        /// </summary>
        TranslateX = 32,
        /// <summary>
        /// Translates the sceneelement along the local y axis.
        /// </summary>
        TranslateY = 64,
        /// <summary>
        /// Translates the sceneelement along both the local x and y axis.
        /// </summary>
        Translate = TranslateX | TranslateY,
        /// <summary>
        /// A mask with all the flags.
        /// </summary>
        All = Scale | Rotation | Skew | Translate
    }

    /// <summary>
    /// Flags naming the layout properties an operation touches. Combined values must be tested
    /// bitwise, not by equality.
    /// </summary>
    [Flags]
    public enum LayoutFlags
    {

        None = 0,


        Width = 0x01,
        
        Height = 0x02,

        Size = Width | Height,

        Left = 0x04,

        Top = 0x08,

        /// <summary>
        /// Bounds equals 0x0F, the four named bits.
        /// </summary>
        Bounds = Left | Top | Size,

    
        /// <summary>
        /// 127 sets bits 0x01 through 0x40. That includes three bits no member names, so All is
        /// wider than Bounds.
        /// </summary>
        All = 127

    }


    /// <summary>
    /// Enumerates the valid selection handle hit results.
    /// </summary>
    public enum SelectionHandleHitResult {
        /// <summary>
        /// Values are numbered implicitly in declaration order from None = 0. Inserting or
        /// reordering members changes every later value.
        /// </summary>
        None,
        TopLeft,
        TopLeftLine,
        Top,
        TopRight,
        Left,
        Right,
        BottomLeft,
        Bottom,
        BottomRightLine,
        BottomRight,
        Center,
        SkewTop,
        SkewRight,
        SkewLeft,
        SkewBottom,
        RotationRight,
        Move,
        Selection,
        Copy,
        Delete,
        Edit
    }
}
