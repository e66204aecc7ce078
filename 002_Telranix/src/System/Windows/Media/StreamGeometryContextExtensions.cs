/*
 * Extension helpers that write simple figures into a StreamGeometryContext, each as a separate
 * figure started with BeginFigure, so several calls can share one context.
 */
using System.Windows;

namespace System.Windows.Media
{
    public static class StreamGeometryContextExtensions
    {
        /// <summary>
        /// Emits an open, unfilled two-point figure, so the line can be stroked but never encloses
        /// an area.
        /// </summary>
        public static void AddLine(this StreamGeometryContext ctx, Point lineStart, Point lineEnd)
        {
            ctx.BeginFigure(lineStart, false, false);
            ctx.LineTo(lineEnd, true, false);
        }
        public static void AddRectangle(this StreamGeometryContext ctx, Rect rect, bool isFilled)
        {
            // The figure is marked closed, so the edge from BottomLeft back to TopLeft is implied
            // and only three LineTo calls are needed.
            ctx.BeginFigure(rect.TopLeft, isFilled, true);
            ctx.LineTo(rect.TopRight, true, true);
            ctx.LineTo(rect.BottomRight, true, true);
            ctx.LineTo(rect.BottomLeft, true, true);
        }
    }
}
