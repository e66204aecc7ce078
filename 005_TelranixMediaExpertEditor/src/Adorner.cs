using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Media;
using Telranix.MediaExpert.Editor.Properties;

namespace Telranix.MediaExpert.Editor
{
	/// <summary>
	/// Represents an adorner with a visual representation that is rendered in the adorner layer
	/// and an associated logic layer.
	/// </summary>
	public class Adorner : Control
	{
		private AdornerCollection _associatedCollection;

		/// <summary>
		/// Identifies the <c>Adorners</c> dependency property.
		/// </summary>
		public static readonly DependencyProperty AdornersProperty =
			DependencyProperty.RegisterAttached(
				"Adorners",
				typeof(AdornerCollection),
				typeof(Adorner),
				new PropertyMetadata(null, OnAdornersChanged));

		private static readonly DependencyPropertyKey AnglePropertyKey =
			DependencyProperty.RegisterReadOnly(
				"Angle",
				typeof(double),
				typeof(Adorner),
				new UIPropertyMetadata(0.0, HandleAngleChanged));

		/// <summary>
		/// Identifies the <see cref="Angle"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty AngleProperty = AnglePropertyKey.DependencyProperty;

		private static readonly DependencyPropertyKey InvertedAnglePropertyKey =
			DependencyProperty.RegisterReadOnly(
				"InvertedAngle",
				typeof(double),
				typeof(Adorner),
				new UIPropertyMetadata());

		/// <summary>
		/// Identifies the <see cref="InvertedAngle"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty InvertedAngleProperty =
			InvertedAnglePropertyKey.DependencyProperty;

		private static readonly DependencyPropertyKey IsFlippedHorizontallyPropertyKey =
			DependencyProperty.RegisterReadOnly("IsFlippedHorizontally",
				typeof(bool),
				typeof(Adorner),
				new UIPropertyMetadata());

		/// <summary>
		/// Identifies the <see cref="IsFlippedHorizontally"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty IsFlippedHorizontallyProperty =
			IsFlippedHorizontallyPropertyKey.DependencyProperty;

		private static readonly DependencyPropertyKey IsFlippedVerticallyPropertyKey =
			DependencyProperty.RegisterReadOnly("IsFlippedVertically",
				typeof(bool),
				typeof(Adorner),
				new UIPropertyMetadata());

		/// <summary>
		/// Identifies the <see cref="IsFlippedVertically"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty IsFlippedVerticallyProperty =
			IsFlippedVerticallyPropertyKey.DependencyProperty;

