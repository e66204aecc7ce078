using System;
using System.Windows;

namespace Telranix.MediaExpert.Editor
{
	/// <summary>
	/// Represents a container for reusable adorners in adorner templates.
	/// </summary>
	public class AdornedElementPlaceholder : FrameworkElement
	{
		private Adorner _adorner;
		private Vector _adornerScale;

		/// <summary>
		/// Initializes a new instance of the <see cref="AdornedElementPlaceholder" /> class.
		/// </summary>
		public AdornedElementPlaceholder()
		{
			AdornerScale = new Vector(1, 1);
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
			UIElement element = AdornedElement;
			// Without an adorned element the placeholder takes no space.
			if (element == null) return new Size();

			Size renderSize = element.RenderSize;
			double w = Math.Abs(AdornerScale.X)*renderSize.Width;
			// Zero, NaN or infinite sizes fall back to 1 so layout always gets a finite positive
			// size. For example, scale 2 on a 50-wide element gives 100.
			if (w <= 0 || Double.IsNaN(w) || Double.IsInfinity(w))
			{
				w = 1;
			}
			var h = Math.Abs(AdornerScale.Y)*renderSize.Height;
			if (h <= 0 || Double.IsNaN(h) || Double.IsInfinity(h))
			{
				h = 1;
			}
			return new Size(w, h);
		}

		/// <summary>
		/// Gets the element the placeholder is associated with.
		/// </summary>
		/// <value>The element the placeholder is associated with.</value>
		public UIElement AdornedElement
		{
			get
			{
				var adorner = Adorner;
				return adorner == null ? null : adorner.AdornedElement;
			}
		}

		internal Vector AdornerScale
		{
			get { return _adornerScale; }
			set
			{
				// Remeasures only on a real change, because ApplyTransform sets this on every
				// update.
				if (_adornerScale == value) return;
				_adornerScale = value;
				InvalidateMeasure();
			}
		}

		private Adorner Adorner
		{
			get
			{
				if (_adorner == null)
				{
					// The owning adorner is found through the template, and it is given a back
					// reference so ApplyTransform can reach this placeholder.
					_adorner = TemplatedParent as Adorner;
					if (_adorner != null)
					{
						_adorner.Placeholder = this;
					}
				}
				return _adorner;
			}
		}
	}
}
