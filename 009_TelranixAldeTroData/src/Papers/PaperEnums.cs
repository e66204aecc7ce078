namespace Telranix.AldeTro.Data.Papers
{
    /// <summary>
    /// Side of a sheet a zone is printed on. The names are those the database bytes and the
    /// transfer strings are parsed into.
    /// </summary>
    public enum PaperSide
    {
        Front = 0,
        Back = 1,
        FrontAndBack = 2,
    }

    public enum PaperOrientation
    {
        Portrait = 0,
        Landscape = 1,
    }

    public enum PaperUnit
    {
        Centimeters = 0,
        Inches = 1,
    }

    /// <summary>
    /// Quarter turns applied to a zone, stored as its number. The data code names a turn by its
    /// direction, the print code by its degrees: both names stand for the same turn.
    /// </summary>
    public enum RotateType
    {
        None = 0,
        RotateRight = 1,
        Deg90 = 1,
        Rotate180 = 2,
        Deg180 = 2,
        RotateLeft = 3,
        Rotate270 = 3,
        Deg270 = 3,
    }
}

namespace Telranix.AldeTro.Data
{
    /// <summary>
    /// Side of a card that a model preview shows; Front is the zero value.
    /// </summary>
    public enum PreviewSide
    {
        Front = 0,
        Back = 1,
        Inside = 2,
    }
}

namespace Telranix.AldeTro.Core
{
    using Telranix.AldeTro.Data.Papers;

    /// <summary>
    /// Zone sides as the template previews name them.
    /// </summary>
    public static class ZoneSide
    {
        /// <summary>
        /// The reverse page of a card: the zones a paper kind hands out name it Back.
        /// </summary>
        public const PaperSide Reverse = PaperSide.Back;
    }
}
