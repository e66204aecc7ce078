using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Media;
using Telranix.MediaExpert.Editor.Helpers;

namespace Telranix.MediaExpert.Editor.Behaviors
{
	/// <summary>
	/// Represents an adorner that can display the location of the center point of an element
	/// in 2D space with adorning circle graphics.
	/// </summary>
	[TemplatePart(Type = typeof(FrameworkElement), Name = CenterPointPart)]
	public sealed class CenterPointAdorner : Adorner
	{
		/// <summary>
		/// Specifies the name of the CenterPoint graphic.
		/// </summary>
		public const string CenterPointPart = "Part_CenterPoint";

		private bool _allowSetCenterPoint;
		private FrameworkElement _centerPointElement;
		private readonly MoveBehavior _moveBehavior;

		/// <summary>
		/// Identifies the <see cref="CenterPoint"/>.
		/// </summary>
		public static readonly DependencyProperty CenterPointProperty =
			DependencyProperty.Register(
				"CenterPoint",
				typeof(Point),
				typeof(CenterPointAdorner),
				new FrameworkPropertyMetadata(
					new Point(),
					FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
					OnCenterPointChanged));

		/// <summary>
		/// Identifies the <see cref="IsRelative"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty IsRelativeProperty =
			DependencyProperty.Register(
				"IsRelative",
				typeof(bool),
				typeof(CenterPointAdorner),
				new FrameworkPropertyMetadata(
					false,
					FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
					HandleIsRelativeChanged));

		static CenterPointAdorner()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(CenterPointAdorner),
				new FrameworkPropertyMetadata(typeof(CenterPointAdorner)));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CenterPointAdorner"/> class.
		/// </summary>
		public CenterPointAdorner()
		{
			// The center point is clamped to the element by default, and MoveBehavior is what
			// drags the marker; every move is checked in HandleReviewMoving.
			IsConstraint = true;
			_allowSetCenterPoint = true;
			_moveBehavior = new MoveBehavior(true);
			_moveBehavior.ReviewMoving += HandleReviewMoving;
		}

