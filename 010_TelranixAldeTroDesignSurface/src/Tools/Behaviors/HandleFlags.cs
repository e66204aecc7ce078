/*
 * Bit flags for paper surface handles: the four side bits combine into corner masks, so a test
 * such as (flags & Top) != 0 matches TopLeft and TopRight.
 */
using System;

namespace Telranix.AldeTro.DesignSurface.Tools.Behaviors
{
    /// <summary>
    /// Enumerates the paper surface handle flags.
    /// </summary>
    [Flags]
    public enum HandleFlags
    {
        None = 0,

        Left = 0x01,

        Top = 0x02,

        Right = 0x04,

        Bottom = 0x08,

        TopLeft = Top | Left,

        TopRight = Top | Right,

        BottomLeft = Bottom | Left,

        BottomRight = Bottom | Right,

        LeftOrRight = Left | Right,

        TopOrBottom = Top | Bottom,

        All = Left | Top | Right | Bottom,

        /// <summary>
        /// Move is a separate bit, so it is not included in All.
        /// </summary>
        Move = 0x10
    }
}
