using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using Telranix.MediaExpert.Editor.Properties;

namespace Telranix.MediaExpert.Editor
{
	/// <summary>
	/// Represents a collection of <see cref="Adorner" /> objects that exist within an element.
	/// </summary>
	public sealed class AdornerCollection : ObservableCollection<Adorner>
	{
		private FrameworkElement _adornedElement;
		private bool _hasDirtyAdorners;
		private Size _renderSize;
		private Matrix _transformMatrix;

		private void Attach(Adorner item)
		{
			// Null is rejected here, even though ObservableCollection would accept it.
			if (item == null)
			{
				throw new ArgumentOutOfRangeException("item");
			}

			// An adorner can belong to only one collection at a time.
			if (item.AssociatedCollection != null)
			{
				throw new ArgumentException(Resources.ArgumentException_AdornerAlreadyAssociated);
			}

			item.AssociatedCollection = this;
			item.IsDirty = true;
			_hasDirtyAdorners = true;

			// The layer is looked up only for the first adorner of a loaded element; later
			// adorners reuse it, and unloaded elements wait for their Loaded event.
			if (Layer == null && Count == 0 && _adornedElement != null && _adornedElement.IsLoaded)
			{
				Layer = GetAdornerLayer();
			}

			if (Layer != null)
			{
				Layer.Panel.Children.Add(item);
			}
		}

		/// <summary>Removes all items from the collection.</summary>
		protected override void ClearItems()
		{
			// Detaches in reverse order while the items are still present, then drops the layer's
			// reference to this collection.
			for (int i = Count - 1; i > -1; i--)
			{
				Detach(Items[i]);
			}

			if (Layer != null)
			{
				Layer.Remove(this);
				Layer = null;
			}

			base.ClearItems();
		}

		private void Detach(Adorner adorner)
		{
			if (Layer != null)
			{
				Layer.Panel.Children.Remove(adorner);
			}
			adorner.AssociatedCollection = null;
		}

		private void DisconnectAdorners()
		{
			if (Layer == null) return;

			for (int i = Count - 1; i > -1; i--)
			{
				Layer.Panel.Children.Remove(Items[i]);
			}

			Layer.Remove(this);
			Layer = null;
		}

		private AdornerLayer GetAdornerLayer()
		{
			if (Layer == null)
			{
				Layer = AdornerLayer.GetAdornerLayer(_adornedElement);
				if (Layer != null)
				{
					Layer.Add(this);
				}
			}
			return Layer;
		}

		private void HandleAdornedElementLoaded(object sender, RoutedEventArgs e)
		{
			// With no adorners there is nothing to host, so no layer is registered.
			if (_adornedElement == null || !_adornedElement.IsLoaded || Count == 0) return;
			AdornerLayer layer = GetAdornerLayer();

			// When the element has moved under a different decorator, the adorners are removed
			// from the old panel before being added to the new one.
			if (layer != Layer)
			{
				DisconnectAdorners();
			}

			Layer = layer;
			if (layer == null) return;

			_hasDirtyAdorners = true;

			for (int i = 0; i < Count; i++)
			{
				Adorner adorner = Items[i];
				adorner.IsDirty = true;
				if (!Layer.Panel.Children.Contains(adorner))
				{
					Layer.Panel.Children.Add(adorner);
				}
			}
		}

		private void HandleAdornedElementUnloaded(object sender, RoutedEventArgs e)
		{
			DisconnectAdorners();
		}

		/// <summary>Inserts an item into the collection at the specified index.</summary>
		/// <param name="index">The zero-based index at which item should be inserted.</param>
		/// <param name="item">The object to insert. The value can be null for reference types.</param>
		protected override void InsertItem(int index, Adorner item)
		{
			Attach(item);
			base.InsertItem(index, item);
		}

		/// <summary>Removes the item at the specified index of the collection.</summary>
		/// <param name="index">The zero-based index of the element to remove.</param>
		protected override void RemoveItem(int index)
		{
			Detach(Items[index]);

			// Count still includes the item being removed, so this is true only when it is not the
			// last one. A collection that becomes empty keeps its layer registration.
			if (Layer != null && Count == 0)
			{
				Layer.Remove(this);
				Layer = null;
			}

			base.RemoveItem(index);
		}

		/// <summary>Replaces the element at the specified index.</summary>
		/// <param name="index">The zero-based index of the element to replace.</param>
		/// <param name="item">The new value for the element at the specified index. The value can be
		/// null for reference types.</param>
		protected override void SetItem(int index, Adorner item)
		{
			Adorner old = Items[index];
			if (old == item) return;
			Attach(item);
			Detach(old);
			base.SetItem(index, item);
		}

		internal void UpdateAdorners(Matrix transformMatrix, Size renderSize)
		{
			// Compares against the last values applied, so a layout pass with no change costs
			// nothing.
			bool transformChanged = transformMatrix != _transformMatrix;
			bool renderSizeChanged = renderSize != _renderSize;

			if (!transformChanged && !renderSizeChanged && !_hasDirtyAdorners) return;

			for (int i = Count - 1; i > -1; i--)
			{
				Adorner adorner = Items[i];

				if (transformChanged || adorner.IsDirty)
				{
					adorner.ApplyTransform(transformMatrix);
				}

				if (renderSizeChanged || adorner.IsDirty)
				{
					adorner.InvalidateMeasure();
				}

				adorner.IsDirty = false;
			}

			_hasDirtyAdorners = false;
			_renderSize = renderSize;
			_transformMatrix = transformMatrix;
		}

		internal FrameworkElement AdornedElement
		{
			get { return _adornedElement; }
			set
			{
				if (_adornedElement != value)
				{
					if (_adornedElement != null)
					{
						_adornedElement.Loaded -= HandleAdornedElementLoaded;
						_adornedElement.Unloaded -= HandleAdornedElementUnloaded;
						// Adorners are detached from the old element before the collection
						// disconnects from it.
						for (int i = Count - 1; i > -1; i--)
						{
							Items[i].Detach();
						}
						HandleAdornedElementUnloaded(null, null);
					}

					_adornedElement = value;

					if (value != null)
					{
						_adornedElement.Loaded += HandleAdornedElementLoaded;
						_adornedElement.Unloaded += HandleAdornedElementUnloaded;
						for (int i = 0; i < Count; i++)
						{
							Items[i].Attach();
						}
						// If the element is already loaded its Loaded event has passed, so
						// connection is done right away.
						if (_adornedElement.IsLoaded)
						{
							HandleAdornedElementLoaded(null, null);
						}
					}
				}
			}
		}

		internal AdornerLayer Layer { get; private set; }
	}
}
