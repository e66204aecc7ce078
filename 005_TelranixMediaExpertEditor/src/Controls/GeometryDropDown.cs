/*
 * A WPF drop-down control, drawn by its default theme style, that exposes a geometry's size,
 * hardness, brushes and scale as bindable properties. Opening it takes subtree mouse capture and
 * closing it releases capture. Presses outside the control, or capture moving to another element,
 * close it. While the size is locked, a change to the width or height adds the same amount to the
 * other. A shared flag stops that mirroring from bouncing back.
 */
namespace Telranix.MediaExpert.Editor.Controls
{
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using System.Windows.Media;

	public sealed class GeometryDropDown : Control
	{
		/// <summary>
		/// Set just before one size callback writes the other dimension, so that the second
		/// callback clears it and returns instead of writing back again.
		/// </summary>
		private bool _isInternalSizeUpdate;

		public static readonly DependencyProperty EditorContextProperty = 
			DependencyProperty.Register("EditorContext", 
										typeof(EditorContext), 
										typeof(GeometryDropDown), new UIPropertyMetadata());

		public static readonly DependencyProperty FillProperty = DependencyProperty.Register("Fill", 
																							 typeof(Brush),
																							 typeof(GeometryDropDown),
																							 new UIPropertyMetadata(Brushes.Black));		
		
		public static readonly DependencyProperty GeometryDataSourceProperty = 
			DependencyProperty.Register("GeometryDataSource",
										typeof(GeometryDataSource), 
										typeof(GeometryDropDown),
										new UIPropertyMetadata());
		
		/// <summary>
		/// The width and height default to 50 and bind two-way by default, so edits made in the
		/// template flow back to the bound source.
		/// </summary>
		public static readonly DependencyProperty GeometryHeightProperty =
			DependencyProperty.Register("GeometryHeight",
				typeof(double),
				typeof(GeometryDropDown),
				new FrameworkPropertyMetadata(50d,
					FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
					HandleGeometryHeightChanged));

		public static readonly DependencyProperty GeometryWidthProperty =
			DependencyProperty.Register("GeometryWidth",
				typeof(double),
				typeof(GeometryDropDown),
				new FrameworkPropertyMetadata(50d,
					FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
					HandleGeometryWidthChanged));
		
		public static readonly DependencyProperty HardnessProperty = 
			DependencyProperty.Register("Hardness", 
										typeof(double), 
										typeof(GeometryDropDown), 
										new FrameworkPropertyMetadata(1d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

		public static readonly DependencyProperty IsHardnessVisibleProperty = DependencyProperty.Register("IsHardnessVisible", 
																										  typeof(bool),
																										  typeof(GeometryDropDown),
																										  new UIPropertyMetadata());

		/// <summary>
		/// Changing this is what takes or releases mouse capture (see OnIsOpenedChanged), so
		/// setting it to false is enough to close the drop-down.
		/// </summary>
		public static readonly DependencyProperty IsOpenedProperty =
			DependencyProperty.Register("IsOpened",
				typeof(bool),
				typeof(GeometryDropDown),
				new FrameworkPropertyMetadata(false,
					FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
					OnIsOpenedChanged));

		/// <summary>
		/// Defaults to true, so a new control mirrors width and height changes once it is loaded.
		/// </summary>
		public static readonly DependencyProperty IsSizeLockedProperty = DependencyProperty.Register("IsSizeLocked", typeof(bool),
			typeof(GeometryDropDown), 
			new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));


		public static readonly DependencyProperty IsSizeControlVisibleProperty = 
			DependencyProperty.Register("IsSizeControlVisible", 
										typeof(bool), 
										typeof(GeometryDropDown), 
										new UIPropertyMetadata(true));

		public static readonly DependencyProperty RenderedGeometryProperty = 
			DependencyProperty.Register("RenderedGeometry", 
										typeof(Geometry),
										typeof(GeometryDropDown), 
										new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, HandleGeometryChanged));

		

		public static readonly DependencyProperty ScaleFactorProperty = 
			DependencyProperty.Register("ScaleFactor",
										typeof(double), 
										typeof(GeometryDropDown),
										new UIPropertyMetadata(1d));

		public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register("Stroke", 
																							   typeof(Brush), 
																							   typeof(GeometryDropDown),																							   
																							   new UIPropertyMetadata(Brushes.White));
		
		public static readonly DependencyProperty StrokeThicknessProperty = 
			DependencyProperty.Register("StrokeThickness",
										typeof(double),
										typeof(GeometryDropDown), 
										new UIPropertyMetadata(1d));

