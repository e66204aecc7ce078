/*
 * Draws a crop overlay for the selected image element on top of the print view. It listens for
 * selection changes on the view model and tracks the primary selection when it is an image. It
 * registers weak listeners for the properties that change the image's placement and redraws on
 * each change. Each render shows the whole image faded with a dashed outline, then a
 * rule-of-thirds grid and L-shaped corner and bar-shaped side handles around the element bounds.
 * Handles are sized in zoom-adjusted units so they keep a steady size on screen.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.ComponentModel;
using Telranix.AldeTro.DesignSurface.Views;
using Telranix.AldeTro.DesignSurface.ViewModels;
using TextBox = System.Windows.Controls.TextBox;
using Telranix.AldeTro.DesignSurface.Tools.Behaviors;

namespace Telranix.AldeTro.DesignSurface.Adorners {
    /// <summary>
    /// Implements IWeakEventListener so that PropertyChangedEventManager can notify it without
    /// holding a strong reference to the adorner.
    /// </summary>
    public class CropAdorner:Adorner, IWeakEventListener {

        private PrintView _view;
        private PrintViewModel _viewModel;
        /// <summary>
        /// Current primary selection when it is an ImageElement, otherwise null; OnRender draws
        /// nothing while it is null.
        /// </summary>
        private ImageElement _imageElement;

        public CropAdorner(PrintView view, System.Windows.UIElement adornedElement): base(adornedElement) {
            // Not hit-testable, so mouse input passes through the overlay to the elements beneath
            // it.
            IsHitTestVisible = false;
            _view = view;
            _viewModel = _view.ViewModel;
            _viewModel.SelectionChanged += ElementSelectionSet_Changed;
        }
                
        void ElementSelectionSet_Changed(object sender, EventArgs e)
        {
            // Detaches from the previously tracked image first, so a deselected image no longer
            // triggers redraws.
            if (_imageElement!=null) {
                PropertyChangedEventManager.RemoveListener(_imageElement, this, "Width");
                PropertyChangedEventManager.RemoveListener(_imageElement, this, "Height");
                PropertyChangedEventManager.RemoveListener(_imageElement, this, "RenderTransform");
                PropertyChangedEventManager.RemoveListener(_imageElement, this, "RenderTransformOrigin");
                PropertyChangedEventManager.RemoveListener(_imageElement, this, "BrushRelativeTransform");
            }
            // The as cast yields null when the primary selection is not an image or there is no
            // primary selection.
            _imageElement = _viewModel.ElementSelectionSet.PrimarySelection as ImageElement;
            if (_imageElement != null) {
                PropertyChangedEventManager.AddListener(_imageElement, this, "Width");
                PropertyChangedEventManager.AddListener(_imageElement, this, "Height");
                PropertyChangedEventManager.AddListener(_imageElement, this, "RenderTransform");
                PropertyChangedEventManager.AddListener(_imageElement, this, "RenderTransformOrigin");
                PropertyChangedEventManager.AddListener(_imageElement, this, "BrushRelativeTransform");
            }
            // Redraws even when the new selection is not an image, which clears the overlay left
            // by the old one.
            this.InvalidateVisual();
        }

        /// <summary>
        /// Called for any of the five watched properties; it only schedules a redraw, and returning
        /// true reports the event as handled.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e) {
            InvalidateVisual();
            return true;
        }

        protected override void OnRender(DrawingContext dc) {
            // Sizes are divided by the zoom, so at zoom 2 a pen is 0.5 units thick and a handle
            // arm is 10 units long.
            double pen_thickness = 1.0 / _view.Artboard.Zoom;
            Pen pen = new Pen(Brushes.Black, 1.0 / _view.Artboard.Zoom);
            Pen pen_dash = new Pen(new SolidColorBrush(Color.FromArgb(128, 128, 128, 128)), 1.0 / _view.Artboard.Zoom);
            Pen pen_handle = new Pen(Brushes.White, 1.0 / _view.Artboard.Zoom);
            pen_handle.DashStyle = new DashStyle(new double[] {5}, 0);
            double handle_W = 20.0 / _view.Artboard.Zoom;
            double handle_w = 5.0 / _view.Artboard.Zoom;
            
            if (_imageElement != null) {
                // Everything up to the matching pops is drawn in the element's own coordinate
                // space.
                Matrix renderMatrix = _imageElement.GetEffectiveRenderTransform();
                dc.PushTransform(new MatrixTransform(renderMatrix));

                // The brush matrix maps the unit square onto the image's full extent, so its four
                // transformed corners outline the whole image.
                Matrix brushMatrix = _imageElement.GetCompleteBrushTransform();
                
                Point ptA_1 = brushMatrix.Transform(new Point(0, 0));
                Point ptB_1 = brushMatrix.Transform(new Point(1, 0));
                Point ptC_1 = brushMatrix.Transform(new Point(1, 1));
                Point ptD_1 = brushMatrix.Transform(new Point(0, 1));
                dc.DrawLine(pen_dash, ptA_1, ptB_1);
                dc.DrawLine(pen_dash, ptB_1, ptC_1);
                dc.DrawLine(pen_dash, ptC_1, ptD_1);
                dc.DrawLine(pen_dash, ptD_1, ptA_1);


                // Stacks the brush matrix on the render transform, so the unit rectangle below
                // covers the full image.
                dc.PushTransform(new MatrixTransform(brushMatrix));
                dc.PushOpacity(0.5);

                GeometryGroup cropMask = new GeometryGroup();
                cropMask.Children.Add(new RectangleGeometry(new Rect(0, 0, 1, 1)));
                dc.PushClip(cropMask);
                // Draws the entire image, including any part that lies outside the element bounds,
                // at half opacity under the clip.
                dc.DrawImage(_imageElement.ImageBrush.ImageSource, new Rect(0, 0, 1, 1));
                // Pops run in reverse push order: first the clip, then the opacity, then the brush
                // transform, then the render transform.
                dc.Pop();
                
                dc.Pop();
                dc.Pop();
                dc.Pop();

                // With the stack popped, the bounds corners are mapped by hand, so the handle
                // geometry below is built in adorner space rather than stretched by the element
                // transform.
                Rect bounds = _imageElement.GetBounds();
                ptA_1 = renderMatrix.Transform(bounds.TopLeft);
                ptB_1 = renderMatrix.Transform(bounds.TopRight);
                ptC_1 = renderMatrix.Transform(bounds.BottomRight);
                ptD_1 = renderMatrix.Transform(bounds.BottomLeft);

                
                Vector vecx = (ptB_1 - ptA_1);
                Vector vecy = (ptD_1 - ptA_1);

                // The outer loop draws four horizontal lines at 0, 1/3, 2/3 and 1 of the height,
                // including both edges; the inner loop draws the vertical lines at the same
                // fractions of the width.
                for (int x = 0; x <= 3; x++)
                {
                    dc.DrawLine(pen_dash, ptA_1 + vecy*(x / 3.0), ptB_1 + vecy*(x / 3.0));
                    
                    for (int y = 0; y <= 3; y++)
                    {
                        dc.DrawLine(pen_dash, ptA_1 + vecx*(y/3.0), ptD_1 + vecx*(y/3.0));
                    }
                }

                // After normalizing, these are unit directions along the edges, used to orient
                // handles whose size does not depend on the element size.
                vecx.Normalize();
                vecy.Normalize();

                // Draws the top and bottom bars only if the top edge is at least three handle
                // lengths long, which is 60 units at zoom 1.
                if (MathExtentions.Distance(ptA_1, ptB_1) >= 3 * handle_W) {
                    dc.DrawGeometry(Brushes.White, pen, GetSideHandleGeometry(ptA_1 + (ptB_1-ptA_1)*.5, vecx, vecy, handle_W, handle_w));
                    dc.DrawGeometry(Brushes.White, pen, GetSideHandleGeometry(ptD_1 + (ptC_1 - ptD_1) * .5, vecx, -vecy, handle_W, handle_w));
                }

                if (MathExtentions.Distance(ptA_1, ptD_1) >= 3 * handle_W)
                {
                    dc.DrawGeometry(Brushes.White, pen, GetSideHandleGeometry(ptB_1 + (ptC_1 - ptB_1) * .5, vecy, -vecx, handle_W, handle_w));
                    dc.DrawGeometry(Brushes.White, pen, GetSideHandleGeometry(ptA_1 + (ptD_1 - ptA_1) * .5, vecy, vecx, handle_W, handle_w));
                }

                // The corners at B and D need both sides to be at least two handle lengths; the
                // corners at A and C are always drawn.
                if (MathExtentions.Distance(ptA_1, ptB_1) >= 2 * handle_W && MathExtentions.Distance(ptA_1, ptD_1) >= 2 * handle_W)
                {
                    dc.DrawGeometry(Brushes.White, pen, GetCorderHandleGeometry(ptB_1, -vecx, vecy, handle_W, handle_w));
                    dc.DrawGeometry(Brushes.White, pen, GetCorderHandleGeometry(ptD_1, vecx, -vecy, handle_W, handle_w));
                }

                dc.DrawGeometry(Brushes.White, pen, GetCorderHandleGeometry(ptA_1, vecx, vecy, handle_W, handle_w));
                dc.DrawGeometry(Brushes.White, pen, GetCorderHandleGeometry(ptC_1, -vecx, -vecy, handle_W, handle_w));
        }            
        }


        /// <summary>
        /// Builds a closed L shape at the corner point, with arms W long and w thick that run along
        /// vx and vy. The caller passes directions that point into the frame.
        /// </summary>
        private StreamGeometry GetCorderHandleGeometry(Point point, Vector vx, Vector vy, double W, double w) {
            var geometry = new StreamGeometry();
            using (var ctx = geometry.Open()) {
                ctx.BeginFigure(point, true, true);
                ctx.LineTo(point + vx * W, true, false);
                ctx.LineTo(point + vx * W + vy * w, true, false);
                ctx.LineTo(point + vx * w + vy * w, true, false);
                ctx.LineTo(point + vx * w + vy * W, true, false);
                ctx.LineTo(point + vy * W, true, false);
            }
            return geometry;
        }

        /// <summary>
        /// Builds a closed bar W long, centered on the point along vx, that extends w along vy; the
        /// callers pass a vy that points into the frame.
        /// </summary>
        private StreamGeometry GetSideHandleGeometry(Point point, Vector vx, Vector vy, double W, double w)
        {
            var geometry = new StreamGeometry();
            using (var ctx = geometry.Open())
            {
                ctx.BeginFigure(point + vx * W*.5, true, true);
                ctx.LineTo(point + vx * W*.5 + vy * w, true, false);
                ctx.LineTo(point - vx*W*.5 + vy * w, true, false);
                ctx.LineTo(point - vx*W*.5, true, false);
            }
            return geometry;
        }
    
    
    }
}
