using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Telranix.MediaExpert.Editor
{
	/// <summary>
	/// Represents an adorner layer that should be associated with an <see cref="AdornerDecorator"/>.
	/// </summary>
	public sealed class AdornerLayer
	{
		private readonly List<AdornerCollection> _adornerCollections;
		internal readonly AdornerDecorator Panel;

		/// <summary>
		/// Initializes a new instance of the <see cref="AdornerLayer" /> class.
		/// </summary>
		/// <param name="panel">The <see cref="AdornerDecorator" /> the adorner layer is associated with.</param>
		/// <exception cref="ArgumentNullException">The panel is <c>null</c>.</exception>
		internal AdornerLayer(AdornerDecorator panel)
		{
			if (panel == null)
			{
				throw new ArgumentNullException("panel");
			}

			_adornerCollections = new List<AdornerCollection>();
			Panel = panel;
			// The layer refreshes all registered adorners after every layout pass of its
			// decorator.
			Panel.LayoutUpdated += LayoutUpdated;
		}

		internal void Add(AdornerCollection collection)
		{
			_adornerCollections.Add(collection);
		}

		/// <summary>
		/// Retrieves the adorner layer for the specified element.
		/// </summary>
		/// <param name="element">The adorned element.</param>
		/// <returns>The adorner layer for the specified element or <c>null</c> if the element
		/// has no adorner layer.</returns>
		/// <exception cref="ArgumentNullException">The element is <c>null</c>.</exception>
		public static AdornerLayer GetAdornerLayer(FrameworkElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}

			// Walks up from the element and checks each ancestor's direct children, so the nearest
			// decorator that is a sibling of the element or of one of its ancestors is found.
			for (DependencyObject current = element;
				current != null;
				current = VisualTreeHelper.GetParent(current))
			{
				int childCount = VisualTreeHelper.GetChildrenCount(current);
				for (int i = 0; i < childCount; ++i)
				{
					var layer = VisualTreeHelper.GetChild(current, i) as AdornerDecorator;
					if (layer != null)
					{
						return layer.AdornerLayer;
					}
				}
			}

			return null;
		}

		private void LayoutUpdated(object sender, EventArgs e)
		{
			if (_adornerCollections.Count == 0) return;

			FrameworkElement panel = Panel.ParentElement;
			// Until the decorator has a parent there is no common space in which to position
			// adorners.
			if (panel == null) return;

			for (int i = _adornerCollections.Count - 1; i > -1; i--)
			{
				AdornerCollection collection = _adornerCollections[i];
				FrameworkElement element = collection.AdornedElement;

				// Skips elements outside the panel's subtree or still mid-layout, where the
				// transform would be stale or would throw.
				if (panel.IsAncestorOf(element) && element.IsArrangeValid)
				{
					var transform = (Transform)element.TransformToVisual(panel);
					collection.UpdateAdorners(transform.Value, element.RenderSize);
				}
			}
		}

		internal void Remove(AdornerCollection collection)
		{
			_adornerCollections.Remove(collection);
		}
	}
}
