/*
 * Shows a Document's Output visual as a painted brush, sized to the document's proportions within
 * the space the layout offers. Setting Document rebuilds the cached VisualBrush and invalidates
 * measure and rendering. Measure and arrange both return ComputeSize, and OnRender fills the
 * arranged RenderSize with that brush.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telranix.MediaExpert.Editor;
using Telranix.MediaExpert.Editor.Helpers;


namespace BRAVATRO.Shell.Controls
{
    public class DocumentBrushViewer : FrameworkElement
    {
		public static readonly DependencyProperty DocumentProperty = DependencyProperty.Register("Document", typeof(Document), typeof(DocumentBrushViewer), new UIPropertyMetadata(HandleDocumentChanged));

        /// <summary>
        /// Built from the current Document's Output in HandleDocumentChanged, and null when there
        /// is no document, in which case OnRender draws nothing.
        /// </summary>
        private VisualBrush _brush;

        protected override Size ArrangeOverride(Size finalSize)
        {
            return ComputeSize(finalSize);
        }

        

        private Size ComputeSize(Size size)
        {
            Document document = Document;

            if (document == null)
            {
                return new Size();
            }

            // An unbounded axis, as a ScrollViewer or StackPanel can offer, becomes
            // Double.MaxValue so the scale factor is computed from finite numbers.
            size = new Size(double.IsPositiveInfinity(size.Width) ? Double.MaxValue : size.Width, double.IsPositiveInfinity(size.Height) ? Double.MaxValue : size.Height);
            Size documentSize = new Size(document.Width, document.Height);
            // Asks for a Uniform, DownOnly factor; the document's width and height are then each
            // multiplied by the matching per-axis ratio to give the returned size.
            Size ratio = Helper.ComputeScaleFactor(size, documentSize, Stretch.Uniform, StretchDirection.DownOnly);
            documentSize.Width *= ratio.Width;
            documentSize.Height *= ratio.Height;
            return documentSize;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            return ComputeSize(availableSize);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            if (_brush != null)
            {
                drawingContext.DrawRectangle(_brush, null, new Rect(RenderSize));
            }
        }
        public Document Document
        {
            get { return (Document)GetValue(DocumentProperty); }
            set { SetValue(DocumentProperty, value); }
        }

        private static void HandleDocumentChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            DocumentBrushViewer viewer = (DocumentBrushViewer)o;
            Document documentValue = (Document)e.NewValue;
            // Invalidation comes before the null check, so clearing Document also collapses the
            // layout to zero size and repaints without the old brush.
            viewer.InvalidateMeasure();
            viewer.InvalidateVisual();

            if (documentValue == null)
            {
                viewer._brush = null;
                return;
            }

            VisualBrush brush = new VisualBrush(documentValue.Output)
            {
                AlignmentX = AlignmentX.Left,
                AlignmentY = AlignmentY.Top,
                Stretch = Stretch.Uniform
            };

            viewer._brush = brush;
        }
    }
}
