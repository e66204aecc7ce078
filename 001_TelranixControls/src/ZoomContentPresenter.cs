using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.ComponentModel;

namespace Telranix.Controls
{
    #region ZoomContentPresenter
    /// <summary>
    /// A content presenter with zoom support
    /// </summary>
    public sealed class ZoomContentPresenter : ContentPresenter, IZoomInfo
    {
        #region Members

        /// <summary>
        /// The default zoom values
        /// </summary>
        public static readonly double[] ZoomFactors = new double[] { 0.125, 0.25, 1 / 3.0, 0.5, 2 / 3.0, 1, 1.5, 2, 4, 8 };

        private bool _fit = true;
        private bool _center = true;

        /// <summary>
        /// Gets the extent height.
        /// </summary>
        public double ExtentHeight
        { 
			get
			{
				if  ( !IsScrollClient )
					return 0.0;
				return EnsureScrollData()._extent.Height;
			}
		}

        /// <summary>
        /// Gets the extent width.
        /// </summary>
        public double ExtentWidth
        {
			get
			{
				if  ( !IsScrollClient )
					return 0.0;
				return EnsureScrollData()._extent.Width;
			}
		}

        private ZoomContentPresenter.ZoomData _zoomData;

        private IZoomInfo _zoomInfo;

        /// <summary>
        /// Gets the horizontal offset.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double HorizontalOffset
        {

			get
			{
				if  ( !IsScrollClient )
					return 0.0;
				return EnsureScrollData()._computedOffset.X;
			}
		}

        /// <summary>
        /// Gets a value indicating whether this instance is scroll client.
        /// </summary>
        /// <value><c>true</c> if this instance is scroll client; otherwise, <c>false</c>.</value>
        private bool IsScrollClient
        {
            // The presenter is the scroll client only when HookupScrollingComponents found no
            // IZoomInfo in its content and fell back to itself.
            get { return _zoomInfo == this; }
        }

        /// <summary>
        /// Gets or sets the zoom owner.
        /// </summary>
        /// <value>The zoom owner.</value>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ZoomViewer ZoomOwner
        {

			get
			{
				if  ( !IsScrollClient )
					return null;
				return _zoomData._zoomOwner;
			}
			set
			{
				if  ( IsScrollClient )
					_zoomData._zoomOwner = value;
			}
		}

        /// <summary>
        /// Gets the vertical offset.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double VerticalOffset
        {

			get
			{
				if  ( !IsScrollClient )
					return 0.0;
				return EnsureScrollData()._computedOffset.Y;
			}
		}

        /// <summary>
        /// Gets the zoom.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double Zoom
        {

			get
			{
				if  ( !IsScrollClient )
					return 1.0;
				return EnsureScrollData()._computedZoom;
			}
		}

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Fit
        {

			get
			{
				if  ( !IsScrollClient )
					return false;
				return _fit;
			}
		}

        private Rect _fitRegion = Rect.Empty;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Rect FitRegion
        {

			get
			{
				if  ( !IsScrollClient )
					return Rect.Empty;
				return _fitRegion;
			}
			set { _fitRegion = value; }
		}

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Center
        {

			get
			{
				if  ( !IsScrollClient )
					return false;
				return _center;
			}
		}

        /// <summary>
        /// Gets the viewport height.
        /// </summary>
        public double ViewportHeight
        {
			get
			{
				if  ( !IsScrollClient )
					return 0.0;
				return EnsureScrollData()._viewport.Height;
			}
		}

        /// <summary>
        /// Gets the viewport width.
        /// </summary>
        public double ViewportWidth
        {
			get
			{
				if  ( !IsScrollClient )
					return 0.0;
				return EnsureScrollData()._viewport.Width;
			}
		}
        #endregion

        // Arrange the control
        #region Protected Functions