		/// <summary>
		/// The style-key override makes WPF look up this control's template in a theme style keyed
		/// by its own type.
		/// </summary>
		static GeometryDropDown()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(GeometryDropDown), new FrameworkPropertyMetadata(typeof(GeometryDropDown)));
			// The trailing true registers the handlers with handledEventsToo, so they still run
			// after a child element has marked the mouse event handled.
			EventManager.RegisterClassHandler(typeof(GeometryDropDown), Mouse.MouseDownEvent, new MouseButtonEventHandler(OnMouseButtonDown), true);
			EventManager.RegisterClassHandler(typeof(GeometryDropDown), Mouse.LostMouseCaptureEvent, new MouseEventHandler(OnLostMouseCapture), true);
		}

		#region Event Handlers

		private static void OnLostMouseCapture(object sender, MouseEventArgs e)
		{
			var geometryControl = (GeometryDropDown)sender;
			// Capture is still inside the control's subtree, for example after passing to a child,
			// so the drop-down stays as it is.
			if (geometryControl.IsMouseCaptureWithin)
			{
				return;
			}

			if (!geometryControl.IsOpened)
			{
				return;
			}
			// If nothing holds capture, the control takes it back so it stays open. If another
			// element has taken capture, the drop-down closes.
			if (Mouse.Captured == null)
			{
				Mouse.Capture(geometryControl, CaptureMode.SubTree);
			}
			else
			{
				geometryControl.IsOpened = false;
			}

			e.Handled = true;
		}

		private static void OnMouseButtonDown(object sender, MouseButtonEventArgs e)
		{
			var geometryDropDown = (GeometryDropDown)sender;

			// Every mouse press reaching the control is marked handled, and the control takes
			// keyboard focus if nothing inside it already has focus.
			e.Handled = true;
			if (!geometryDropDown.IsKeyboardFocusWithin)
			{
				geometryDropDown.Focus();
			}

			// Under subtree capture, a press outside the control is delivered to the control
			// itself as its original source. A press on one of its children has that child as its
			// source, so only outside presses close the drop-down.
			if (Mouse.Captured == geometryDropDown && e.OriginalSource == geometryDropDown)
			{
				geometryDropDown.IsOpened = false;
			}
		}

		/// <summary>
		/// Gets or sets the editor context.
		/// </summary>
		/// <value>The editor context.</value>
		public EditorContext EditorContext
		{
			get { return (EditorContext)GetValue(EditorContextProperty); }
			set { SetValue(EditorContextProperty, value); }
		}

		public Brush Fill
		{
			get { return (Brush)GetValue(FillProperty); }
			set { SetValue(FillProperty, value); }
		}

		/// <summary>
		/// Gets or sets the geometry data source.
		/// </summary>
		/// <value>The geometry data source.</value>		
		public GeometryDataSource GeometryDataSource
		{
			get { return (GeometryDataSource)GetValue(GeometryDataSourceProperty); }
			set { SetValue(GeometryDataSourceProperty, value); }
		}
		
		public double GeometryHeight
		{
			get { return (double)GetValue(GeometryHeightProperty); }
			set { SetValue(GeometryHeightProperty, value); }
		}

		/// <summary>
		/// Handles the geometry height changed.
		/// </summary>
		/// <param name="d">The d.</param>
		/// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
		private static void HandleGeometryHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Mirrors a height change onto the width, adding the same amount rather than scaling.
			// For example, height 50 to 60 with width 80 sets width to 90.
			var s = (GeometryDropDown)d;

			if (!s.IsSizeLocked)
			{
				return;
			}

			// Before Loaded, changes such as initial binding values are applied without touching
			// the other dimension.
			if (!s.IsLoaded)
			{
				return;
			}

			// This change was made by the width callback, so the flag is consumed here and nothing
			// is written back.
			if (s._isInternalSizeUpdate)
			{
				s._isInternalSizeUpdate = false;
				return;
			}
			
			// The flag must be set before GeometryWidth is assigned, because that assignment runs
			// HandleGeometryWidthChanged synchronously.
			s._isInternalSizeUpdate = true;
			
			var oldValue = (double)e.OldValue;
			var newValue = (double)e.NewValue;
			var deltaHeight = newValue - oldValue;
			var previousWidth = s.GeometryWidth;
			var newWidth = previousWidth + deltaHeight;
			s.GeometryWidth = newWidth;
		}
		
		public double GeometryWidth
		{
			get { return (double)GetValue(GeometryWidthProperty); }
			set { SetValue(GeometryWidthProperty, value); }
		}

		/// <summary>
		/// Handles the geometry width changed.
		/// </summary>
		/// <param name="d">The d.</param>
		/// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
		private static void HandleGeometryWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Mirrors a width change onto the height by the same amount. For example, width 50 to
			// 45 with height 50 sets height to 45.
			var s = (GeometryDropDown)d;

			if (!s.IsSizeLocked)
			{
				return;
			}

			if (!s.IsLoaded)
			{
				return;
			}

			// This change came from the height callback, so the flag is cleared and the chain
			// stops here.
			if (s._isInternalSizeUpdate)
			{
				s._isInternalSizeUpdate = false;
				return;
			}
			
			s._isInternalSizeUpdate = true;
			
			// A width change of 10 moves the height by exactly 10. A difference between the two
			// dimensions is kept, not their ratio.
			var oldValue = (double)e.OldValue;
			var newValue = (double)e.NewValue;
			var deltaWidth = newValue - oldValue;
			var previousHeight = s.GeometryHeight;
			var newHeight = previousHeight + deltaWidth;
			s.GeometryHeight = newHeight;
		}

		/// <summary>
		/// Gets or sets the quality of the edge.
		/// </summary>
		public double Hardness
		{
			get { return (double)GetValue(HardnessProperty); }
			set { SetValue(HardnessProperty, value); }
		}

		/// <summary>
		/// Gets a value indicating whether this instance of GeometryDropDown control has hardness control visible as part of its template.
		/// </summary>
		/// <value>
		///   <c>true</c> if this instance is hardness visible; otherwise, <c>false</c>.
		/// </value>
		public bool IsHardnessVisible
		{
			get { return (bool)GetValue(IsHardnessVisibleProperty); }
			set { SetValue(IsHardnessVisibleProperty, value); }
		}

		/// <summary>
		/// Gets a value indicating whether the drop-down is opened.
		/// </summary>
		/// <value>
		///   <c>true</c> if this instance is opened; otherwise, <c>false</c>.
		/// </value>
		public bool IsOpened
		{
			get { return (bool)GetValue(IsOpenedProperty); }
			set { SetValue(IsOpenedProperty, value); }
		}

		/// <summary>
		/// Ties capture to the open state: opening captures the mouse for the whole subtree, and
		/// closing releases capture only if this control itself holds it.
		/// </summary>
		private static void OnIsOpenedChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			var oldVal = (bool)e.OldValue;
			var newVal = (bool)e.NewValue;

			if (oldVal == newVal)
			{
				return;
			}

			var source = (GeometryDropDown)o;

			// SubTree mode lets child elements in the template still receive input while the
			// control keeps capture. That is what lets OnLostMouseCapture tell inner capture moves
			// from outside ones.
			if (newVal)
			{
				Mouse.Capture(source, CaptureMode.SubTree);
			}
			else
			{
				// The release raises LostMouseCapture. OnLostMouseCapture then returns early,
				// because IsOpened is already false.
				if (source.IsMouseCaptured)
				{
					source.ReleaseMouseCapture();
				}
			}
		}

		public bool IsSizeLocked
		{
			get { return (bool)GetValue(IsSizeLockedProperty); }
			set { SetValue(IsSizeLockedProperty, value); }
		}
		
		public bool IsSizeControlVisible
		{
			get { return (bool)GetValue(IsSizeControlVisibleProperty); }
			set { SetValue(IsSizeControlVisibleProperty, value); }
		}
		
		public Geometry RenderedGeometry
		{
			get { return (Geometry)GetValue(RenderedGeometryProperty); }
			set { SetValue(RenderedGeometryProperty, value); }
		}

		private static void HandleGeometryChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{

		}
		
		public double ScaleFactor
		{
			get { return (double)GetValue(ScaleFactorProperty); }
			set { SetValue(ScaleFactorProperty, value); }
		}
		
		/// <summary>
		/// The outline brush defaults to white and the fill brush defaults to black, so the default
		/// outline contrasts with the default fill.
		/// </summary>
		public Brush Stroke
		{
			get { return (Brush)GetValue(StrokeProperty); }
			set { SetValue(StrokeProperty, value); }
		}
		
		/// <summary>
		/// Defaults to 1. Like ScaleFactor and the brushes, it is one-way by default, unlike the
		/// size, hardness and open-state properties.
		/// </summary>
		public double StrokeThickness
		{
			get { return (double)GetValue(StrokeThicknessProperty); }
			set { SetValue(StrokeThicknessProperty, value); }
		}

		#endregion
	}	
}