		/// <summary>
		/// When overridden in a derived class, is invoked whenever application code or internal processes
		/// (such as a rebuilding layout pass) call <see cref="M:System.Windows.FrameworkElement.ApplyTemplate" />. In simplest terms, this means the method is
		/// called just before a UI element displays in an application.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			CenterPointElement = GetTemplateChild(CenterPointPart) as FrameworkElement;
		}

		internal override void ApplyTransform(Matrix matrix)
		{
			base.ApplyTransform(matrix);
			// The marker is positioned from its RenderSize, so arrange must have run first.
			this.EnsureArrangeInfinity();
			SetCenterPointPosition();
		}

		private void HandleAdornedElementLoaded(object sender, EventArgs e)
		{
			// One-shot handler: it unsubscribes itself after the first Loaded.
			AdornedElement.Loaded -= HandleAdornedElementLoaded;
			SetCenterPointPosition();
		}

		private void HandleCenterPointElementLoaded(object sender, EventArgs e)
		{
			CenterPointElement.Loaded -= HandleCenterPointElementLoaded;
			SetCenterPointPosition();
		}

		private void HandleReviewMoving(object sender, ReviewMoveEventArgs e)
		{
			CenterPointElement.EnsureArrangeInfinity();
			GeneralTransform transform = CenterPointElement.TransformToVisual(AdornedElement);

			// The marker's middle is mapped into the adorned element's coordinates to get the
			// candidate center point.
			Point p = new Point(CenterPointElement.RenderSize.Width/2, CenterPointElement.RenderSize.Height/2);
			Point newCenterPoint = p = transform.Transform(p);

			Size size = AdornedElement.RenderSize;
			if (IsConstraint)
			{
				// Clamped to [0, size-1]. For example, with width 100 an x of 130 becomes 99 and
				// an x of -5 becomes 0.
				p.X = Math.Max(Math.Min(p.X, size.Width - 1), 0);
				p.Y = Math.Max(Math.Min(p.Y, size.Height - 1), 0);
			}

			// When clamping changed the point, the marker must be snapped back, so position
			// updates are allowed only in that case.
			bool allowSetCenterPoint = (newCenterPoint != p);

			if (IsRelative)
			{
				// Relative mode stores fractions. For example, x 50 on a 200-wide element becomes
				// 0.25. A zero size yields infinity or NaN.
				p.X /= size.Width;
				p.Y /= size.Height;
			}

			bool oldAllowSetCenterPoint = _allowSetCenterPoint;

			try
			{
				// While the drag sets CenterPoint, the property callback does not move the marker
				// the user is dragging, unless it has to be snapped back; the previous flag is
				// restored afterwards.
				_allowSetCenterPoint = allowSetCenterPoint;

				if (p != CenterPoint)
				{
					CenterPoint = p;
				}
				else if (allowSetCenterPoint)
				{
					SetCenterPointPosition();
				}
			}
			finally
			{
				_allowSetCenterPoint = oldAllowSetCenterPoint;
			}
		}

		/// <summary>
		/// Called when the behavior is attached to an element.
		/// </summary>
		protected override void OnAttached()
		{
			base.OnAttached();

			if (AdornedElement.IsLoaded)
			{
				SetCenterPointPosition();
			}
			else
			{
				AdornedElement.Loaded += HandleAdornedElementLoaded;
			}
		}

		private void SetCenterPointPosition()
		{
			// Both elements must be loaded and have sizes, otherwise the transform below is
			// meaningless.
			if (!_allowSetCenterPoint ||
				CenterPointElement == null ||
				AdornedElement == null ||
				!CenterPointElement.IsLoaded ||
				!AdornedElement.IsLoaded)
			{
				return;
			}

			Point p = CenterPoint;
			var panel = (Visual)VisualTreeHelper.GetParent(CenterPointElement);
			if (panel == null) return;
			Size size = AdornedElement.RenderSize;

			// The value is clamped before the relative scaling, so relative values are clamped
			// against pixel bounds; the order matters.
			if (IsConstraint)
			{
				p.X = Math.Max(Math.Min(p.X, size.Width - 1), 0);
				p.Y = Math.Max(Math.Min(p.Y, size.Height - 1), 0);
			}

			if (IsRelative)
			{
				p.X *= size.Width;
				p.Y *= size.Height;
			}

			GeneralTransform transform = AdornedElement.TransformToVisual(panel);
			p = transform.Transform(p);

			Point offsetPoint = new Point(
				CenterPointElement.RenderSize.Width/2, CenterPointElement.RenderSize.Height/2)
				;
			// Offsets by half the marker size so the marker's middle, not its corner, sits on the
			// point.
			p.X -= offsetPoint.X;
			p.Y -= offsetPoint.Y;

			var translateTransform = new TranslateTransform(p.X, p.Y);
			// A new frozen transform is assigned on every update and never changed afterwards.
			translateTransform.Freeze();
			CenterPointElement.RenderTransform = translateTransform;
		}

		/// <summary>
		/// Gets the point around which the adorner is rotated.
		/// </summary>
		/// <value>A <see cref="Point"/> representing the center point of rotation.
		/// The default value is &lt;0,0&gt;.</value>
		public Point CenterPoint
		{
			get { return (Point)GetValue(CenterPointProperty); }
			set { SetValue(CenterPointProperty, value); }
		}

		private static void OnCenterPointChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			var adorner = (CenterPointAdorner)o;
			adorner.SetCenterPointPosition();
		}

		private FrameworkElement CenterPointElement
		{
			get { return _centerPointElement; }
			set
			{
				if (_centerPointElement == value) return;

				if (_centerPointElement != null)
				{
					// Clearing the old part's behaviors also releases the shared MoveBehavior so
					// it can be attached to the new part.
					Interaction.GetBehaviors(_centerPointElement).Clear();
					_centerPointElement.Loaded -= HandleCenterPointElementLoaded;
				}

				_centerPointElement = value;

				if (value != null)
				{
					Interaction.GetBehaviors(value).Add(_moveBehavior);
					if (value.IsLoaded)
					{
						SetCenterPointPosition();
					}
					else
					{
						value.Loaded += HandleCenterPointElementLoaded;
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the <see cref="CenterPoint"/> should be
		/// constrained within the bounds of the <see cref="Adorner.AdornedElement"/>.
		/// </summary>
		public bool IsConstraint { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the <see cref="CenterPoint"/> is relative
		/// from 0,0 to 1,1 instead of from 0,0 to <see cref="Adorner.AdornedElement"/>.ActualWidth,
		/// <see cref="Adorner.AdornedElement"/>.ActualHeight.
		/// </summary>
		public bool IsRelative
		{
			get { return (bool)GetValue(IsRelativeProperty); }
			set { SetValue(IsRelativeProperty, value); }
		}

		private static void HandleIsRelativeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			var adorner = (CenterPointAdorner)o;
			adorner.SetCenterPointPosition();
		}
	}
}
