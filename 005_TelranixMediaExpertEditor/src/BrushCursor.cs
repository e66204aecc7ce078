using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Telranix.MediaExpert.Editor
{
    /// <summary>
    /// The outline of a brush (Geometry, filled with Fill) drawn at the mouse position.
    /// </summary>
    public sealed class BrushCursor : FrameworkElement
    {
        public static readonly DependencyProperty FillProperty = DependencyProperty.Register("Fill", typeof(Brush), typeof(BrushCursor), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty GeometryProperty = DependencyProperty.Register("Geometry", typeof(Geometry), typeof(BrushCursor), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        private static readonly Pen OutlinePen = CreatePen();

        public BrushCursor()
        {
            IsHitTestVisible = false;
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

        protected override void OnRender(DrawingContext drawingContext)
        {
            var geometry = Geometry;
            if (geometry != null)
                drawingContext.DrawGeometry(Fill, OutlinePen, geometry);
        }

        private static Pen CreatePen()
        {
            var pen = new Pen(Brushes.Gray, 1);
            pen.Freeze();
            return pen;
        }
    }

    /// <summary>
    /// The layer over the document that shows the brush cursors of the tool canvases, following
    /// the mouse (their geometry is where the mouse is).
    /// </summary>
    public sealed class CursorLayer : Canvas
    {
        public CursorLayer()
        {
            IsHitTestVisible = false;
        }

        public void AddCursor(BrushCursor cursor)
        {
            if (!Children.Contains(cursor))
                Children.Add(cursor);
        }

        public void RemoveCursor(BrushCursor cursor)
        {
            Children.Remove(cursor);
        }

    }
}