        /// <summary>
        /// Customized arrange to be able to apply the zoom.
        /// </summary>
        /// <param name="arrangeSize">Size of the arrange.</param>
        /// <returns></returns>
        protected override Size ArrangeOverride(Size arrangeSize)
        {

            // When fitting or centring, the view is recomputed before VerifyScrollData so the
            // coerced offset and zoom used below are current.
            int children = VisualChildrenCount;

            if (IsScrollClient)
            { 
                if (_fit)
                {
                    ZoomToFit();
                }
                else if (_center)
                {
                    ZoomToCenter();
                }

                VerifyScrollData(arrangeSize, _zoomData._extent);
            }

            if (children > 0)
            {
                UIElement element = GetVisualChild(0) as UIElement;

                if (element != null)
                {
                    // Get the desired size for the child element.
                    Rect rect = new Rect(element.DesiredSize);

                    element.Arrange(rect);
 
					// The child's point at HorizontalOffset/VerticalOffset (in zoomed units) lands
					// at the viewport centre. Example: offset (200,100), zoom 2, viewport 400x300
					// puts child point (100,50) at (200,150).
					Matrix m = new Matrix();
					m.Scale(Zoom,Zoom);
					m.Translate(-HorizontalOffset,-VerticalOffset);
					m.Translate(ViewportWidth * 0.5, ViewportHeight * 0.5);

					element.RenderTransform = new MatrixTransform(m);
				}
            }

            return arrangeSize;
        }

		#endregion

        #region Internal Functions

        // Used for delta
        internal static double CoerceOffset(double offset, double extent, double viewport)
        {
			return offset;
        }


        // Used for delta
        internal static double CoerceZoom(double zoom)
        {
			// Keeps zoom within the first and last ZoomFactors entries, 0.125 to 8.
			if  ( zoom > ZoomFactors[ZoomFactors.Length - 1] )
				zoom = ZoomFactors[ZoomFactors.Length - 1];
			if  ( zoom < ZoomFactors[0] )
				zoom = ZoomFactors[0];

			return zoom;
        }


        // Used for delta
        private bool CoerceOffsets()
        {
            Vector offset = new Vector(CoerceOffset(_zoomData._offset.X, 
                                                 _zoomData._extent.Width,
                                                 _zoomData._viewport.Width), 
                                    CoerceOffset(_zoomData._offset.Y, 
                                                 _zoomData._extent.Height,
                                                 _zoomData._viewport.Height)); 

            // Returns true when nothing moved, so VerifyScrollData can skip notifying the owner.
            Boolean unchanged = DoubleUtil.AreClose(_zoomData._computedOffset , offset);
            _zoomData._computedOffset = offset;
			
            return unchanged;
        }

        private bool CoerceZoom()
        {
			double zoom = CoerceZoom(_zoomData._zoom);
            Boolean unchanged = DoubleUtil.AreClose(_zoomData._computedZoom , zoom);
            _zoomData._computedZoom = zoom;

            return unchanged;
        }

        // Make sure we've got scroll data when we need it
        private ZoomData EnsureScrollData()
        {
            if ( _zoomData == null )
                _zoomData = new ZoomData();

            return _zoomData;
        }

        /// <summary>
        /// Gets the layout clip
        /// </summary>
        /// <param name="layoutSlotSize"></param>
        /// <returns></returns>
        protected override Geometry GetLayoutClip(Size layoutSlotSize)
        {
            Rect rect = new Rect(RenderSize);

            // The clip is widened by the owner's padding so zoomed content is also drawn inside
            // the padding area.
            if (ZoomOwner != null)
            {
                rect.X -= ZoomOwner.Padding.Left;
                rect.Width += ZoomOwner.Padding.Left + ZoomOwner.Padding.Right;
                rect.Y -= ZoomOwner.Padding.Top;
                rect.Height += ZoomOwner.Padding.Top + ZoomOwner.Padding.Bottom;
            }

            return new RectangleGeometry(rect);
        }

