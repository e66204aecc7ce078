using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Telranix.MediaExpert.Editor;
using Telranix.MediaExpert.Editor.Controls;
using Telranix.MediaExpert.Editor.ToolsCanvas;

namespace BRAVATRO.Shell.Controls
{
    /// <summary>
    /// The crop toolbox (<see cref="ToolboxControl.CropToolboxControl"/>): while open, a CropDocumentCanvas lies over
    /// the artboard's design view; Apply crops the document to its CroppedArea in one undo step.
    /// </summary>
    public sealed class CropToolboxControl : ToolboxControl
    {
        private CropDocumentCanvas _canvas;

        public CropToolboxControl()
        {
            Header = "Crop";
            ToolboxControl.CropToolboxControl = this;
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            var document = EditorContext.Current.Document;
            var artboard = EditorContext.Current.Editor.Artboard;
            if (document == null) { CancelCommand.Execute(null); return; }
            var size = new Size(document.Width, document.Height);
            _canvas = new CropDocumentCanvas { MaxSize = size, CroppedArea = new Rect(size) };
            _canvas.Bind(CropDocumentCanvas.DesignViewTransformProperty, artboard.DesignView, UIElement.RenderTransformProperty, BindingMode.OneWay);
            _canvas.Bind(CropDocumentCanvas.CroppedAreaBrushProperty, artboard, Artboard.CroppedAreaBrushProperty, BindingMode.OneWay);

            // The overlay lies over the design view (under the adorner layer that shows the frame's handles), at the
            // same origin, so DesignViewTransform maps the crop into view.
            ((Grid)artboard.Content).Children.Insert(1, _canvas);
        }

        protected override void OnApplied()
        {
            var document = EditorContext.Current.Document;
            var area = _canvas.CroppedArea;
            RemoveCanvas();
            if (area.Width >= 1 && area.Height >= 1)
            {
                var undo = document.UndoService.CreateUndo();
                undo.DisplayName = (string)Header;
                document.Crop(area);
                undo.Commit();
            }

            base.OnApplied();
        }

        protected override void OnCancelled()
        {
            RemoveCanvas();
            base.OnCancelled();
        }

        protected override void OnUnload()
        {
            if (Current == this) { CancelCommand.Execute(null); }
            base.OnUnload();
        }

        private void RemoveCanvas()
        {
            if (_canvas == null) { return; }
            ((Grid)EditorContext.Current.Editor.Artboard.Content).Children.Remove(_canvas);
            _canvas = null;
        }
    }
}
