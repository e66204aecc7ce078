/*
 * Both tools react to a mouse press on the artboard by hit-testing under the pointer and mapping
 * the hit visual to its document element. TextTool either reopens the clicked text for typing or
 * creates a new text element at the click point. PointerTool selects the top-level element under
 * the pointer.
 */
using System.Windows;
using System.Windows.Media;

namespace Telranix.MediaExpert.Editor.Tools
{
    /// <summary>
    /// Edits the text clicked on, or adds a text element where the artboard is clicked and edits it.
    /// </summary>
    public sealed class TextTool : Tool
    {
        public TextTool()
        {
            EditMode = EditMode.ElementDrawing;
        }

        protected override void OnReviewToolMouseDown(ReviewToolMouseEventArgs args)
        {
            base.OnReviewToolMouseDown(args);
            var designer = DocumentDesigner.Current;
            var document = EditorContext.Current.Document;
            if (designer == null || document == null)
                return;
            var position = args.MouseArgs.GetPosition(document.Output);
            var hit = document.Output.InputHitTest(position) as FrameworkElement;
            // Only an Element whose child is an OutlineText is reused; any other hit, or none,
            // creates a new text.
            var element = hit == null ? null : Helpers.DocumentHelper.GetElementFromVisual(hit) as Element;
            var text = element == null ? null : element.Child as OutlineText;
            designer.UnselectAll();
            if (text == null)
            {
                text = new OutlineText { Text = Properties.Resources.Text };
                element = designer.CreateElement(text);
                // The element is placed by a translation to the click point, measured in
                // document.Output coordinates.
                element.RenderTransform = new TranslateTransform(position.X, position.Y);
                element.IsSelected = true;
                designer.AddElement(element, Properties.Resources.Text);
            }
            else
            {
                element.IsSelected = true;
            }
            // Set last, after the element is selected and added, so editing starts on an element
            // that is already in the document.
            text.IsEditing = true;
        }
    }

    /// <summary>
    /// Selects the element under the mouse (with Ctrl, adds it to the selection); moving selected
    /// elements is done by their move behaviors.
    /// </summary>
    public sealed class PointerTool : Tool
    {
        public PointerTool()
        {
            EditMode = EditMode.ElementPointing;
        }

        protected override void OnReviewToolMouseDown(ReviewToolMouseEventArgs args)
        {
            base.OnReviewToolMouseDown(args);
            var designer = EditorContext.Current.Designer;
            var root = designer == null ? null : designer.RootElement;
            if (root == null)
                return;
            var hit = root.Output.InputHitTest(args.MouseArgs.GetPosition(root.Output)) as FrameworkElement;
            var element = hit == null ? null : Helpers.DocumentHelper.GetElementFromVisual(hit);
            // Climbs to the ancestor directly under the root, so a click inside a group selects
            // the whole group.
            while (element != null && element.LogicalParent != null && element.LogicalParent != root)
                element = element.LogicalParent;
            // Without Ctrl the selection is cleared first; with Ctrl the hit element is added to
            // it. A click on empty space therefore clears the selection unless Ctrl is held.
            if ((System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Control) == 0)
                designer.UnselectAll();
            if (element != null && element != root)
                element.IsSelected = true;
        }
    }
}