        // Hookup the scrolling components
        internal void HookupScrollingComponents()
        {
            // If the templated parent is not a zoom viewer, then we are used 
            // outside of a scroll viewer - in which case that'll manage the scrolling properties.
            ZoomViewer zoomOwner = TemplatedParent as ZoomViewer;

            if (zoomOwner != null)
            {
                // We are templated inside of a ZoomViewer - wire up the scroll info
                IZoomInfo zoomInfo = null;

                // Use the Content as the scrolling info
                zoomInfo = Content as IZoomInfo;

                // Falls back to the first visual child of an ItemsPresenter content, after
                // applying its template so that child exists.
                if (zoomInfo == null)
                {

                    // See if the impl is inside of Content (e.g., Content is grid, and it
                    // holds an IScrollInfo)
                    ItemsPresenter itemsPresenter = Content as ItemsPresenter;

                    if (itemsPresenter != null)
                    {
                        itemsPresenter.ApplyTemplate();

                        if (VisualTreeHelper.GetChildrenCount(itemsPresenter) > 0)
                        {
                            zoomInfo = VisualTreeHelper.GetChild(itemsPresenter, 0) as IZoomInfo;
                        }
                    }
                }

                if (zoomInfo == null)
                {
                    // We can't find an IScrollInfo, so use _scrollData instead
                    zoomInfo = this;
                    EnsureScrollData();
                }

                // Before switching to a different zoom info, detach the old one. When this
                // presenter was the client, its ZoomData is dropped so the new info does not
                // inherit stale offsets.
                if (zoomInfo != _zoomInfo && _zoomInfo != null)
                {
                    // previous _zoomInfo still needs to be cleaned up
                    // Note that if (_zoomInfo != null), then by the transitive property,
                    // (_zoomData != null)

                    if (IsScrollClient)
                    {
                        // We are giving _scrollData to the new _scrollInfo.  Null it out,
                        // or we'll reset the new _scrollInfo to 0 (in case it had been tracking
                        // us)
                        _zoomData = null;
                    }
                    else
                        _zoomInfo.ZoomOwner = null;   // this might trigger an InvalidateMeasure
                }

                // Wire both directions, so the new info knows its owner and the owner knows its
                // scroll info.
                if (zoomInfo != null)
                {
                    _zoomInfo = zoomInfo;
                    zoomInfo.ZoomOwner = zoomOwner;
                    zoomOwner.ScrollInfo = zoomInfo;
                }
            }
            else if (_zoomInfo != null)
            {
                // Reset when no owner
                if (_zoomInfo.ZoomOwner != null)
                    _zoomInfo.ZoomOwner.ScrollInfo = null;
                _zoomInfo.ZoomOwner = null;
                _zoomInfo = null;
                _zoomData = null;
            }
        }

        /// <summary>
        /// Customized measure to be able to apply the zoom.
        /// </summary>
        /// <param name="constraint">The constraint.</param>
        /// <returns></returns>
        protected override Size MeasureOverride(Size constraint)
        {
            Size measuredSize = new Size();
            int children = VisualChildrenCount;

            if (children > 0)
            {
                // As scroll client the child is measured with infinite space, so its desired size
                // becomes the full unzoomed extent.
                if  ( !IsScrollClient )
				{
					measuredSize = base.MeasureOverride(constraint);
				}
                else
                {
                    Size newSize = constraint;
                    newSize.Width = Double.PositiveInfinity;
                    newSize.Height = Double.PositiveInfinity;
                    measuredSize = base.MeasureOverride(newSize);
                }
            }

            if (IsScrollClient)
                VerifyScrollData(constraint, measuredSize);

			// The reported size never exceeds the constraint, even when the extent is larger.
			measuredSize.Width = Math.Min(constraint.Width,measuredSize.Width);
			measuredSize.Height = Math.Min(constraint.Height,measuredSize.Height);

            return measuredSize;
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            HookupScrollingComponents();
        }

        #endregion

        #region IZoomInfo Members

