/*
 * Provides a numeric editor control whose Value is clamped to Minimum/Maximum and rounded to
 * MaxPrecision digits by a shared coercion callback. InputValue mirrors Value, and each one's
 * change callback copies into the other once the control is initialized. The Increase/Decrease
 * commands and a left-button drag both feed CalculateValue. It scales a step by the held modifier
 * key, adds it to an offset from a base value captured when the gesture started, snaps to
 * SmallChange and clamps. Typed text reaching a TextBox template part is filtered to parseable,
 * in-range numbers, with a beep on rejection.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Runtime.InteropServices;
using System.Windows.Media;
using System.Text.RegularExpressions;

namespace Telranix.Controls
{
	[TemplatePart(Name = PartEditorName, Type = typeof(FrameworkElement))]
	public class ValueEditor : Control
	{
	#region Constants

		/// <summary>
		/// The two minimum widths are summed in the static constructor into the default MinWidth,
		/// 12 + 16 = 28.
		/// </summary>
		private const int	DraggerMinimumWidth = 16;
		/// <summary>
		/// The pointer must move more than this distance from the press point before a drag starts;
		/// smaller moves leave the click as a focus click.
		/// </summary>
		private const double DragTolerance		= 2.0; // pixels
		private const string PartEditorName		= "PART_EDITOR";
		private const int	UpDownMinimumWidth	= 12;
		
	#endregion // Constants

	#region Data
		private Point  _dragStartPoint;
		private Point    _lastDragPoint;
		private bool       _isDragging = false;
		private bool      _isMouseDown = false;
		private FrameworkElement _partEditor;
		/// <summary>
		/// Base is the Value when a command or drag began; offset is the running sum of scaled
		/// steps. Recomputing from base + offset keeps rounding of each intermediate Value from
		/// piling up over a drag.
		/// </summary>
		private double   _valueChangeBase;
		private double    _valueChangeOffset;
		#endregion

	#region Constructors

		static ValueEditor()
		{
			// Class-level bindings route Increase/Decrease executed on any ValueEditor to the
			// static handlers, with the editor as sender.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ValueEditor), new FrameworkPropertyMetadata(typeof(ValueEditor)));
			CommandManager.RegisterClassCommandBinding(typeof(ValueEditor), new CommandBinding(ValueEditor.Increase, OnIncrease));
			CommandManager.RegisterClassCommandBinding(typeof(ValueEditor), new CommandBinding(ValueEditor.Decrease, OnDecrease));
			MinWidthProperty.OverrideMetadata(typeof(ValueEditor), new FrameworkPropertyMetadata((double)(UpDownMinimumWidth + DraggerMinimumWidth)));
		}

		public ValueEditor()
		{
		}

	#endregion // Constructors

	#region Properties

		public double InputValue
		{
			get
			{
				return (double)GetValue(InputValueProperty);
			}
			set
			{
				SetValue(InputValueProperty, value);
			}
		}

		public double DefaultChange
		{
			get
			{
				return (double)GetValue(DefaultChangeProperty);
			}
			set
			{
				SetValue( DefaultChangeProperty, value );
			}
		}

		public double LargeChange
		{
			get
			{
				return (double)GetValue(LargeChangeProperty);
			}
			set
			{
				SetValue( LargeChangeProperty, value );
			}
		}

		public double Maximum
		{
			get
			{
				return (double)GetValue(MaximumProperty);
			}
			set
			{
				SetValue( MaximumProperty, value );
			}
		}

		public int MaxPrecision
		{
			get
			{
				return (int)GetValue(MaxPrecisionProperty);
			}
			set
			{
				SetValue( MaxPrecisionProperty, value );
			}
		}

		public double Minimum
		{
			get
			{
				return (double)GetValue(MinimumProperty);
			}
			set
			{
				SetValue( MinimumProperty, value );
			}
		}

		public double SmallChange
		{
			get
			{
				return (double)GetValue(SmallChangeProperty);
			}
			set
			{
				SetValue( SmallChangeProperty, value );
			}
		}

		/// <summary>
		/// LengthConverter lets XAML give unit strings such as "1in"; "Auto" becomes NaN, which
		/// coercion passes through (Math.Min/Max return NaN) and CalculateValue then refuses to
		/// change.
		/// </summary>
		[TypeConverter(typeof(LengthConverter))]
		public double Value
		{
			get
			{
				return (double)GetValue(ValueProperty);
			}
			set
			{
				SetValue( ValueProperty, value );
			}
		}

		public Brush ValueBackground
		{
			get
			{
				return (Brush)GetValue(ValueBackgroundProperty);
			}
			set
			{
				SetValue( ValueBackgroundProperty, value );
			}
		}


		#endregion // Properties

	#region Commands

		public static RoutedCommand Increase	= new RoutedCommand("Increase", typeof(ValueEditor));
		public static RoutedCommand Decrease	= new RoutedCommand("Decrease", typeof(ValueEditor));

	#endregion // Commands

	#region Private Methods

        private void CalculateValue(double baseAmount)
        {
            // NaN or infinite Value is left as is, since any offset arithmetic would keep it
            // non-finite.
            if (double.IsNaN(Value) || double.IsInfinity(Value))
                return;

            // Ctrl takes precedence over Shift. Example: SmallChange 0.5, LargeChange 0.3,
            // MaxPrecision 0, Value 1, Shift held: 1 + 0.3 = 1.3, 1.3 / 0.5 = 2.6 rounds to 3,
            // times 0.5 gives 1.5.
            if ( ( Keyboard.Modifiers & ModifierKeys.Control ) != 0 )
                baseAmount *= this.SmallChange;
            else if ( ( Keyboard.Modifiers & ModifierKeys.Shift ) != 0 )
                baseAmount *= this.LargeChange;
            else
                baseAmount *= this.DefaultChange;

            _valueChangeOffset += baseAmount;

            double newValue = _valueChangeBase + _valueChangeOffset;
            // snap to a SmallChange boundary
            newValue = System.Math.Round(newValue / SmallChange, MaxPrecision) * SmallChange;

            Value = EnforceLimitsAndPrecision(newValue);
        }

        /// <summary>
        /// If Minimum exceeds Maximum, Minimum wins. MaxPrecision defaults to 0, so values round to
        /// whole numbers unless it is set, and it must stay within 0..15, the range Math.Round
        /// accepts.
        /// </summary>
        private double EnforceLimitsAndPrecision(double value)
        {
            return System.Math.Round(System.Math.Max(Minimum, System.Math.Min(Maximum, value)), MaxPrecision);
        }



		private static void OnDecrease( object sender, ExecutedRoutedEventArgs e )
		{
			ValueEditor editor = (ValueEditor)sender;

			// Resetting base and offset makes each command a single step from the current Value,
			// not a continuation of an earlier drag.
			editor._valueChangeBase		= editor.Value;
			editor._valueChangeOffset	= 0.0;

			editor.CalculateValue(-1);
		}

		private static void OnIncrease( object sender, ExecutedRoutedEventArgs e )
		{
			ValueEditor editor = (ValueEditor)sender;

			editor._valueChangeBase		= editor.Value;
			editor._valueChangeOffset	= 0.0;

			editor.CalculateValue(1);
		}

		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);
			// Coercion is skipped before initialization so XAML can set Value before
			// Minimum/Maximum; it is applied here once all are known, then copied to InputValue.
			CoerceValue(ValueProperty);
			this.SetValue( InputValueProperty, this.GetValue( ValueProperty ) );
		}

	#endregion

	#region Public Methods

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			// The part ignores hit testing so mouse presses reach this control, which decides
			// between focusing the editor and dragging.
			this._partEditor = (FrameworkElement)this.GetTemplateChild(PartEditorName);
			if (this._partEditor != null)
				this._partEditor.IsHitTestVisible = false;
		}
		/// <summary>
		/// Prevent non-numeric input.
		/// </summary>
		protected override void OnPreviewTextInput(TextCompositionEventArgs e)
		{
			// Any character other than a digit, '.' or '-' is rejected at once; the TextBox check
			// below can reject further but never re-accepts.
			Regex rgx = new Regex(@"[^0-9.-]+");
			e.Handled = rgx.IsMatch(e.Text);
			if (this._partEditor != null && this._partEditor is TextBox)
			{
				var tb = this._partEditor as TextBox;
				string before = tb.Text;
				// Builds the text as it would read after the typed text replaces the current
				// selection.
				before = before.Substring( 0, tb.SelectionStart ) + e.Text + before.Substring( tb.SelectionStart + tb.SelectionLength);
				double result;
				// A lone "-" is let through so a negative number can be started.
				if (!double.TryParse( before, out result) && before != "-")
				{
					e.Handled = true;
				}
				// After a failed parse the result is 0, and it is still range-checked.
				// A partial entry is only rejected when typing more digits cannot bring it back in range.
				if ((result < this.Minimum && result < 0) || (result > this.Maximum && result > 0)) e.Handled = true;
			}
			// MessageBeep(-1) plays the plain system beep.
			if (e.Handled) ValueEditor.MessageBeep(-1);
		}

		protected override void OnMouseDown( MouseButtonEventArgs e )
		{
			base.OnMouseDown( e );

			if( e.LeftButton != MouseButtonState.Pressed )
				return;

			// Selecting all the text lets typing replace the whole value after a click; handling
			// the event stops it from bubbling further.
			_isMouseDown = true;
            _dragStartPoint = e.GetPosition(this);
			if (this._partEditor != null)
			{
				this._partEditor.Focus();
				if (this._partEditor is TextBox)
					(this._partEditor as TextBox).SelectAll();
			}
			e.Handled = true;
		}

		protected override void OnMouseMove( MouseEventArgs e )
		{
			base.OnMouseMove( e );

			if ( !_isMouseDown )
				return;


			Point point	= e.GetPosition( this );
            Vector delta = point - _dragStartPoint;

			if ( !_isDragging )
			{
				if ( delta.Length > DragTolerance )
				{
                    // Start and last points move to the current point so the tolerance distance
                    // itself adds nothing to the value; capture keeps moves arriving when the
                    // pointer leaves the control.
                    _isDragging = true;
                    e.Handled = true;
                    _dragStartPoint = point;
                    _lastDragPoint = _dragStartPoint;
                    _valueChangeBase = Value;
                    _valueChangeOffset = 0.0;

                    this.Focus();
                    this.CaptureMouse();
				}
				else if (this._partEditor != null) this._partEditor.Focus();
			}
			else
			{
				Vector delta2           = point - _lastDragPoint;
                // Each whole pixel moved is one step unit.
                double dragAmount  = System.Math.Round(delta2.Length);

                if (dragAmount != 0)
                {
                    // X > Y means right or upward moves increase and left or downward moves
                    // decrease; a diagonal (3,3) gives length 4.24, rounded to 4, and decreases by
                    // 4 steps. The last point moves only when a step is applied, so sub-pixel
                    // moves accumulate.
                    CalculateValue(delta2.X > delta2.Y ? dragAmount : -dragAmount);
                    _lastDragPoint = point;
                }
			}
			e.Handled = true;
		}

		protected override void OnMouseUp( MouseButtonEventArgs e )
		{
			base.OnMouseUp( e );

			if ( this._isDragging || this._isMouseDown )
			{
				e.Handled = true;
				this._isDragging	= false;
				this._isMouseDown	= false;
                
			}

			// Capture is released on every mouse-up, whatever state the flags were in.
			ReleaseMouseCapture();
		}

	#endregion // Event Handlers

	#region Dependency Properties

        /// <summary>
        /// InputValue shares Value's coercion; copying back and forth stops after one round because
        /// setting an equal value raises no change.
        /// </summary>
        public static readonly DependencyProperty InputValueProperty =
            DependencyProperty.Register("InputValue",
                                        typeof(double),
                                        typeof(ValueEditor),
                                        new UIPropertyMetadata(0.0, HandleInputValueChanged, CoerceValue));

        private static void HandleInputValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
			var editor = (ValueEditor)o;
			if (!editor.IsInitialized) return;
            o.SetValue( ValueProperty, e.NewValue );
        }

		public static readonly DependencyProperty DefaultChangeProperty =
			DependencyProperty.Register("DefaultChange",
										typeof(double),
										typeof(ValueEditor),
										new UIPropertyMetadata(1.0) );

		public static readonly DependencyProperty LargeChangeProperty =
			DependencyProperty.Register("LargeChange",
										typeof(double),
										typeof(ValueEditor),
										new UIPropertyMetadata(1.0) );

		/// <summary>
		/// Changing a limit or the precision re-coerces Value, so the current Value, and through
		/// HandleValueChanged InputValue too, follows the new limits at once.
		/// </summary>
		public static readonly DependencyProperty MaximumProperty =
			DependencyProperty.Register("Maximum",
										typeof(double),
										typeof(ValueEditor),
										new UIPropertyMetadata(double.MaxValue, new PropertyChangedCallback(OnMaximumChanged)) );

		public static readonly DependencyProperty MaxPrecisionProperty =
			DependencyProperty.Register("MaxPrecision",
										typeof(int),
										typeof(ValueEditor),
										new UIPropertyMetadata(new PropertyChangedCallback(OnMaxPrecisionChanged)) );

		public static readonly DependencyProperty MinimumProperty =
			DependencyProperty.Register("Minimum",
										typeof(double),
										typeof(ValueEditor),
										new UIPropertyMetadata(double.MinValue, new PropertyChangedCallback(OnMinimumChanged)) );

		public static readonly DependencyProperty SmallChangeProperty =
			DependencyProperty.Register("SmallChange",
										typeof(double),
										typeof(ValueEditor),
										new UIPropertyMetadata(1.0) );

		private static void OnMaximumChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
		{
			o.CoerceValue(ValueProperty);
		}

		private static void OnMaxPrecisionChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
		{
			o.CoerceValue(ValueProperty);
		}

		private static void OnMinimumChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
		{
			o.CoerceValue(ValueProperty);
		}

		/// <summary>
		/// Bindings to Value are two-way by default, so edits write back to the bound source.
		/// </summary>
		public static readonly DependencyProperty ValueProperty =
			DependencyProperty.Register("Value",
										typeof(double),
										typeof(ValueEditor),
										new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, HandleValueChanged, CoerceValue ) );

		private static object CoerceValue( DependencyObject o, object baseValue )
		{
			ValueEditor editor = (ValueEditor)o;
			if (!editor.IsInitialized) return baseValue;
			return editor.EnforceLimitsAndPrecision((double)baseValue);
		}

		private static void HandleValueChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			var editor = (ValueEditor)d;
			if (editor.IsInitialized)
				editor.SetValue(InputValueProperty, e.NewValue);
		}

        /// <summary>
        /// The default brush is a single instance held in the metadata, so every editor without its
        /// own value uses the same object.
        /// </summary>
        public static readonly DependencyProperty ValueBackgroundProperty = DependencyProperty.Register("ValueBackground",
                                                                           typeof(Brush),
                                                                           typeof(ValueEditor),
                                                                           new UIPropertyMetadata(new SolidColorBrush(Colors.Orange)));
        /// <summary>
        /// Imported from the Windows user32 library, so the control depends on Windows for its
        /// beep.
        /// </summary>
        [DllImport("User32.dll")]
        public static extern bool MessageBeep(int uType);

	#endregion
	}
}
