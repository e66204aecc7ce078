using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Telranix.AldeTro.DesignSurface.ViewModels;

namespace Telranix.AldeTro.DesignSurface.Adorners
{
    /// <summary>
    /// Sits over the container of a selected rich text element and frames it while its text is
    /// being edited.
    /// </summary>
    public class RichTextAdorner : Adorner
    {
        public RichTextAdorner(RichTextElement editingElement, ContentControl container)
            : base(container)
        {
            IsHitTestVisible = false;
            EditingElement = editingElement;
            EditingElement.PropertyChanged += EditingElement_PropertyChanged;
        }

        public RichTextElement EditingElement { get; private set; }

        private void EditingElement_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsEditing")
                InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (EditingElement.IsEditing)
            {
                Pen pen = new Pen(Brushes.Gray, 1) { DashStyle = DashStyles.Dash };
                drawingContext.DrawRectangle(null, pen, new Rect(AdornedElement.RenderSize));
            }
        }
    }
}
