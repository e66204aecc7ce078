using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using Telranix.AldeTro.DesignSurface.ViewModels;

namespace Telranix.AldeTro.DesignSurface.Adorners
{
    /// <summary>
    /// Sits over the container of a selected rich text element and frames it while its text is
    /// being edited. While editing, the element's Content lets go of its text box, which is shown
    /// here over the container and takes the keyboard.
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

        private RichTextBox _editor;

        public RichTextElement EditingElement { get; private set; }

        private void EditingElement_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "IsEditing")
                return;
            if (EditingElement.IsEditing && _editor == null)
            {
                // The container's layout drops the text box its Content no longer holds.
                AdornedElement.UpdateLayout();
                if (VisualTreeHelper.GetParent(EditingElement.RichTextBox) == null)
                {
                    _editor = EditingElement.RichTextBox;
                    AddVisualChild(_editor);
                    IsHitTestVisible = true;
                    Dispatcher.BeginInvoke(new System.Action(() => { if (_editor != null) _editor.Focus(); }), DispatcherPriority.Input);
                }
            }
            else if (!EditingElement.IsEditing && _editor != null)
            {
                // Given back before the container shows it again (at its next layout).
                RemoveVisualChild(_editor);
                _editor = null;
                IsHitTestVisible = false;
            }
            InvalidateMeasure();
            InvalidateVisual();
        }

        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);
            // Taken off the layer (the selection changed): it no longer follows the element.
            if (VisualParent == null)
                EditingElement.PropertyChanged -= EditingElement_PropertyChanged;
        }

        protected override int VisualChildrenCount
        {
            get { return _editor == null ? 0 : 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return _editor;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            if (_editor != null)
                _editor.Arrange(new Rect(finalSize));
            return finalSize;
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
