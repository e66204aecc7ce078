/*
 * Outlines every selected scene element on the artboard, drawing the primary selection with a
 * thicker pen. Each selection change first detaches weak property listeners from the previously
 * selected elements. It then copies the new selection and primary element, attaches listeners for
 * size, render transform and geometry properties, and redraws. Any of those property changes later
 * arrives through ReceiveWeakEvent and redraws the overlay, so outlines follow elements as they
 * are resized, moved or reshaped.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

using System;
using System.Collections.Generic;
using System.ComponentModel;

using Telranix.DesignSurface;
using Telranix.DesignSurface.Commands;
using Telranix.Documents;
using Telranix.AldeTro.DesignSurface.Tools;
using Telranix.AldeTro.DesignSurface.ViewModels;
using Telranix.AldeTro.DesignSurface.Views;

using Telranix.Core;

using Size=System.Windows.Size;

namespace Telranix.AldeTro.DesignSurface.Adorners
{
    public class SelectionAdorner : Adorner, IWeakEventListener
    {
        private PrintView _view;
        private PrintViewModel _viewModel;

        private SceneElement _primarySelection = null;
        private List<SceneElement> _selection = new List<SceneElement>();
        public SelectionAdorner(PrintView view, UIElement adornedElement)
            : base(adornedElement)
        {
            // Hit testing is off so the overlay never takes mouse input from the artboard.
            IsHitTestVisible = false;

            _view = view;

            _viewModel = _view.ViewModel;
            _viewModel.SelectionChanged += ElementSelectionSet_Changed;
        }

        private void ElementSelectionSet_Changed(object sender, EventArgs e)
        {
            // Listeners must be removed from the old elements before _selection is replaced, or
            // those elements would keep invalidating this adorner; each loop casts every selected
            // item to Base2DElement.
            foreach (Base2DElement element in _selection)
            {
                PropertyChangedEventManager.RemoveListener(element, this, "Width");
                PropertyChangedEventManager.RemoveListener(element, this, "Height");
                PropertyChangedEventManager.RemoveListener(element, this, "RenderTransform");
                PropertyChangedEventManager.RemoveListener(element, this, "RenderTransformOrigin");

                // Geometry listeners depend on type, RenderedGeometry only for shapes and
                // PathGeometry only for paths, mirroring the add loop below.
                if (element is ShapeElement) PropertyChangedEventManager.RemoveListener(element, this, "RenderedGeometry");

                if (element is PathElement) PropertyChangedEventManager.RemoveListener(element, this, "PathGeometry");
            }

            _selection.Clear();
            _selection.AddRange(_viewModel.ElementSelectionSet.Selection);

            _primarySelection = _viewModel.ElementSelectionSet.PrimarySelection;

            foreach (Base2DElement element in _selection)
            {
                PropertyChangedEventManager.AddListener(element, this, "Width");
                PropertyChangedEventManager.AddListener(element, this, "Height");
                PropertyChangedEventManager.AddListener(element, this, "RenderTransform");
                PropertyChangedEventManager.AddListener(element, this, "RenderTransformOrigin");

                if (element is ShapeElement) PropertyChangedEventManager.AddListener(element, this, "RenderedGeometry");

                if (element is PathElement) PropertyChangedEventManager.AddListener(element, this, "PathGeometry");
            }

            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext dc)
        {
            // Dividing by zoom keeps outlines 1 screen pixel wide, or 2 for the primary selection,
            // at any zoom.
            double dsx = 1 / _view.Artboard.Zoom;
            Pen pen = new Pen(new SolidColorBrush(Color.FromArgb(255, 51, 153, 255)), 1 / _view.Artboard.Zoom) { LineJoin = PenLineJoin.Round };
            Pen pen2 = new Pen(new SolidColorBrush(Color.FromArgb(255, 51, 153, 255)), 2 / _view.Artboard.Zoom) { LineJoin = PenLineJoin.Round };

            foreach (Base2DElement element in _selection)
            {
                // Disposed elements still in the cached list are skipped rather than drawn.
                if (!element.IsDisposed)
                {
                    Pen p = element == _primarySelection ? pen2 : pen;

                    var rendertransform = element.GetEffectiveRenderTransform();

                    // A shape is outlined by its rendered geometry under the element's render
                    // transform, and the primary shape also gets its bounds rectangle; every other
                    // element only shows its transformed bounds.
                    if (element is ShapeElement)
                    {
                        dc.DrawGeometry(null, p, 
                            GeometryHelper.TransformGeometry(((ShapeElement)element).RenderedGeometry, new MatrixTransform(rendertransform))
                            );

                        if (element == _primarySelection)
                        {
                            dc.DrawGeometry(null, p,
                                GeometryHelper.TransformGeometry(new RectangleGeometry(element.GetBounds()), new MatrixTransform(rendertransform))
                            );
                        }
                    }
                    else
                    {
                        dc.DrawGeometry(null, p,
                            GeometryHelper.TransformGeometry(new RectangleGeometry(element.GetBounds()), new MatrixTransform(rendertransform))
                            );
                    }
                }
            }
        }

        #region IWeakEventListener Members

        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            // A change to any watched property of any watched element only triggers a redraw;
            // returning true marks the event handled.
            InvalidateVisual();
            return true;
        }

        #endregion
    }
}
