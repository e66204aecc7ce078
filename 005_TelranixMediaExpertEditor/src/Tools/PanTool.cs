namespace Telranix.MediaExpert.Editor.Tools
{
    using System;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// Provides a tool to pan on the artboard.
    /// </summary>
    /// <remarks>
    /// When <see cref="Mode"/> is set to <see cref="PanToolMode.RestorePreviousTool"/>, this tool will restore automatically the 
    /// previous tool after a pan is done.
    /// </remarks>
    public sealed class PanTool : Tool
    {
        private Point _originalCenter;

        private Point _originalPosition;

        private Thickness _padding;

        #region PanToolMode

        /// <summary>
        /// Gets or sets the <see cref="PanToolMode"/> of panning.
        /// </summary>
        /// <remarks>
        /// This is a <see cref="DependencyProperty"/>.
        /// </remarks>
        public PanToolMode Mode
        {
            get { return (PanToolMode)GetValue(ModeProperty); }
            set { SetValue(ModeProperty, value); }
        }

        public static readonly DependencyProperty ModeProperty = DependencyProperty.Register(
            "Mode",
            typeof (PanToolMode),
            typeof (PanTool),
            new UIPropertyMetadata(PanToolMode.Normal));

        #endregion

        /// <summary>
        /// Create a new instance of the <see cref="PanTool"/> class.
        /// </summary>
        public PanTool()
        {
            Cursor = Cursors.Hand;

            _padding = new Thickness(10d);
        }

        /// <summary>
        /// Handles the review tool mouse down event.
        /// </summary>
        /// <param name="args">Mouse down event</param>
        protected override void OnReviewToolMouseDown(ReviewToolMouseEventArgs args)
        {
            base.OnReviewToolMouseDown(args);

            Controls.Artboard artboard = Editor.Artboard;

            // The center and press point are stored once so each move is computed from the drag
            // start rather than accumulated.
            _originalCenter = new Point(artboard.CenterX, artboard.CenterY);
            _originalPosition = args.MouseArgs.GetPosition(artboard);
                
            // Capture keeps move events arriving when the cursor leaves the artboard; the move
            // handler ignores moves without it. The editor takes it: the tool is no visual of the window.
            Editor.CaptureMouse();
        }

        /// <summary>
        /// Handles the review tool mouse moving event.
        /// </summary>
        /// <param name="args">Mouse move event</param>
        protected override void OnReviewToolMouseMoving(ReviewToolMouseEventArgs args)
        {
            base.OnReviewToolMouseMoving(args);

            if (!args.HasLeftButtonPressed || !args.HasCapturedMouse)
            {
                return;
            }

            var artboard = Editor.Artboard;
            var position = args.MouseArgs.GetPosition(artboard);
            // Screen offset divided by scale gives document units, and it is subtracted so the
            // content follows the cursor. Example: at scale 2, dragging 100 px right moves the
            // center 50 units left.
            var point = (_originalPosition - position)/artboard.Scale + _originalCenter;
            
            // Ensures that panning is constrained, that is that the artboard is never entirely 
            //out of view
            var document = artboard.DesignView.Document;

            // Without a document, the pan is not constrained.
            if (document != null)
            {
                var availableSize = artboard.RenderSize;
                
                var size = document.Output.RenderSize;
                // Size is a value type, so this keeps the unscaled document size used for the
                // middle.
                var borderlessSize = size;
                
                double scale = artboard.Scale;
                size.Width *= scale;
                size.Height *= scale;

                // Turns half the screen-pixel overflow into document units. Example: padded size
                // 1200 px, view 1000 px, scale 2 gives freedom 200 * 0.25 = 50 units each side of
                // the middle.
                scale = 0.5 / scale;
                size.Width += (_padding.Left + _padding.Right);
                size.Height += (_padding.Bottom + _padding.Top);

                // Compute freedom given to the mouse relatively to its initial position
				// We do this because we want to allow for drag near the border, but not entirely off
                double freedom;
                double middle;

                // When the content fits, the center is locked to the document middle.
                if (availableSize.Width < size.Width)
                {
                    // Width is too small and we want to reveal the entire artboard
                    freedom = ((size.Width - availableSize.Width)*scale);
                    middle = borderlessSize.Width/2d;

                    point.X = Math.Max(Math.Min(point.X, middle + freedom + _padding.Right), middle - freedom - _padding.Left);
                }
                else
                {
                    // Width is large enough, no constraint on horizontal move
                    point.X = borderlessSize.Width/2d;
                }

                if (availableSize.Height < size.Height)
                {
                    // Height is too small and we want to reveal the entire artboard
                    freedom = ((size.Height - availableSize.Height)*scale);
                    middle = borderlessSize.Height/2d;

                    point.Y = Math.Max(Math.Min(point.Y, middle + freedom + _padding.Bottom), middle - freedom - _padding.Top);
                }
                else
                {
                    // Height is large enough, no constraint on vertical move
                    point.Y = borderlessSize.Height/2d;
                }
            }
            
            artboard.CenterX = point.X;
            artboard.CenterY = point.Y;
        }

        /// <summary>
        /// Handles the review tool mouse up event.
        /// </summary>
        /// <param name="args">Mouse up event</param>
        protected override void OnReviewToolMouseUp(ReviewToolMouseEventArgs args)
        {
            base.OnReviewToolMouseUp(args);

            // Capture is released before handing control back to the previous tool.
            Editor.ReleaseMouseCapture();

            if (Mode == PanToolMode.RestorePreviousTool)
            {
                RestorePreviousTool();
            }
        }
    }
}
