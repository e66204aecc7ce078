/*
 * Lets the user pick an angle by pressing and dragging the mouse around the control's center. A
 * left press captures the mouse and focuses the control. While the mouse is captured, mouse moves
 * and key presses or releases pass the pointer position to SetPosition, which turns it into Angle.
 * Changing Angle, Max or Min calls UpdateAngle, which rotates the template's Marker through one
 * shared RotateTransform. PresetRotateCommand sets Angle directly from its parameter.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using Telranix.MediaExpert.Editor.Commands;

namespace Telranix.MediaExpert.Editor.Controls
{
	/// <summary>
	/// Represent a compass that will adjust its rotation angle based on who it is dragged by the mouse.
	/// </summary>
	[TemplatePart(Name = "Marker", Type = typeof(FrameworkElement))]
	public sealed class AngleCompass : Control
	{
		#region Fields

		public static readonly DependencyProperty AngleProperty;
		public static readonly DependencyProperty IsInvertedProperty;
		public static readonly DependencyProperty MaxProperty;
		public static readonly DependencyProperty MinProperty;
		/// <summary>
		/// This transform is created once and given to the marker when the template is applied, so
		/// angle updates made before that still show.
		/// </summary>
		private readonly RotateTransform _transRotate;
		private FrameworkElement _marker;

		#endregion Fields

		#region Initialization

		/// <summary>
		/// Initialize an instance of the AngleCompass class.
		/// </summary>
		public AngleCompass()
		{
			_transRotate = new RotateTransform();
			PresetRotateCommand = new RelayCommand(PresetRotateExecute);
		}

		/// <summary>
		/// Initialize the type before any instance is created.
		/// </summary>
		static AngleCompass()
		{
			// Angle binds two-way by default, so a bound source receives the values the user drags
			// to.
			AngleProperty = DependencyProperty.Register("Angle", typeof(double), typeof(AngleCompass), new FrameworkPropertyMetadata(
						0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, HandleAngleChanged));

			IsInvertedProperty = DependencyProperty.Register("IsInverted", typeof(bool), typeof(AngleCompass), new UIPropertyMetadata(false));

			MaxProperty = DependencyProperty.Register("Max", typeof(double), typeof(AngleCompass), new UIPropertyMetadata(360.0, HandleMaxChanged));

			// Min has no explicit default, so it starts at 0.
			MinProperty = DependencyProperty.Register("Min", typeof(double), typeof(AngleCompass), new UIPropertyMetadata(HandleMinChanged));

			// Override the default style.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(AngleCompass), new FrameworkPropertyMetadata(typeof(AngleCompass)));
		}
		#endregion Initialization

		#region Behavior

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Keys matter only during a drag. Re-reading the position lets Shift snapping start or
            // stop at once, without moving the mouse. Escape and already handled keys are skipped.
            if (e.Handled || e.Key == Key.Escape || !IsMouseCaptured)
                return;
            e.Handled = true;
            SetPosition(Mouse.GetPosition(this));
            base.OnKeyDown(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            if (e.Handled || e.Key == Key.Escape || !IsMouseCaptured)
                return;
            e.Handled = true;
            SetPosition(Mouse.GetPosition(this));
            base.OnKeyUp(e);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // Capture keeps move events arriving when the pointer leaves the control, and focus
            // lets the key handlers see Shift changes.
            CaptureMouse();
            Focus();

            var position = e.GetPosition(this);
            SetPosition(position);
            e.Handled = true;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            ReleaseMouseCapture();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (!IsMouseCaptured)
                return;
            var position = e.GetPosition(this);
            SetPosition(position);
        }

        private void PresetRotateExecute(object parameter)
        {
            double val = System.Convert.ToDouble(parameter);
            // Presets are negated unless the control is inverted, so 90 becomes -90. 180 is left
            // as it is, since -180 is the same direction.
            if (!IsInverted && val != 180)
            {
                val *= -1;
            }
            Angle = val;
        }

        private void SetPosition(Point pt)
        {
            var areaSize = RenderSize;

            var offsetY = pt.Y - areaSize.Height / 2;
            var offsetX = pt.X - areaSize.Width / 2;

            var h = Math.Sqrt(Math.Pow(offsetX, 2) + Math.Pow(offsetY, 2));
            // Acos of |x|/h gives the pointer's angle from the horizontal axis, between 0 and 90
            // degrees.
            var hypDiv = Math.Abs(offsetX) / h;

            var pointAngle = Math.Acos(hypDiv);
            pointAngle = pointAngle * 180 / Math.PI;

            // Uses the quadrant to map that angle to 0..360 counterclockwise, with screen Y
            // growing downward. For an angle of 30, up-left gives 150, down-left gives 210 and
            // down-right gives 330.
            if (pt.Y <= areaSize.Height / 2)
            {
                if (pt.X < areaSize.Width / 2) pointAngle = 180 - pointAngle;
            }
            else
            {
                if (pt.X < areaSize.Width / 2) pointAngle = 180 + pointAngle;
                else pointAngle = 360 - pointAngle;
            }

            // When Max is at most 180, angles past 180 become negative. Inversion then flips the
            // sign, and negative results are brought back into 0..360.
            if (Max <= 180 && pointAngle > 180) pointAngle -= 360;
            if (IsInverted) pointAngle *= -1;
            if (pointAngle < 0) pointAngle += 360;

            // Folds the angle into -180..180, so 270 becomes -(180 - 90) = -90. With Shift held it
            // then snaps to the nearest 45 degrees; otherwise it is truncated to whole degrees.
            pointAngle = pointAngle > 180 ? -(180 - (pointAngle - 180)) : pointAngle;

            // Lock to 45 rotation only when SHIFT modifier in use
            if (IsShiftDown)
                Angle = Math.Round(pointAngle / 45) * 45;
            else
                Angle = (int) pointAngle;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Marker is optional. Without it, Angle is still tracked but nothing visibly rotates.
            _marker = GetTemplateChild("Marker") as FrameworkElement;

            if (_marker != null)
                _marker.RenderTransform = _transRotate;
        }

        private void UpdateAngle()
        {
            var val = Angle;
            if (IsInverted) val *= -1;
            // The stored angle counts counterclockwise but the rotate transform turns clockwise,
            // hence 360 - val: 90 gives 270. For a negative val in the first branch, 360 - (val +
            // 360) equals -val, so -45 gives 45.
            if (Max <= 180 && val < 0) { _transRotate.Angle = 360 - (val + 360); }
            else _transRotate.Angle = 360 - val;
        }

        public double Angle
        {
            get { return (double) GetValue(AngleProperty); }
            set { SetValue(AngleProperty, value); }
        }

        private static void HandleAngleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var af = (AngleCompass) d;
            af.UpdateAngle();
        }

        public bool IsInverted
        {
            get { return (bool) GetValue(IsInvertedProperty); }
            set { SetValue(IsInvertedProperty, value); }
        }

        /// <summary>
        /// The Shift state is read from the keyboard at each position update.
        /// </summary>
        private static bool IsShiftDown
        {
            get { return ((Keyboard.Modifiers & ModifierKeys.Shift) != 0); }
        }

        public double Max
        {
            get { return (double) GetValue(MaxProperty); }
            set { SetValue(MaxProperty, value); }
        }

        private static void HandleMaxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var af = (AngleCompass) d;
            af.UpdateAngle();
        }

        public double Min
        {
            get { return (double) GetValue(MinProperty); }
            set { SetValue(MinProperty, value); }
        }
        
        private static void HandleMinChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var af = (AngleCompass) d;
            af.UpdateAngle();
        }

        public ICommand PresetRotateCommand { get; private set; }

		#endregion Behavior
	}
}
