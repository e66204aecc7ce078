/*
 * Shows dragged data as a floating visual in an adorner layer over an element, and moves it by
 * adding a translation to the adorner's transform rather than by layout. The constructor wraps the
 * data in a ContentPresenter, makes that presenter the adorner's only visual child and adds the
 * adorner to the layer right away. UpdatePosition stores the new offsets and asks the layer to
 * refresh, and the layer then calls GetDesiredTransform to apply them. Detach or Dispose takes the
 * adorner off the layer again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Telranix.MediaExpert.Browser.Behaviors
{
	public class DragDropAdorner : Adorner, IDisposable
	{
		public static readonly DependencyProperty ContentTemplateProperty = ContentControl.ContentTemplateProperty.AddOwner(typeof(DragDropAdorner));
		public static readonly DependencyProperty ContentTemplateSelectorProperty = ContentControl.ContentTemplateSelectorProperty.AddOwner(typeof(DragDropAdorner));
		private readonly AdornerLayer _adornerLayer;
		private readonly int _initialLeftOffset;
		private readonly int _initialTopOffset;
		private readonly ContentPresenter _presenter;
		private double _leftOffset;
		private double _topOffset;

		/// <summary>
		/// Shows no data and uses initial offsets of -1 and 7, so UpdatePosition(100, 50) stores
		/// offsets of (99, 57).
		/// </summary>
		public DragDropAdorner(UIElement adornedElement, AdornerLayer adornerLayer, double shadowOpacity, bool cacheModeEnabled)
			: this(null, adornedElement, adornerLayer, shadowOpacity, cacheModeEnabled, -1, 7)
		{
		}

		public DragDropAdorner(object draggedData, UIElement adornedElement,
			AdornerLayer adornerLayer, double shadowOpacity, bool cacheModeEnabled, int initialLeftOffset, int initialTopOffset) :
				base(adornedElement)
		{
			_adornerLayer = adornerLayer;
			_initialLeftOffset = initialLeftOffset;
			_initialTopOffset = initialTopOffset;

			DataContext = draggedData;
			_presenter = new ContentPresenter { Content = draggedData };

			// RenderAtScale 2 caches the visual as a bitmap at twice its size.
			if (cacheModeEnabled)
				_presenter.CacheMode = new BitmapCache { EnableClearType = true, RenderAtScale = 2 };

			_presenter.Bind(ContentPresenter.ContentTemplateProperty, this, ContentTemplateProperty);
			_presenter.Bind(ContentPresenter.ContentTemplateSelectorProperty, this, ContentTemplateSelectorProperty);

			// With hit testing off, input under the pointer reaches the elements beneath the
			// floating visual instead of the adorner.
			IsHitTestVisible = false;
			// Together with VisualChildrenCount and GetVisualChild, this makes the presenter the
			// one child WPF renders, measures and arranges.
			AddVisualChild(Presenter);
			// The adorner adds itself here, so the caller must call Detach or Dispose to remove
			// it.
			adornerLayer.Add(this);
		}

		public DataTemplate ContentTemplate
		{
			get { return (DataTemplate)GetValue(ContentTemplateProperty); }
			set { SetValue(ContentTemplateProperty, value); }
		}

		public DataTemplateSelector ContentTemplateSelector
		{
			get { return (DataTemplateSelector)GetValue(ContentTemplateSelectorProperty); }
			set { SetValue(ContentTemplateSelectorProperty, value); }
		}

		protected override int VisualChildrenCount
		{
			get { return 1; }
		}

		public ContentPresenter Presenter
		{
			get { return _presenter; }
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			Presenter.Arrange(new Rect(finalSize));
			return finalSize;
		}

		public void Detach()
		{
			_adornerLayer.Remove(this);
		}

		/// <summary>
		/// The layer calls this after Update; the translation is applied after the base transform,
		/// which shifts the visual by the stored offsets.
		/// </summary>
		public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
		{
			var result = new GeneralTransformGroup();
			result.Children.Add(base.GetDesiredTransform(transform));
			result.Children.Add(new TranslateTransform(_leftOffset, _topOffset));
			return result;
		}

		/// <summary>
		/// Tries the layer that GetAdornerLayer finds for the visual itself, then searches its
		/// children depth-first in child order; the first layer found wins, and null means none
		/// exists anywhere in the subtree.
		/// </summary>
		public static AdornerLayer FindFirstAdornerLayerInVisualChilds(Visual visual)
		{
			var adornerLayer = AdornerLayer.GetAdornerLayer(visual);
			if (adornerLayer != null)
				return adornerLayer;

			var targetVisual = visual;

			var childrenCount = VisualTreeHelper.GetChildrenCount(targetVisual);
			for (var i = 0; i < childrenCount; i++)
			{
				var child = VisualTreeHelper.GetChild(targetVisual, i) as Visual;

				if (child != null)
				{
					adornerLayer = FindFirstAdornerLayerInVisualChilds(child);
					if (adornerLayer != null)
						return adornerLayer;
				}
			}

			return null;
		}

		/// <summary>
		/// The index is ignored because there is only one child.
		/// </summary>
		protected override Visual GetVisualChild(int index)
		{
			return Presenter;
		}

		/// <summary>
		/// The adorner takes the size the presenter asks for, so the template decides the size of
		/// the floating visual.
		/// </summary>
		protected override Size MeasureOverride(Size constraint)
		{
			Presenter.Measure(constraint);
			return Presenter.DesiredSize;
		}

		/// <summary>
		/// The offsets are only stored here; they take effect when the layer's Update queries
		/// GetDesiredTransform again.
		/// </summary>
		public void UpdatePosition(double left, double top)
		{
			_leftOffset = left + _initialLeftOffset;
			_topOffset = top + _initialTopOffset;
			if (_adornerLayer != null)
				_adornerLayer.Update(AdornedElement);
		}

		/// <summary>
		/// Nothing happens when disposing is false.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
				_adornerLayer.Remove(this);
		}
	}
}
