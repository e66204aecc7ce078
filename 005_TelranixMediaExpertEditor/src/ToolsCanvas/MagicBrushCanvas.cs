/*
 * Turns stylus strokes into a growing selection shape instead of ink. Collected strokes are
 * removed at once, and the work happens in MagicBrushRenderer. For each drawn packet, it places
 * the Geometry brush shape at the stylus point and checks that the image colour there stays within
 * DisplacementTolerance of the last accepted sample. It then flood-selects matching pixels from
 * the shape's centre and adds the part inside the shape to RenderedGeometry. A BrushCursor bound
 * to Geometry is added to the cursor layer on load and removed on unload.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Input.StylusPlugIns;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using Telranix.MediaExpert.Editor.Controls;
using Telranix.MediaExpert.Editor.Helpers;

using Point = System.Windows.Point;

namespace Telranix.MediaExpert.Editor.ToolsCanvas
{
    internal sealed class MagicBrushCanvas : InkCanvas
    {
        private readonly BrushCursor _brushCursor;

        public static readonly DependencyProperty GeometryProperty =
            DependencyProperty.Register("Geometry", typeof(Geometry), typeof(MagicBrushCanvas), new UIPropertyMetadata(null));

        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(MagicBrushCanvas), new UIPropertyMetadata(null));

        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register("IsActive", typeof(bool), typeof(MagicBrushCanvas), new UIPropertyMetadata(true));

        public static readonly DependencyProperty RenderedGeometryProperty =
            DependencyProperty.Register("RenderedGeometry", typeof(Geometry), typeof(MagicBrushCanvas), new UIPropertyMetadata(null));

        /// <summary>
        /// This is the largest colour change allowed between successive accepted samples for a step
        /// to be painted, and it is passed to CheckColorTolerance.
        /// </summary>
        public static readonly DependencyProperty DisplacementToleranceProperty =
            DependencyProperty.Register("DisplacementTolerance", typeof(double), typeof(MagicBrushCanvas), new UIPropertyMetadata(0.35));

        /// <summary>
        /// Flood tolerance handed to SelectionProcessor on each step.
        /// </summary>
        public static readonly DependencyProperty ToleranceProperty =
            DependencyProperty.Register("Tolerance", typeof(double), typeof(MagicBrushCanvas), new PropertyMetadata(0.15d));

        public static readonly DependencyProperty UseColorMemoryProperty =
            DependencyProperty.Register("UseColorMemory", typeof(bool), typeof(MagicBrushCanvas), new UIPropertyMetadata());

        private CursorLayer _cursorLayer;

        internal MagicBrushCanvas(CursorLayer cursorLayer)
        {
            _brushCursor = new BrushCursor();
            _cursorLayer = cursorLayer;
            MinHeight = 0;
            MinWidth = 0;
            this.DefaultDrawingAttributes.StylusTip = StylusTip.Rectangle;

            // A transparent background is hit-testable where a null one is not, so stylus input
            // arrives over empty areas too.
            Background = Brushes.Transparent;
            // Replaces the ink preview with the selection renderer below.
            DynamicRenderer = new MagicBrushRenderer(this);
            IsRendering = true;

            Loaded += MagicBrushCanvasLoaded;
            Unloaded += MagicBrushCanvasUnloaded;
        }

        /// <summary>
        /// Detaches itself so the cursor is bound and added at most once.
        /// </summary>
        void MagicBrushCanvasLoaded(object sender, RoutedEventArgs e)
        {
            // change only once
            Loaded -= MagicBrushCanvasLoaded;

            // Set the cursor on the cursor layer
            _brushCursor.Bind(BrushCursor.GeometryProperty, this, GeometryProperty);
            _cursorLayer.AddCursor(_brushCursor);

            UseCustomCursor = true;
        }

        void MagicBrushCanvasUnloaded(object sender, RoutedEventArgs e)
        {
            // Clearing _cursorLayer below makes a repeated Unloaded do nothing.
            if (_cursorLayer == null)
            {
                return;
            }
            _cursorLayer.RemoveCursor(_brushCursor);
            _cursorLayer = null;
        }

        /// <summary>
        /// Removes the stroke just collected so no ink accumulates, since the gesture's result
        /// lives in RenderedGeometry; base is not called.
        /// </summary>
        protected override void OnStrokeCollected(InkCanvasStrokeCollectedEventArgs e)
        {
            Strokes.Remove(e.Stroke);
        }

        public Geometry Geometry
        {
            get { return (Geometry)GetValue(GeometryProperty); }
            set { SetValue(GeometryProperty, value); }
        }

        public ImageSource ImageSource
        {
            get { return (ImageSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        internal bool IsRendering { get; set; }

        public Geometry RenderedGeometry
        {
            get { return (Geometry)GetValue(RenderedGeometryProperty); }
            set { SetValue(RenderedGeometryProperty, value); }
        }

        public double DisplacementTolerance
        {
            get { return (double)GetValue(DisplacementToleranceProperty); }
            set { SetValue(DisplacementToleranceProperty, value); }
        }

        public double Tolerance
        {
            get { return (double)GetValue(ToleranceProperty); }
            set { SetValue(ToleranceProperty, value); }
        }

        public bool UseColorMemory
        {
            get { return (bool)GetValue(UseColorMemoryProperty); }
            set { SetValue(UseColorMemoryProperty, value); }
        }

        /// <summary>
        /// Its OnDraw ignores the drawing context and instead extends the canvas's
        /// RenderedGeometry.
        /// </summary>
        private sealed class MagicBrushRenderer : DynamicRenderer
        {
            private readonly MagicBrushCanvas _canvas;
            private Geometry _geometry;
            /// <summary>
            /// Colour of the last accepted sample; it is null at the start of each stroke.
            /// </summary>
            private Color? _lastPixelColor;
            /// <summary>
            /// Minus half the template's bounds size, which centres a shape whose bounds start at
            /// the origin, e.g. a 20 x 20 shape at stylus point (100, 100) is placed from (90, 90).
            /// </summary>
            private Vector _offset;
            /// <summary>
            /// False right after stylus down, so the first OnDraw of a stroke only arms it and
            /// selects nothing.
            /// </summary>
            private bool _shouldRenderFirstPoint;
            private SelectionProcessor _selectionProcessor;

            public MagicBrushRenderer(MagicBrushCanvas canvas)
            {
                _canvas = canvas;
            }

            /// <summary>
            /// Flattens the canvas Geometry on first use and caches it with _offset, so later
            /// changes to Geometry are not seen by this renderer.
            /// </summary>
            private Geometry EnsureGeometry()
            {
                if (_geometry == null)
                {
                    _geometry = _canvas.Geometry.GetFlattenedPathGeometry();
                    _offset = new Vector(-_geometry.Bounds.Width / 2, -_geometry.Bounds.Height / 2);
                }
                return _geometry;
            }

            /// <summary>
            /// Crops the image to the bounds of the placed template and flood-selects contiguous
            /// pixels within Tolerance, starting at the crop's centre. It shifts the selection by
            /// the template's translation plus its own bounds origin, then intersects it with the
            /// template so it never exceeds the brush shape. It returns null when nothing is
            /// selected.
            /// </summary>
            private Geometry GetGeometryFromSubImageAnalyse(ImageSource workingBitmapSource, Geometry geometry, TranslateTransform t)
            {
                double tolerance = _canvas.Tolerance;
                Rect bounds = geometry.Bounds;
                BitmapSource subbitmapsourceImage = BitmapSourceHelper.GetBitmapPart(workingBitmapSource, bounds);
                subbitmapsourceImage.Freeze();
                Rect subImageRect = new Rect(0, 0, subbitmapsourceImage.PixelWidth, subbitmapsourceImage.PixelHeight);
                Point point = new Point(bounds.Width / 2, bounds.Height / 2);
                if (_selectionProcessor == null)
                {
                    _selectionProcessor = new SelectionProcessor();
                }
                Geometry selection = _selectionProcessor.GetSelectionFromToleratedPixels(point, subImageRect, subbitmapsourceImage, tolerance, FloodMode.Contiguous);
                if (selection == null)
                {
                    return null;
                }
                selection.Transform = new TranslateTransform(t.X + selection.Bounds.X, t.Y + selection.Bounds.Y);
                CombinedGeometry result = new CombinedGeometry(GeometryCombineMode.Intersect, selection, geometry);
                return result.GetFlattenedPathGeometry();
            }

            /// <summary>
            /// Only the first stylus point of each packet is sampled.
            /// </summary>
            protected override void OnDraw(DrawingContext drawingContext, StylusPointCollection stylusPoints, Geometry geometry, Brush fillBrush)
            {
                double displacementTolerance = _canvas.DisplacementTolerance;
                if (!_canvas.IsActive)
                {
                    return;
                }
                if (!_shouldRenderFirstPoint)
                {
                    _shouldRenderFirstPoint = _canvas.IsActive;
                    return;
                }
                Geometry templateGeometry = EnsureGeometry();
                ImageSource workingBitmapSource = _canvas.ImageSource;
                StylusPoint pt = stylusPoints[0];
                Point point = new Point(pt.X, pt.Y);
                // The cast requires ImageSource to be a BitmapSource.
                Color pixelColorAtPosition = BitmapSourceHelper.GetPixelColorAtPosition(point, (BitmapSource)workingBitmapSource);
                TranslateTransform t = new TranslateTransform(pt.X + _offset.X, pt.Y + _offset.Y);
                // The cached template is moved in place, so its Transform is whatever the latest
                // call set.
                templateGeometry.Transform = t;
                if (_lastPixelColor == null)
                {
                    // The first sample of a stroke becomes its own reference.
                    _lastPixelColor = pixelColorAtPosition;
                }

                bool isWithinTolerance = BitmapSourceHelper.CheckColorTolerance(pixelColorAtPosition, _lastPixelColor.Value, displacementTolerance);
                // A sample whose colour jumps past DisplacementTolerance is skipped without
                // updating the reference, so later points are still compared with the last
                // accepted colour.
                if (!isWithinTolerance)
                {
                    return;
                }
                Geometry magicWandGeometry = GetGeometryFromSubImageAnalyse(workingBitmapSource, templateGeometry, t);
                // This class never clears RenderedGeometry, so the union keeps growing across
                // strokes.
                PathGeometry flattenedPathGeometry = new CombinedGeometry(GeometryCombineMode.Union, _canvas.RenderedGeometry, magicWandGeometry).GetFlattenedPathGeometry();
                _canvas.RenderedGeometry = flattenedPathGeometry;
                _lastPixelColor = pixelColorAtPosition;
            }

            /// <summary>
            /// Re-arms the first-point skip and clears the reference colour for every new stroke.
            /// </summary>
            protected override void OnStylusDown(RawStylusInput rawStylusInput)
            {
                _shouldRenderFirstPoint = _canvas.IsActive;
                _lastPixelColor = null;
                base.OnStylusDown(rawStylusInput);
            }
        }
    }
}
