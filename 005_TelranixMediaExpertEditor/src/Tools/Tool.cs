/*
 * An abstract base for editor tools, which are FrameworkElements carrying an EditMode dependency
 * property that defaults to Undefined. Activate makes the tool EditorContext.Current.Tool and
 * remembers the tool it replaced, so a subclass can hand control back through RestorePreviousTool.
 * RaiseReviewToolMouse is the internal entry for mouse input: it wraps the event with a flag
 * saying whether the mouse is captured, then dispatches to one of three virtual handlers that do
 * nothing unless overridden.
 */
using System.Windows;
using System.Windows.Input;
using Telranix.MediaExpert.Editor.Controls;

namespace Telranix.MediaExpert.Editor.Tools
{
    /// <summary>
    /// The three mouse phases that RaiseReviewToolMouse dispatches on.
    /// </summary>
    internal enum ReviewToolMouseEvent
    {
        Down,
        Moving,
        Up
    }

    /// <summary>
    /// A tool of the editor: receives the artboard's mouse input while it is EditorContext's
    /// current tool. Its EditMode tells the designers which of them it works with.
    /// </summary>
    public abstract class Tool : FrameworkElement
    {
        public static readonly DependencyProperty EditModeProperty = DependencyProperty.Register("EditMode", typeof(EditMode), typeof(Tool), new UIPropertyMetadata(EditMode.Undefined));

        /// <summary>
        /// The tool that was current when Activate last changed the tool; null until then, and
        /// RestorePreviousTool leaves it set.
        /// </summary>
        private Tool _previousTool;

        public EditMode EditMode
        {
            get { return (EditMode)GetValue(EditModeProperty); }
            set { SetValue(EditModeProperty, value); }
        }

        public Controls.Editor Editor
        {
            get { return EditorContext.Current.Editor; }
        }

        /// <summary>
        /// Makes this the current tool, remembering the one it replaces for RestorePreviousTool.
        /// </summary>
        public void Activate()
        {
            var context = EditorContext.Current;
            // Re-activating the current tool returns early, so _previousTool is never overwritten
            // with this tool itself, which would make RestorePreviousTool do nothing useful.
            if (context.Tool == this)
                return;
            _previousTool = context.Tool;
            context.Tool = this;
        }

        protected void RestorePreviousTool()
        {
            // If Activate never replaced a tool, the current tool stays as it is.
            if (_previousTool != null)
                EditorContext.Current.Tool = _previousTool;
        }

        internal void RaiseReviewToolMouse(ReviewToolMouseEvent kind, MouseEventArgs e)
        {
            // The captured flag is true when either this element or the editor holds mouse
            // capture; a null Editor counts as not captured.
            var args = new ReviewToolMouseEventArgs(e, IsMouseCaptured || (Editor != null && Editor.IsMouseCaptured));
            switch (kind)
            {
                case ReviewToolMouseEvent.Down:
                    OnReviewToolMouseDown(args);
                    break;
                case ReviewToolMouseEvent.Moving:
                    OnReviewToolMouseMoving(args);
                    break;
                // Every kind other than Down and Moving, which here means Up, lands in this
                // branch.
                default:
                    OnReviewToolMouseUp(args);
                    break;
            }
        }

        protected virtual void OnReviewToolMouseDown(ReviewToolMouseEventArgs args)
        {
        }

        protected virtual void OnReviewToolMouseMoving(ReviewToolMouseEventArgs args)
        {
        }

        protected virtual void OnReviewToolMouseUp(ReviewToolMouseEventArgs args)
        {
        }
    }
}