        /// <summary>
        /// Sets the horizontal offset.
        /// </summary>
        /// <param name="offset">The offset.</param>
        public void SetHorizontalOffset(double offset)
        {
            if  ( IsScrollClient )
            {
				// Any explicit offset or zoom change ends fit and centre modes, so the next
				// arrange does not override it.
				double val = ValidateInputOffset(offset,"HorizontalOffset");
				if  ( !DoubleUtil.AreClose(EnsureScrollData()._offset.X,val)  )
				{
					_zoomData._offset.X = val;
					InvalidateArrange();

					_fit = false;
					_center = false;
				}
			}
        }

        /// <summary>
        /// Sets the vertical offset.
        /// </summary>
        /// <param name="offset">The offset.</param>
        public void SetVerticalOffset(double offset)
        {
            if  ( IsScrollClient )
            {
				double val = ValidateInputOffset(offset,"VerticalOffset");

				if  ( !DoubleUtil.AreClose(EnsureScrollData()._offset.Y,val) )
				{
					_zoomData._offset.Y = val;
					InvalidateArrange();

					_fit = false;
					_center = false;
				}
			}
        }

        /// <summary>
        /// Sets the zoom.
        /// </summary>
        /// <param name="zoom">The zoom.</param>
        public void SetZoom(double zoom)
        {
            if ( IsScrollClient )
            {
				double val = ValidateInputZoom(zoom, "Zoom");

				if ( !DoubleUtil.AreClose(EnsureScrollData()._zoom,val) )
				{
					_zoomData._zoom = val;
					InvalidateArrange();

					_fit = false;
					_center = false;
				}
			}
        }


        private Thickness _viewportMargin;
        
        /// <summary>
        /// Gets or sets the viewport margin.
        /// </summary>
        /// <value>The viewport margin.</value>
        public Thickness ViewportMargin { get { return _viewportMargin; } set { _viewportMargin = value; } }

        #endregion


        // Handle zoom
        #region ZoomToFit
        /// <summary>
        /// Zooms this control to show all of it's content
        /// </summary>
        public void ZoomToFit()
        {
            // This needs a measured viewport. With a zero viewport only the mode flag is set, and
            // the fit is applied on a later arrange.
            if (ViewportWidth > 0 && ViewportHeight > 0)
            {
                Thickness margin = new Thickness();

                if (_fitRegion.IsEmpty)
                {
                    // The zoom that fits both axes is the smaller ratio. Example: viewport 400x300
                    // over extent 800x300 gives min(0.5, 1) = 0.5.
                    double xZoom = (ViewportWidth - margin.Left - margin.Right) / ExtentWidth;
                    double yZoom = (ViewportHeight - margin.Top - margin.Bottom) / ExtentHeight;
                    double zoom = Math.Min(xZoom, yZoom);

                    // clamp to zoom factors
                    zoom = Math.Max(ZoomFactors[0], Math.Min(ZoomFactors[ZoomFactors.Length - 1], zoom));

                    ZoomToCenter(new Point(ExtentWidth * 0.5, ExtentHeight * 0.5), zoom);
                }
                else
                {
                    double xZoom = (ViewportWidth - margin.Left - margin.Right) / _fitRegion.Width;
                    double yZoom = (ViewportHeight - margin.Top - margin.Bottom) / _fitRegion.Height;
                    double zoom = Math.Min(xZoom, yZoom);

                    // clamp to zoom factors
                    zoom = Math.Max(ZoomFactors[0], Math.Min(ZoomFactors[ZoomFactors.Length - 1], zoom));

                    ZoomToCenter(new Point(_fitRegion.X + _fitRegion.Width * 0.5,
                                                     _fitRegion.Y + _fitRegion.Height * 0.5), zoom);
                }
            }

            // Fit stays active, so each arrange refits until an offset or zoom is set explicitly.
            _fit = true;
            _center = false;
        }
        #endregion

        #region ZoomToCenter

