using System;
using System.Windows;

namespace Telranix.AldeTro.DesignSurface.Tools.Behaviors
{
    /// <summary>
    /// An edge or centre line of an element (or of its container) that moved edges snap to.
    /// </summary>
    public class SnapLine
    {
        /// <summary>
        /// The orientations under the name the adorners use.
        /// </summary>
        public static class LineOrientation
        {
            public const SnapLineOrientation Horizontal = SnapLineOrientation.Horizontal;
            public const SnapLineOrientation Vertical = SnapLineOrientation.Vertical;
        }

        public SnapLine(Point lineStart, Point lineEnd, SnapLineOrientation orientation, SnapLineLocation location, bool isContainerLine)
        {
            LineStart = lineStart;
            LineEnd = lineEnd;
            Orientation = orientation;
            Location = location;
            IsContainerLine = isContainerLine;
        }

        public Point LineStart { get; private set; }

        public Point LineEnd { get; private set; }

        public SnapLineOrientation Orientation { get; private set; }

        public SnapLineLocation Location { get; private set; }

        public bool IsContainerLine { get; private set; }

        /// <summary>
        /// Gets or sets which edge of the moved rectangle snapped to this line.
        /// </summary>
        public SnapLineLocation LocationRelativeToTarget { get; set; }

        /// <summary>
        /// Gets or sets the gap kept between the snapped edge and this line.
        /// </summary>
        public double OffsetRelativeToTarget { get; set; }

        /// <summary>
        /// Gets how far the point must move across the line to lie on it (positive towards right or bottom).
        /// </summary>
        public double GetSignedDistance(Point point)
        {
            return Orientation == SnapLineOrientation.Vertical ? LineStart.X - point.X : LineStart.Y - point.Y;
        }

        /// <summary>
        /// Gets whether the segment from start to end overlaps this line along its direction.
        /// </summary>
        public bool RangeOverlaps(Point start, Point end)
        {
            bool vertical = Orientation == SnapLineOrientation.Vertical;
            double a1 = vertical ? LineStart.Y : LineStart.X, a2 = vertical ? LineEnd.Y : LineEnd.X;
            double b1 = vertical ? start.Y : start.X, b2 = vertical ? end.Y : end.X;
            return Math.Max(Math.Min(a1, a2), Math.Min(b1, b2)) <= Math.Min(Math.Max(a1, a2), Math.Max(b1, b2));
        }
    }
}