		/// <summary>
		/// Initializes the <see cref="Adorner"/> class.
		/// </summary>
		static Adorner()
		{
			DefaultStyleKeyProperty.OverrideMetadata(
				typeof(Adorner),
				new FrameworkPropertyMetadata(typeof(Adorner)));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Adorner"/> class.
		/// </summary>
		public Adorner()
		{
		}

		internal void Attach()
		{
			OnAttached();
		}

		internal void Detach()
		{
			OnDetaching();
		}

		internal virtual void ApplyTransform(Matrix matrix)
		{
			// The matrix is split into scale, rotation and the rest so that only the magnitude of
			// the scale is dropped; the adorner keeps rotation, translation and flips but is drawn
			// at unit size.
			var d = new CanonicalDecomposition(matrix);
			// The transform back down to the placeholder is captured before RenderTransform is
			// replaced, so the new matrix can be composed on top of what the template already
			// applies.
			Transform inverseTransform = Placeholder == null ? null : (Transform)TransformToDescendant(Placeholder);

			Vector scale = d.Scale;
			double angle = d.RotationAngle;

			Vector newScale = scale;
			// A negative scale on an axis means a flip; it is published so templates can mirror
			// their graphics.
			bool flipH = IsFlippedHorizontally = scale.X < 0;
			bool flipV = IsFlippedVertically = scale.Y < 0;
			// Only the sign survives. For example, a scale of (-2.5, 0.5) becomes (-1, 1), so
			// handles keep their size while the flip is preserved.
			newScale.X = flipH ? -1 : 1;
			newScale.Y = flipV ? -1 : 1;

			Angle = angle;
			d.Scale = newScale;

			Matrix m = d.Value;

			var existingTransform = inverseTransform as MatrixTransform;
			// A mutable MatrixTransform has its matrix read directly; a frozen or missing one
			// is read through its value instead. Either way RenderTransform is replaced.
			if (existingTransform != null && !existingTransform.IsFrozen)
			{
				m.Prepend(existingTransform.Matrix);
				RenderTransform = new MatrixTransform(m);
			}
			else
			{
				m.Prepend(inverseTransform == null ? Matrix.Identity : inverseTransform.Value);
				RenderTransform = new MatrixTransform(m);
			}

			if (Placeholder != null)
			{
				// The full, unsigned-magnitude scale goes to the placeholder, which sizes itself
				// to the scaled element while the adorner itself stays at unit scale.
				Placeholder.AdornerScale = scale;
			}
		}

		/// <summary>
		/// Provides the behavior for the Measure pass of layout. Classes can override this
		/// method to define their own Measure pass behavior.
		/// </summary>
		/// <param name="constraint">The available size that was given by the
		/// parent during layout.</param>
		/// <returns>The size that the element determines it needs during layout,
		/// based on its calculations of child object allocated sizes.</returns>
		protected override Size MeasureOverride(Size constraint)
		{
			if (Placeholder != null)
			{
				// The placeholder's size depends on the adorned element, so it is remeasured
				// whenever the adorner is.
				Placeholder.InvalidateMeasure();
			}
			return base.MeasureOverride(constraint);
		}

		/// <summary>
		/// Called when the adorner is attached to an adorner collection.
		/// </summary>
		protected virtual void OnAttached()
		{
		}

		/// <summary>
		/// Called when the adorner is released from an adorner collection.
		/// </summary>
		protected virtual void OnDetaching()
		{
		}

		/// <summary>
		/// Gets the element the adorner was applied to.
		/// </summary>
		/// <value>The element the adorner was applied to.</value>
		public FrameworkElement AdornedElement
		{
			get { return _associatedCollection == null ? null : _associatedCollection.AdornedElement; }
		}

		internal AdornerCollection AssociatedCollection
		{
			get { return _associatedCollection; }
			set
			{
				// Assigning the same collection again must not raise a second attach or detach.
				if (_associatedCollection == value) return;

				FrameworkElement old = AdornedElement;
				FrameworkElement current = value == null ? null : value.AdornedElement;
				bool adornedElementNotChanged = old == current;

				// Attach and detach fire only when the adorned element really changes; moving
				// between collections for the same element is silent.
				if (!adornedElementNotChanged && old != null)
				{
					Detach();
				}

				// The field is set between Detach and Attach so OnDetaching still sees the old
				// element and OnAttached sees the new one.
				_associatedCollection = value;

				if (!adornedElementNotChanged && current != null)
				{
					Attach();
				}
			}
		}

		/// <summary>
		/// Gets the collection of type <see cref="AdornerCollection"/> which specifies the sink for
		/// adorners applied to an element.
		/// </summary>
		/// <param name="element">The element the adorners are applied to.</param>
		/// <returns>The adorner collection of the element.</returns>
		[System.ComponentModel.DesignerSerializationVisibility(
			System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public static AdornerCollection GetAdorners(FrameworkElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			var adorners = (AdornerCollection)element.GetValue(AdornersProperty);
			// The collection is created on first read, so callers never get null back and each
			// element gets its own instance.
			if (adorners == null)
			{
				adorners = new AdornerCollection();
				element.SetValue(AdornersProperty, adorners);
			}
			return adorners;
		}

		/// <summary>
		/// Sets the collection of type <see cref="AdornerCollection"/> which specifies the sink
		/// for adorners applied to an element.
		/// </summary>
		/// <param name="element">The element the adorners should be applied to.</param>
		/// <param name="value">The adorner collection.</param>
		public static void SetAdorners(FrameworkElement element, AdornerCollection value)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			element.SetValue(AdornersProperty, value);
		}

		private static void OnAdornersChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			var element = o as FrameworkElement;
			if (element == null) return;

			var oldCollection = (AdornerCollection)e.OldValue;
			var newCollection = (AdornerCollection)e.NewValue;

			// Hands the adorned element over from the old collection to the new one, which moves
			// its Loaded and Unloaded handlers along with it.
			if (oldCollection != null)
			{
				oldCollection.AdornedElement = null;
			}
			if (newCollection != null)
			{
				newCollection.AdornedElement = element;
			}
		}

		/// <summary>
		/// Gets the value of the <see cref="AngleProperty" /> dependency property which specifies
		/// the current adoredElement angle.
		/// </summary>
		/// <value>The adorner rotation angle value.</value>
		public double Angle
		{
			get { return (double)GetValue(AngleProperty); }
			private set { SetValue(AnglePropertyKey, value); }
		}

		private static void HandleAngleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var a = (Adorner)d;
			// Kept in step with Angle so templates can counter-rotate parts, such as text, that
			// should stay upright.
			a.InvertedAngle = -(double)e.NewValue;
		}

		/// <summary>
		/// Gets the value of the <see cref="InvertedAngleProperty" /> dependency property which
		/// specifies the adorner rotation angle value.
		/// </summary>
		public double InvertedAngle
		{
			get { return (double)GetValue(InvertedAngleProperty); }
			private set { SetValue(InvertedAnglePropertyKey, value); }
		}

		/// <summary>
		/// Set when the adorner joins a collection or is reconnected; it forces the next
		/// UpdateAdorners to reapply the transform even if nothing else changed.
		/// </summary>
		internal bool IsDirty { get; set; }

		/// <summary>
		/// Gets a value indicating whether the scale transformation of the adorner is
		/// flipped horizontally.
		/// </summary>
		/// <value>This property is <c>true</c> if the adorner is flipped horizontally;
		/// <c>false</c> if the adorner is not flipped horizontally. The default value is
		/// <c>false</c>.</value>
		public bool IsFlippedHorizontally
		{
			get { return (bool)GetValue(IsFlippedHorizontallyProperty); }
			private set { SetValue(IsFlippedHorizontallyPropertyKey, value); }
		}

		/// <summary>
		/// Gets a value indicating whether the scale transformation of the adorner is
		/// flipped vertically.
		/// </summary>
		/// <value>This property is <c>true</c> if the adorner is flipped vertically;
		/// <c>false</c> if the adorner is not flipped vertically. The default value
		/// is <c>false</c>.</value>
		public bool IsFlippedVertically
		{
			get { return (bool)GetValue(IsFlippedVerticallyProperty); }
			private set { SetValue(IsFlippedVerticallyPropertyKey, value); }
		}

		internal AdornedElementPlaceholder Placeholder { get; set; }
	}
}