        /// <summary>
        /// Zooms to center to the specified max size.
        /// </summary>
        /// <param name="maxSize">The max size.</param>
        public void ZoomToCenter(Size maxSize)
        {
            if (ViewportWidth > 0 && ViewportHeight > 0)
            {
                Thickness margin = new Thickness();
                double xZoom = (ViewportWidth - margin.Left - margin.Right)/maxSize.Width;
                double yZoom = (ViewportHeight - margin.Top - margin.Bottom)/maxSize.Height;
                double zoom = Math.Min(xZoom, yZoom);

                // clamp to zoom factors
                zoom = Math.Max(ZoomFactors[0], Math.Min(ZoomFactors[ZoomFactors.Length - 1], zoom));

                ZoomToCenter(new Point(ExtentWidth*0.5, ExtentHeight*0.5), zoom);
            }

            _center = true;
            _fit = false;
        }

        public void ZoomToCenter()
        {
            if (ViewportWidth > 0 && ViewportHeight > 0)
            {
                ZoomToCenter(new Point(ExtentWidth * 0.5, ExtentHeight * 0.5), Zoom);
            }

            _center = true;
            _fit = false;
        }

        public void ZoomToCenter(Point center, double zoom)
        {
            int children = VisualChildrenCount;

            if (children > 0)
            {
                UIElement element = GetVisualChild(0) as UIElement;

                if (element != null)
                {
                    // Offsets are in zoomed units, so the centre point is scaled by the zoom.
                    // Example: centre (100,50) at zoom 2 gives offset (200,100).
                    SetView(new Point(center.X * zoom, center.Y * zoom), zoom);
                }
            }
        }

        #endregion

        #region ZoomIn/ZoomOut

        /// <summary>
        /// Zooms in.
        /// </summary>
        /// <param name="center">The center.</param>
        public void ZoomIn(Point center)
        {
            // This steps to the next larger factor. Example: zoom 1.2 goes to 1.5, and exactly 1
            // also goes to 1.5.
            if (Zoom < ZoomFactors[ZoomFactors.Length - 1])
            {
                int i = 0;
                while (Zoom >= ZoomFactors[i + 1])
                {
                    i++;
                }

                ZoomToCenter(center, ZoomFactors[i + 1]);
            }
        }

        /// <summary>
        /// Zooms out.
        /// </summary>
        /// <param name="center">The center.</param>
        public void ZoomOut(Point center)
        {
            // This steps to the next smaller factor. Example: zoom 1.2 goes to 1, and exactly 1
            // goes to 2/3.
            if (Zoom > ZoomFactors[0])
            {
                int i = 0;
                while (Zoom > ZoomFactors[i + 1])
                {
                    i++;
                }

                ZoomToCenter(center, ZoomFactors[i]);
            }
        }

        /// <summary>
        /// Zooms to rect.
        /// </summary>
        /// <param name="rect">The rect.</param>
        /// <param name="enlargeToFit">if set to <c>true</c> [enlarge to fit].</param>
        public void ZoomToRect(Rect rect, bool enlargeToFit)
        {
            double xZoom = ViewportWidth/rect.Width;
            double yZoom = ViewportHeight/rect.Height;
            // enlargeToFit uses the larger ratio, so the rect fills the viewport on one axis and
            // overflows on the other. Otherwise the whole rect stays visible.
            double newZoom = (enlargeToFit) ? Math.Max(xZoom, yZoom) : Math.Min(xZoom, yZoom);

            // clamp to zoom factors
            newZoom = Math.Max(ZoomFactors[0], Math.Min(ZoomFactors[ZoomFactors.Length - 1], newZoom));

            ZoomToCenter(new Point(rect.X + rect.Width * 0.5,
                                             rect.Y + rect.Height * 0.5), newZoom);
        }

        #endregion

        #region SetView

        /// <summary>
        /// Sets the view.
        /// </summary>
        /// <param name="offset">The offset.</param>
        /// <param name="zoom">The zoom.</param>
        public void SetView(Point offset, double zoom)
        {
            // Each setter clears fit and centre itself; they are cleared again here because the
            // setters do nothing when the value is unchanged.
            SetHorizontalOffset(offset.X);
            SetVerticalOffset(offset.Y);
            SetZoom(zoom);
            _fit = false;
            _center = false;

            InvalidateArrange();
        }
        #endregion
        

