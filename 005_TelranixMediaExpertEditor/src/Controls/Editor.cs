/*
 * Puts an artboard in the control and keeps it showing the shared editor context's document,
 * centered on the document's middle each time the document changes. The constructor registers
 * itself on the context, then attaches the selection and document designers found in application
 * resources, making the document designer the context's designer. It sets the pointer tool only
 * when no tool is chosen yet. Mouse down, move and up go first to the base control and then to
 * whatever tool is current at that moment, so a tool switch takes effect on the next event without
 * rewiring.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Telranix.MediaExpert.Editor.Tools;

namespace Telranix.MediaExpert.Editor.Controls
{
    /// <summary>
    /// The image editor: an artboard showing EditorContext.Current's document at its zoom, and
    /// handing the mouse to the current tool.
    /// </summary>
    public sealed class Editor : ContentControl
    {
        private readonly Artboard _artboard = new Artboard();

        public Editor()
        {
            Content = _artboard;
            var context = EditorContext.Current;
            context.Editor = this;
            // The handler covers every later document change; the document already present is
            // shown by the call below.
            context.DocumentChanged += (s, e) => ShowDocument(e.NewValue);
            ShowDocument(context.Document);

            // The designers (application resources, see Themes/EditorResources.xaml) follow this
            // context; element editing with the pointer tool is active first.
            var application = Application.Current;
            var documentDesigner = application == null ? null : application.TryFindResource("DocumentDesigner") as DocumentDesigner;
            var selectionDesigner = application == null ? null : application.TryFindResource("SelectionDesigner") as SelectionDesigner;
            if (selectionDesigner != null)
                selectionDesigner.Attach(context);
            if (documentDesigner != null)
            {
                documentDesigner.Attach(context);
                context.Designer = documentDesigner;
            }
            // A tool that is already chosen is kept, and without an application no tool is set.
            if (context.Tool == null && application != null)
                context.Tool = application.TryFindResource("PointerTool") as Tool;
        }

        public Artboard Artboard
        {
            get { return _artboard; }
        }

        private void ShowDocument(Document document)
        {
            _artboard.DesignView.Document = document;
            // A null document leaves the artboard's previous center unchanged.
            if (document != null)
            {
                _artboard.CenterX = document.Width / 2;
                _artboard.CenterY = document.Height / 2;
            }
        }

        protected override void OnMouseDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            var tool = EditorContext.Current.Tool;
            if (tool != null)
                tool.RaiseReviewToolMouse(ReviewToolMouseEvent.Down, e);
        }

        protected override void OnMouseMove(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseMove(e);
            var tool = EditorContext.Current.Tool;
            if (tool != null)
                tool.RaiseReviewToolMouse(ReviewToolMouseEvent.Moving, e);
        }

        protected override void OnMouseUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            var tool = EditorContext.Current.Tool;
            if (tool != null)
                tool.RaiseReviewToolMouse(ReviewToolMouseEvent.Up, e);
        }
    }
}
