using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Telranix.AldeTro.DesignSurface.Views;

namespace Telranix.AldeTro.DesignSurface.Adorners
{
    /// <summary>
    /// Shows what a tool behavior draws while it works (the pencil's stroke, a rubber band).
    /// </summary>
    public class FeedbackAdorner : Adorner
    {
        private readonly DrawingGroup _drawing = new DrawingGroup();

        public FeedbackAdorner(PrintView view, UIElement adornedElement)
            : base(adornedElement)
        {
            IsHitTestVisible = false;
        }

        /// <summary>
        /// Opens the drawing for new content; what was drawn before is replaced when it is closed.
        /// </summary>
        public DrawingContext RenderOpen()
        {
            InvalidateVisual();
            return _drawing.Open();
        }

        public void Clear()
        {
            _drawing.Children.Clear();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawDrawing(_drawing);
        }
    }
}