        internal static double ValidateInputOffset(double offset, string parameterName)
        {
			if (Double.IsNaN(offset))
				throw new ArgumentOutOfRangeException(parameterName);
			return offset;
        }


        internal static double ValidateInputZoom(double zoom, string parameterName)
        {
			if  ( Double.IsNaN(zoom ) )
				throw new ArgumentOutOfRangeException(parameterName);
			// NaN is rejected, and any other value is clamped into the ZoomFactors range rather
			// than refused.
			return Math.Max(ZoomFactors[0],Math.Min(ZoomFactors[ZoomFactors.Length - 1],zoom));
        }

        // Update all of the IScrollInfo's DP's to the new,correct values
        // This method does NOT do any coercing.  Coercing is done during arrange.
        private void VerifyScrollData(Size viewport, Size extent)
        {
            // viewport/extent can be infinity or NaN.  convert them into something reasonable
            Boolean unchanged = true;

            // An unbounded viewport takes the extent's size, so the fit ratios stay finite.
            if (double.IsInfinity(viewport.Width))
                viewport.Width = extent.Width;
            if (double.IsInfinity(viewport.Height))
                viewport.Height = extent.Height;

            unchanged = unchanged && DoubleUtil.AreClose(viewport, _zoomData._viewport);
            unchanged = unchanged && DoubleUtil.AreClose(extent, _zoomData._extent);
            _zoomData._viewport = viewport;
            _zoomData._extent = extent;

            // Also coerce the Offsets, so the get accessors return valid values immediately.
            unchanged = unchanged & CoerceOffsets() & CoerceZoom();

            // Tell the owning ScrollViewer that scrolling state has changed.
            if (!unchanged)
                ZoomOwner.InvalidateScrollInfo();
        }

        /// <summary>
        /// Class that holds all members about zooming
        /// Uses delegation rather than a derived class, because there are restrictions on overriding a dependency property
        /// </summary>
        private class ZoomData
        {
            internal Vector _computedOffset; //Actual value of the offset
            internal Size _extent;          //Size of the Extent

            internal Vector _offset;   //Value of the Offset
            internal double _zoom = 1.0;
            internal double _computedZoom;
            internal ZoomViewer _zoomOwner;  //ZoomViewer which owns the logical tree
            internal Size _viewport;        //Size of the Viewport
        }

        /// <summary>
        /// Does the mouse wheel.
        /// </summary>
        /// <param name="e">The <see cref="MouseWheelEventArgs"/> instance containing the event data.</param>
        public void DoMouseWheel(MouseWheelEventArgs e)
        {
            double factor = 1.0;

            // Each notch scales by 1.2, capped so the result stays within 1/8 to 8. Example: at
            // zoom 7 the factor is 8/7.
            if (e.Delta > 0)
                factor = Math.Min(1.2, 8.0/Zoom);
            else
                factor = Math.Max(1.0/1.2, (1.0/8.0)/Zoom);

            Point point = e.GetPosition(this);
            FrameworkElement child = Content as FrameworkElement;
            Point childPoint = e.GetPosition(child);

            if (child != null)
            {
                // Elements like adorners do not have right sizes, padding, ... so just clamp the delta against sizes
                childPoint.X = Math.Max(0, Math.Min(childPoint.X, child.ActualWidth));
                childPoint.Y = Math.Max(0, Math.Min(childPoint.Y, child.ActualHeight));
                point = child.TransformToVisual(this).Transform(childPoint);
            }

            // new zoom
            double newZoom = Zoom*factor;

            // new offset
            double newOffsetX = ViewportWidth*0.5 + childPoint.X*newZoom - point.X;
            double newOffsetY = ViewportHeight*0.5 + childPoint.Y*newZoom - point.Y;

            SetZoom(newZoom);
            SetHorizontalOffset(newOffsetX);
            SetVerticalOffset(newOffsetY);
        }
    }
    #endregion
}
