/*
 * Builds selection geometry and masks for the editor and runs an airbrush tool that paints into
 * tiled bitmaps. SelectionLayer draws its child elements into one canvas in layer coordinates and
 * rasterizes it clipped to a geometry to make a mask. SelectionProcessor copies a bitmap into a
 * Pbgra32 pixel array and selects pixels within a tolerance of the clicked colour, either across
 * the whole image or as a connected scanline flood fill. It then turns each row's runs of selected
 * pixels into one-pixel-tall rectangle figures. AirBrushCanvas stamps a pen image at fixed spacing
 * along the mouse path into lazily created 500-pixel tiles, and can later assemble the painted
 * area into one bitmap.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Telranix.MediaExpert.Editor.Controls;
using Telranix.MediaExpert.Editor.Effects;
using Telranix.MediaExpert.Editor.Helpers;
using Brush = System.Windows.Media.Brush;
using Rect = System.Windows.Rect;
using Point = System.Windows.Point;
using Orientation = System.Windows.Controls.Orientation;

namespace Telranix.MediaExpert.Editor
{
    /// <summary>
    /// Layer whose children are the selection elements; it rasterizes them into a bitmap mask or
    /// merges their outlines into one geometry.
    /// </summary>
    public sealed class SelectionLayer : RootElement
    {
        /// <summary>
        /// Rectangle shortcut: wraps the bounds in a RectangleGeometry and clips the mask to it,
        /// with feathering not restricted to the bounds.
        /// </summary>
        public BitmapSource CreateMask(Rect bounds)
        {
            return CreateMask(new RectangleGeometry(bounds), false);
        }

        /// <summary>
        /// A null or empty clip geometry gives null rather than a blank bitmap. Every child is cast
        /// to Element, so any other kind of child throws here.
        /// </summary>
        public BitmapSource CreateMask(Geometry geometry, bool ignoreOutsideBounds = false)
        {
            if (geometry == null || geometry.IsEmpty())
            {
                return null;
            }

            var content = new FastCanvas();
            var children = Children;

            // Each child becomes one visual on the shared canvas, placed in this layer's
            // coordinate space, so overlapping selections combine in the mask.
            for (int i = 0; i < children.Count; ++i)
            {
                var child = (Element)children[i];
                // The child must have a measured and arranged RenderSize before its size is read
                // and before it is transformed to this layer.
                FrameworkElementHelper.EnsureArrangeInfinity(child.Output);

                var childGeom = child.Geometry;
                var childSize = child.Output.RenderSize;
                // A child with no Selection is feathered at level 1. When Feather.Apply returns
                // null, the plain geometry is used instead.
                var feather = Feather.Apply(childGeom, childSize.Width, childSize.Height, child.Selection == null ? 1 : child.Selection.FeatherLevel, ignoreOutsideBounds);
                var transform = child.Output.TransformToVisual(Output);
                // The feathered bitmap is used when available; otherwise the raw geometry is
                // filled solid black so it still counts as selected in the mask.
                FrameworkElement output = feather != null ? new Image() { Source = feather } : (FrameworkElement)new Path() { Data = childGeom, Fill = Brushes.Black, StrokeThickness = 1 };
                // Maps the child's output space into this layer's Output, so each shape lands
                // where it appears on screen.
                output.RenderTransform = (Transform)transform;
                FrameworkElementHelper.EnsureArrangeInfinity(output);
                content.Children.Add(output);
            }

            FrameworkElementHelper.EnsureArrangeInfinity(content);
            // Renders the composed canvas at 96 DPI, limited to the requested geometry.
            return BitmapSourceHelper.Rasterize(content, geometry, 96, 96);
        }

        /// <summary>
        /// Collects the children's geometries in Output coordinates and merges them into a single
        /// outline.
        /// </summary>
        public Geometry GetUnifiedGeometry()
        {
            var geometricChildren = GeometryHelper.GetGeometries(Children, Output);
            return GeometryHelper.UnifyGeometries(geometricChildren);
        }
    }
    /// <summary>
    /// Builds a selection outline from the pixels of a bitmap whose colour lies within a tolerance
    /// of a seed pixel's colour.
    /// </summary>
    public class SelectionProcessor
    {
        /// <summary>
        /// Returns null when the position lies outside region. FloodMode.Global selects matching
        /// pixels anywhere in the image; any other mode selects only pixels connected to the seed.
        /// </summary>
        public Geometry GetSelectionFromToleratedPixels(Point position, Rect region, BitmapSource bitmapSource, double tolerance, FloodMode floodMode)
        {
            if (!region.Contains(position)) return null;
            // The tolerance is squared and scaled by 256 here and truncated to an int; each flood
            // method then squares it again and multiplies by 4 before the per-pixel comparison.
            var tol = (int)(tolerance * tolerance * 256);

            // The seed colour is read from the bitmap as passed in, before any format conversion.
            var color = BitmapSourceHelper.GetPixelColorAtPosition(position, bitmapSource);
            var sourceColor = new PixelColor { Alpha = color.A, Blue = color.B, Green = color.G, Red = color.R };

            var bitmapWidth = bitmapSource.PixelWidth;
            var bitmapHeight = bitmapSource.PixelHeight;

            // Converting to Pbgra32 gives the copied buffer one fixed 32-bit layout per pixel,
            // which the PixelColor array relies on. Width and height were read earlier, and the
            // conversion keeps them.
            if (bitmapSource.Format != PixelFormats.Pbgra32) bitmapSource = new FormatConvertedBitmap(bitmapSource, PixelFormats.Pbgra32, null, 0);

            var pixels = new PixelColor[bitmapWidth * bitmapHeight];
            unsafe
            {
                // Pins the managed array so CopyPixels can write into it through a raw pointer.
                // The stride is one row of PixelColor values.
                fixed (PixelColor* pPixels = &pixels[0])
                {
                    bitmapSource.CopyPixels(new Int32Rect(0, 0, bitmapWidth, bitmapHeight), (IntPtr)pPixels, pixels.Length * sizeof(PixelColor), bitmapWidth * sizeof(PixelColor));
                }
            }

            return floodMode == FloodMode.Global ? GetSelectionFromToleratedPixelsWithGlobalMethod(sourceColor, pixels, tol, bitmapWidth, bitmapHeight) : GetSelectionFromToleratedPixelsWithLinearFloodFillMethod(position, sourceColor, pixels, tol, bitmapWidth, bitmapHeight);
        }

        /// <summary>
        /// Scans every row. Each run of consecutive matching pixels becomes one closed, filled
        /// rectangle one pixel tall; the figures are unstroked, so only their fill forms the
        /// selection.
        /// </summary>
        private static Geometry GetSelectionFromToleratedPixelsWithGlobalMethod(PixelColor sourceColor, PixelColor[] pixels, double tolerance, int bitmapWidth, int bitmapHeight)
        {
            tolerance = tolerance * tolerance * 4;
            var outputGeom = new StreamGeometry();
            using (var context = outputGeom.Open())
            {
                for (int y = 0; y < bitmapHeight; y++)
                {
                    int rectWidth = 0;
                    int currentX = 0;
                    int rowWidth = 0;
                    for (int x = 0; x < bitmapWidth; x++)
                    {
                        rowWidth++;
                        int index = bitmapWidth * y + x;
                        bool toleranceResult = BitmapSourceHelper.CheckPixelTolerance(sourceColor, pixels[index], tolerance);
                        if (toleranceResult)
                        {
                            // A run starts at the first matching pixel after a gap; currentX
                            // remembers where it began.
                            if (rectWidth == 0) currentX = x;
                            rectWidth++;
                        }
                        else if (rectWidth > 0)
                        {
                            // The run ended at the previous pixel. For example, matches at x=2..4
                            // on row 3 make a rectangle from (2,3) to (5,4), with x=5 being the
                            // first non-matching column.
                            context.BeginFigure(new Point(currentX, y), true, true);
                            context.LineTo(new Point(x, y), false, false);
                            context.LineTo(new Point(x, y + 1), false, false);
                            context.LineTo(new Point(currentX, y + 1), false, false);
                            rectWidth = 0;
                        }
                    }
                    // A run still open at the end of the row is closed at the right edge: after
                    // the inner loop rowWidth equals bitmapWidth.
                    if (rectWidth > 0)
                    {
                        context.BeginFigure(new Point(currentX, y), true, true);
                        context.LineTo(new Point(rowWidth, y), false, false);
                        context.LineTo(new Point(rowWidth, y + 1), false, false);
                        context.LineTo(new Point(currentX, y + 1), false, false);
                    }
                }
            }
            return outputGeom;
        }

        /// <summary>
        /// Scanline flood fill from the seed pixel. It then emits rectangles only inside the
        /// bounding box of the filled ranges and translates the result back to image coordinates.
        /// </summary>
        private static Geometry GetSelectionFromToleratedPixelsWithLinearFloodFillMethod(Point position, PixelColor sourceColor, PixelColor[] pixels, double tolerance, int bitmapWidth, int bitmapHeight)
        {
            // Positions past the last pixel index are rejected. For example, X=799.5 on an
            // 800-pixel-wide image is greater than 799, so the method returns null.
            if (position.Y < 0d || position.Y > bitmapHeight - 1 || position.X < 0d || position.X > bitmapWidth - 1) return null;

            tolerance = tolerance * tolerance * 4;

            // Per-pixel working copy: IsStacked marks pixels already claimed by a range, so no
            // pixel is queued twice, and IsTolerated marks pixels in the result.
            var pixelsToProcess = new PixelFloodFillInfo[pixels.Length];
            for (int i = 0; i < pixels.Length; ++i)
            {
                pixelsToProcess[i].Color = pixels[i];
            }

            // The starting capacity comes from the image size, e.g. 800x600 gives (1400/2)*5 =
            // 3500 ranges. The queue doubles when full.
            var floodFillRangeQueue = new FloodFillRangeQueue((bitmapWidth + bitmapHeight) / 2 * 5);

            var x = (int)position.X;
            var y = (int)position.Y;

            // Bounding box of the fill in pixel units. It starts at the seed and grows to include
            // the ends of every range taken from the queue.
            var r = new Rect(x, y, 1, 1);

            // Fills the seed's own row first; that range is the first one the loop takes from the
            // queue.
            LinearFill(x, y, pixelsToProcess, sourceColor, tolerance, bitmapWidth, floodFillRangeQueue);

            while (floodFillRangeQueue.Count > 0)
            {
                var range = floodFillRangeQueue.Dequeue();

                // Unions with 1x1 rectangles, so r covers the end pixels fully and its Width and
                // Height count whole pixels.
                if (!r.Contains(new Rect(range.StartX, range.Y, 1, 1)))
                {
                    r.Union(new Rect(range.StartX, range.Y, 1, 1));
                }
                if (!r.Contains(new Rect(range.EndX, range.Y, 1, 1)))
                {
                    r.Union(new Rect(range.EndX, range.Y, 1, 1));
                }

                // Indices of the pixel at range.StartX in the rows below and above. They advance
                // with xi, so they always match the column being checked.
                int xpy = bitmapWidth * (range.Y + 1) + range.StartX;
                int xmy = bitmapWidth * (range.Y - 1) + range.StartX;
                int yPrevious = range.Y - 1;
                int ynext = range.Y + 1;
                for (int xi = range.StartX; xi <= range.EndX; xi++)
                {
                    int index = bitmapWidth * yPrevious + xi;
                    // The range.Y > 0 test runs first, so the negative xmy of the top row is never
                    // used as an index. A pixel already stacked is skipped before its colour is
                    // compared.
                    if (range.Y > 0 && !pixelsToProcess[xmy].IsStacked && BitmapSourceHelper.CheckPixelTolerance(sourceColor, pixelsToProcess[index].Color, tolerance))
                    {
                        // Starts a new horizontal run in the row above. That run marks its pixels
                        // stacked, so the next columns of this same range skip them.
                        LinearFill(xi, yPrevious, pixelsToProcess, sourceColor, tolerance, bitmapWidth, floodFillRangeQueue);
                    }
                    index = bitmapWidth * ynext + xi;
                    if (range.Y < (bitmapHeight - 1) && !pixelsToProcess[xpy].IsStacked && BitmapSourceHelper.CheckPixelTolerance(sourceColor, pixelsToProcess[index].Color, tolerance))
                    {
                        LinearFill(xi, ynext, pixelsToProcess, sourceColor, tolerance, bitmapWidth, floodFillRangeQueue);
                    }
                    xpy++;
                    xmy++;
                }
            }

            // Same row-run conversion as the global method, but in coordinates local to r, reading
            // only the IsTolerated flags set by the fill.
            var outputGeom = new StreamGeometry();
            using (var context = outputGeom.Open())
            {
                for (int j = 0; j < r.Height; j++)
                {
                    int rectWidth = 0;
                    int currentX = 0;
                    int rowWidth = 0;
                    for (int i = 0; i < r.Width; i++)
                    {
                        rowWidth++;
                        int index = bitmapWidth * (j + (int)r.Y) + (i + (int)r.X);
                        if (pixelsToProcess[index].IsTolerated)
                        {
                            if (rectWidth == 0) currentX = i;
                            rectWidth++;
                        }
                        else if (rectWidth > 0)
                        {
                            context.BeginFigure(new Point(currentX, j), true, true);
                            context.LineTo(new Point(i, j), false, false);
                            context.LineTo(new Point(i, j + 1), false, false);
                            context.LineTo(new Point(currentX, j + 1), false, false);
                            rectWidth = 0;
                        }
                    }
                    if (rectWidth > 0)
                    {
                        context.BeginFigure(new Point(currentX, j), true, true);
                        // rowWidth equals r.Width here, so a run that reaches the box's right edge
                        // closes there.
                        context.LineTo(new Point(rowWidth, j), false, false);
                        context.LineTo(new Point(rowWidth, j + 1), false, false);
                        context.LineTo(new Point(currentX, j + 1), false, false);
                    }
                }
            }
            // Shifts the local rectangles back to their position in the image.
            outputGeom.Transform = new TranslateTransform(r.X, r.Y);
            return outputGeom;
        }
        /// <summary>
        /// Expands left and then right from (x, y) across pixels that are not yet stacked and are
        /// within tolerance. It marks each one stacked and selected, then enqueues the inclusive
        /// span. For example, with matches at x=3..6 and seed x=5, the left pass marks 5, 4, 3 and
        /// the right pass marks 5, 6, giving the range (3, 6, y).
        /// </summary>
        private static void LinearFill(int x, int y, PixelFloodFillInfo[] pixelsToProcess, PixelColor sourceColor, double tolerance, int bitmapWidth, FloodFillRangeQueue ranges)
        {
            // Go left until a pixel isn't desired
            int x1 = x;
            int index = bitmapWidth * y + x;
            while (x1 >= 0)
            {
                // Mark the pixel as selected
                pixelsToProcess[index] = new PixelFloodFillInfo() { IsStacked = true, IsTolerated = true };

                x1--; 
                index--;
                // x1 < 0 is tested first, so index is never read once the scan has passed the left
                // edge of the row.
                if (x1 < 0 || pixelsToProcess[index].IsStacked || !BitmapSourceHelper.CheckPixelTolerance(sourceColor, pixelsToProcess[index].Color, tolerance)) break;
            }
            // The loop stops one pixel past the last accepted one, so this steps back onto the
            // run's left end.
            x1++;

            // Go right until a pixel isn't desired
            int x2 = x;
            index = bitmapWidth * y + x;
            while (x2 < bitmapWidth)
            {
                pixelsToProcess[index] = new PixelFloodFillInfo() { IsStacked = true, IsTolerated = true };
                x2++;
                index++;
                if (x2 >= bitmapWidth || pixelsToProcess[index].IsStacked || !BitmapSourceHelper.CheckPixelTolerance(sourceColor, pixelsToProcess[index].Color, tolerance)) break;
            }
            x2--;

            var range = new FloodFillRange(x1, x2, y);
            ranges.Enqueue(ref range);
        }

        /// <summary>
        /// FIFO queue of ranges kept in one array. Live entries sit from _head to _head + Count -
        /// 1.
        /// </summary>
        private sealed class FloodFillRangeQueue
        {
            public int Count { get; private set; }

            private FloodFillRange[] _array;
            private int _head;

            public FloodFillRangeQueue(int initialSize)
            {
                _array = new FloodFillRange[initialSize];
                _head = 0;
                Count = 0;
            }

            public void Enqueue(ref FloodFillRange r)
            {
                // When the tail reaches the end of the array, the live entries are copied to the
                // front of an array twice as large and _head resets to 0.
                if (Count + _head == _array.Length)
                {
                    var newArray = new FloodFillRange[2 * _array.Length];
                    Array.Copy(_array, _head, newArray, 0, Count);
                    _array = newArray;
                    _head = 0;
                }

                _array[_head + Count++] = r;
            }

            /// <summary>
            /// Returns a default range with all fields zero when the queue is empty.
            /// </summary>
            public FloodFillRange Dequeue()
            {
                var result = new FloodFillRange();

                if (Count > 0)
                {
                    result = _array[_head];
                    // Clears the freed slot before advancing _head.
                    _array[_head] = new FloodFillRange();
                    _head++;
                    Count--;
                }

                return result;
            }
        }

        private struct PixelFloodFillInfo
        {
            internal bool IsStacked;
            internal bool IsTolerated;
            internal PixelColor Color;
        }

        private struct FloodFillRange
        {
            public readonly int StartX;
            public readonly int EndX;
            public readonly int Y;

            public FloodFillRange(int startX, int endX, int y)
            {
                StartX = startX;
                EndX = endX;
                Y = y;
            }
        }
    }
}
namespace Telranix.MediaExpert.Editor.ToolsCanvas
{
    /// <summary>
    /// Airbrush surface: stamps a pen bitmap from the hardness renderer along the mouse path into
    /// tiles of at most 500x500 pixels, and tracks the union of all stamped areas.
    /// </summary>
    internal sealed class AirBrushCanvas : FrameworkElement
    {
        public static readonly DependencyProperty FillProperty = DependencyProperty.Register(nameof(Fill), typeof(Brush), typeof(AirBrushCanvas), new UIPropertyMetadata(Brushes.Black, InvalidatePen));
        public static readonly DependencyProperty GeometryProperty = DependencyProperty.Register(nameof(Geometry), typeof(Geometry), typeof(AirBrushCanvas), new UIPropertyMetadata(InvalidatePen));
        public static readonly DependencyProperty HardnessProperty = DependencyProperty.Register("Hardness", typeof(double), typeof(AirBrushCanvas), new UIPropertyMetadata(InvalidatePen));
        public static readonly DependencyProperty IsSinglePointProperty = DependencyProperty.Register(nameof(IsSinglePoint), typeof(bool), typeof(AirBrushCanvas), new UIPropertyMetadata(HandleIsSinglePointChanged));
        public static readonly DependencyProperty SpacingRatioProperty = DependencyProperty.Register("SpacingRatio", typeof(double), typeof(AirBrushCanvas), new UIPropertyMetadata(.25d, HandleSpacingRatioChanged));
        /// <summary>
        /// Tile edge length. A 1200-pixel-wide canvas gets ceil(1200/500) = 3 columns, the last one
        /// 200 pixels wide.
        /// </summary>
        private const int TileSize = 500;
        private readonly BrushCursor _brushCursor;
        private readonly int _columnCount;
        private readonly CursorLayer _cursorLayer;
        private readonly DrawingVisual _drawingVisual;
        private readonly int _fullHeight;
        private readonly int _fullWidth;
        private readonly HardnessRenderer _hardnessRenderer;
        /// <summary>
        /// Row-major tiles, index = column + row * _columnCount. Entries stay null until a stamp
        /// first touches that tile.
        /// </summary>
        private readonly RenderTargetBitmap[] _renderingTiles;
        private readonly int _rowCount;
        /// <summary>
        /// Moves the pen visual so that rendering it into a tile places the stamp at the right spot
        /// relative to that tile's origin.
        /// </summary>
        private readonly TranslateTransform _translateTransform;
        private bool _addFirstPoint;
        private bool _isLoaded;
        private bool _isSinglePoint;
        private Point _lastPoint;
        private Rect _penRect;
        /// <summary>
        /// Union of all pen rectangles stamped since the last Reset. It may extend past the canvas
        /// and is clipped when read.
        /// </summary>
        private Rect _resultRect;
        private double _spacing;

        internal AirBrushCanvas(double width, double height, CursorLayer cursorLayer)
        {
            _brushCursor = new BrushCursor();
            _fullHeight = (int)height;
            _fullWidth = (int)width;
            _columnCount = (int)Math.Ceiling(_fullWidth / (double)TileSize);
            _rowCount = (int)Math.Ceiling(_fullHeight / (double)TileSize);
            _spacing = 1;
            _cursorLayer = cursorLayer;
            _hardnessRenderer = new HardnessRenderer { UseInputGeometry = true };
            _hardnessRenderer.Completed += HandleHardnessRendererCompleted;
            _hardnessRenderer.Start();
            _resultRect = Rect.Empty;
            _renderingTiles = new RenderTargetBitmap[_columnCount * _rowCount];
            _translateTransform = new TranslateTransform();
            _drawingVisual = new DrawingVisual { Transform = _translateTransform };
            Focusable = false;
            Height = height;
            IsActive = true;
            Width = width;
            Loaded += HandleLoaded;
            Unloaded += HandleUnloaded;
        }

        /// <summary>
        /// Places stamps every _spacing pixels along the straight line from the last stamp toward
        /// point. The leftover distance shorter than _spacing carries over to the next call,
        /// because _lastPoint is the last stamp, not the last mouse position.
        /// </summary>
        private void Draw(Point point)
        {
            var rect = _penRect;
            double halfWidth = rect.Width / 2, halfHeight = rect.Height / 2;
            // On the first call the previous stamp is placed one spacing to the left, so length
            // equals _spacing and exactly one stamp lands on the clicked point.
            if (!_addFirstPoint) { _lastPoint = point - new Vector(_spacing, 0); _addFirstPoint = true; }
            var startPoint = _lastPoint;
            var delta = point - startPoint;
            var length = delta.Length;
            if (length < _spacing) return;
            var vectorX = new Vector(1, 0);
            // Vector.AngleBetween returns degrees; the angle is converted to radians for Math.Cos
            // and Math.Sin.
            double degree = Helper.DegreeToRadian(Vector.AngleBetween(vectorX, delta));
            double cos = Math.Cos(degree), sin = Math.Sin(degree);
            double vectorLength = _spacing;
            while (vectorLength <= length)
            {
                var penRect = _penRect;
                var newPoint = _lastPoint = new Point(cos * vectorLength + startPoint.X, sin * vectorLength + startPoint.Y);
                // Centres the pen rectangle on the new stamp point.
                penRect.Offset(newPoint.X - halfWidth, newPoint.Y - halfHeight);
                _resultRect.Union(penRect);

                // Range of tiles the stamp overlaps, clamped to the grid. For example, a pen rect
                // from x=480 to x=520 touches columns 0 and 1.
                int left = Math.Max((int)penRect.X / TileSize, 0);
                int top = Math.Max((int)penRect.Y / TileSize, 0);
                int right = Math.Min((int)penRect.Right / TileSize, _columnCount - 1);
                int bottom = Math.Min((int)penRect.Bottom / TileSize, _rowCount - 1);

                for (int y = top; y <= bottom; y++)
                {
                    _translateTransform.Y = penRect.Y - y * TileSize;
                    int yMulColumnCount = y * _columnCount;
                    for (int x = left; x <= right; x++)
                    {
                        _translateTransform.X = penRect.X - x * TileSize;
                        var renderedTile = _renderingTiles[x + yMulColumnCount];
                        if (renderedTile == null)
                        {
                            // Tiles in the last row or column take only the remaining canvas size,
                            // so the tiles never extend past the canvas.
                            int height = y == _rowCount - 1 ? _fullHeight - y * TileSize : TileSize;
                            int width = x == _columnCount - 1 ? _fullWidth - x * TileSize : TileSize;
                            _renderingTiles[x + yMulColumnCount] = renderedTile = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Default);
                            // OnRender draws only tiles that already exist, so the element must be
                            // re-rendered when a tile is added.
                            InvalidateVisual();
                        }
                        // Renders the pen visual onto the tile on top of what the tile already
                        // holds.
                        renderedTile.Render(_drawingVisual);
                    }
                }
                vectorLength += _spacing;
            }
        }

        /// <summary>
        /// Painted area clipped to the canvas; Rect.Empty before anything is drawn.
        /// </summary>
        internal System.Windows.Rect GetBounds()
        {
            Rect result = _resultRect;
            var clip = new Rect(0, 0, _fullWidth, _fullHeight);
            result.Intersect(clip);
            return result;
        }

        /// <summary>
        /// Copies the painted area, clipped to the canvas, into a new Pbgra32 bitmap and returns
        /// its position in bounds. Returns null when nothing visible was painted.
        /// </summary>
        internal BitmapSource GetResult(out Rect bounds)
        {
            bounds = _resultRect;
            var clip = new Rect(0, 0, _fullWidth, _fullHeight);
            bounds.Intersect(clip);

            if (bounds.Width <= 0 || bounds.Height <= 0)
            {
                return null;
            }

            int x = (int)bounds.X, y = (int)bounds.Y, w = (int)bounds.Width, h = (int)bounds.Height;

            if (x < 0 || y < 0 || w <= 0 || h <= 0) return null;

            var result = new WriteableBitmap(w, h, 96, 96, PixelFormats.Pbgra32, null);
            // Tiles cover disjoint areas, so the order in which they are written does not change
            // the result. Null tiles are skipped inside WriteTile.
            for (int i = _renderingTiles.Length - 1; i > -1; i--)
            {
                WriteTile(i, x, y, w, h, result);
            }
            return result;
        }

        /// <summary>
        /// Runs when the hardness renderer finishes. The pen rectangle takes the rendered bitmap's
        /// pixel size, and the pen visual is redrawn with the new image.
        /// </summary>
        private void HandleHardnessRendererCompleted(object sender, EventArgs e)
        {
            var rendererBitmap = _hardnessRenderer.RenderedBitmap;
            if (rendererBitmap == null) return;
            _penRect = new Rect(0, 0, rendererBitmap.PixelWidth, rendererBitmap.PixelHeight);
            using (var dc = _drawingVisual.RenderOpen())
            {
                dc.DrawImage(rendererBitmap, _penRect);
            }
        }

        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            // The _isLoaded guard keeps a repeated Loaded event from adding the same cursor twice.
            // Without a cursor layer nothing is added.
            if (_cursorLayer == null || _isLoaded) return;
            _isLoaded = true;
            // The on-screen brush cursor follows this canvas's Fill and Geometry through bindings.
            _brushCursor.Bind(BrushCursor.FillProperty, this, FillProperty);
            _brushCursor.Bind(BrushCursor.GeometryProperty, this, GeometryProperty);
            _cursorLayer.AddCursor(_brushCursor);
        }

        private void HandleUnloaded(object sender, RoutedEventArgs e)
        {
            _isLoaded = false;
            if (_cursorLayer != null) _cursorLayer.RemoveCursor(_brushCursor);
        }

        /// <summary>
        /// Shared change callback for Fill, Geometry and Hardness. It copies all three to the
        /// renderer so it can produce a new pen image, then recomputes the stamp spacing.
        /// </summary>
        private static void InvalidatePen(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var canvas = (AirBrushCanvas)o;
            var renderer = canvas._hardnessRenderer;
            renderer.Fill = canvas.Fill;
            renderer.Hardness = canvas.Hardness;
            renderer.Geometry = canvas.Geometry;
            canvas.UpdateSpacing();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (!IsActive) return;
            // In single-point mode the mouse is not captured, and OnMouseMove does not draw, so
            // only the click itself goes through Draw.
            if (!_isSinglePoint) CaptureMouse();
            Draw(e.GetPosition(this));
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            ReleaseMouseCapture();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!IsActive) return;
            if (e.LeftButton == MouseButtonState.Pressed && !_isSinglePoint) Draw(e.GetPosition(this));
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // Filling the whole area with a transparent brush makes the element hit-testable
            // everywhere, so it receives mouse events even where no tile exists.
            drawingContext.DrawRectangle(Brushes.Transparent, null, new Rect(RenderSize));
            var tiles = _renderingTiles;
            int columnCount = _columnCount, rowCount = _rowCount;
            var size = new Rect();
            var horizontals = new double[columnCount];
            var verticals = new double[rowCount];
            for (var i = 0; i < horizontals.Length; i++) horizontals[i] = i * TileSize;
            for (var i = 0; i < verticals.Length; i++) verticals[i] = i * TileSize;

            // Guidelines at the tile boundaries snap tile edges to device pixels so that adjacent
            // tiles line up.
            drawingContext.PushGuidelineSet(new GuidelineSet(horizontals, verticals));
            for (int j = 0; j < rowCount; j++)
            {
                int yMulColumnCount = j * columnCount;
                size.Y = j * TileSize;
                for (int i = 0; i < columnCount; i++)
                {
                    var renderedTile = tiles[i + yMulColumnCount];
                    if (renderedTile != null)
                    {
                        size.X = i * TileSize;
                        size.Width = renderedTile.PixelWidth;
                        size.Height = renderedTile.PixelHeight;
                        drawingContext.DrawImage(renderedTile, size);
                    }
                }
            }
        }

        /// <summary>
        /// Drops all tiles and painted bounds. The next stroke starts fresh at its first point,
        /// without connecting to the previous stroke.
        /// </summary>
        internal void Reset()
        {
            Array.Clear(_renderingTiles, 0, _renderingTiles.Length);
            InvalidateVisual();
            _addFirstPoint = false;
            _resultRect = Rect.Empty;
        }

        /// <summary>
        /// Copies the part of one tile that lies inside the rectangle (x, y, w, h) into the output
        /// bitmap at the matching offset.
        /// </summary>
        private void WriteTile(int tileIndex, int x, int y, int w, int h, WriteableBitmap bitmap)
        {
            var tile = _renderingTiles[tileIndex];
            if (tile == null)
            {
                return;
            }
            
            // Recovers the tile's grid position from its index. With 3 columns, index 4 is row 1,
            // column 1, with its origin at (500, 500).
            int j = tileIndex / _columnCount;
            int i = tileIndex - j * _columnCount;
            int ox = i * TileSize, oy = j * TileSize;
            var tileRect = new Rect(ox, oy, tile.PixelWidth, tile.PixelHeight);
            var rect = new Rect(x, y, w, h);
            tileRect.Intersect(rect);

            if (tileRect.Width <= 0 || tileRect.Height <= 0)
            {
                return;
            }

            // The source rectangle is in the tile's own pixel coordinates; the stride is 4 bytes
            // per pixel.
            var sourceRect = new Int32Rect((int)tileRect.X - ox, (int)tileRect.Y - oy, (int)tileRect.Width, (int)tileRect.Height);
            var buffer = new int[sourceRect.Width * sourceRect.Height];
            int stride = sourceRect.Width * 4;

            tile.CopyPixels(sourceRect, buffer, stride, 0);
            // The same rectangle is shifted into the output bitmap's coordinates, which start at
            // (x, y).
            sourceRect.X = (int)(tileRect.X - x);
            sourceRect.Y = (int)(tileRect.Y - y);
            bitmap.WritePixels(sourceRect, buffer, stride, 0);
        }

        /// <summary>
        /// Spacing is the smaller side of the brush geometry's bounds times SpacingRatio, but never
        /// below 1 pixel. For example, a 40x20 brush with ratio 0.25 gives 5.
        /// </summary>
        private void UpdateSpacing()
        {
            var geom = Geometry;
            if (geom == null)
            {
                return;
            }

            var size = geom.Bounds.Size;
            double ratio = SpacingRatio;
            var ms = Math.Min(size.Width, size.Height);
            _spacing = Math.Max(ms * ratio, 1);
        }

        public Brush Fill
        {
            get { return (Brush)GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }

        public Geometry Geometry
        {
            get { return (Geometry)GetValue(GeometryProperty); }
            set { SetValue(GeometryProperty, value); }
        }
        internal bool IsActive { get; set; }

        /// <summary>
        /// The getter returns the cached field updated by HandleIsSinglePointChanged, not the
        /// dependency property value.
        /// </summary>
        public bool IsSinglePoint
        {
            get { return _isSinglePoint; }
            set { SetValue(IsSinglePointProperty, value); }
        }

        public double Hardness
        {
            get { return (double)GetValue(HardnessProperty); }
            set { SetValue(HardnessProperty, value); }
        }

        private static void HandleIsSinglePointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var canvas = (AirBrushCanvas)d;
            canvas._isSinglePoint = (bool)e.NewValue;
        }

        private static void HandleSpacingRatioChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var canvas = (AirBrushCanvas)o;
            canvas.UpdateSpacing();
        }

        public double SpacingRatio
        {
            get { return (double)GetValue(SpacingRatioProperty); }
            set { SetValue(SpacingRatioProperty, value); }
        }
    }
}
