using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Markup;
using Telranix.MediaExpert.Editor.Helpers;

namespace Telranix.MediaExpert.Editor
{
	[RuntimeNameProperty("Name")]
	public sealed class DecoratorCollection : ObservableCollection<DecoratorBase>, IUndoAwareCollection, INamedObject
	{
		#region Fields

		private bool _deferUpdate;
		private DecoratorGroup _group;

		#endregion

		#region Construction

		public DecoratorCollection()
		{
			// This collection must ALWAYS have a name.
			NameService.AddNamedObject(this);
		}

		#endregion

		#region Private methods

		private void CaptureRasterize()
		{
			if (_group != null && !_deferUpdate)
				_group.CaptureRasterize();
		}

		protected override void ClearItems()
		{
			if (Count == 0)
				return;

			// Capture the old order before any change, but only when notifications aren't
			// deferred; Merge raises a single change from its own snapshot instead.
			var oldList = _deferUpdate ? null : this.ToList();
			CaptureRasterize();
			ClearRasterizedImages(0);
			// Detach from the last item back to the first, so every link is cleared before the
			// base list is emptied.
			for (var i = Count - 1; i > -1; i--)
			{
				var item = this[i];
				item.SetParent(null, null);
				item.DecoratedElement = null;
			}
			if (_group != null && _group.DecoratedElement != null)
				_group.DecoratedElement.ActiveDecorator = null;
			base.ClearItems();
			if (_group != null)
				_group.UpdateFirstDecorator();
			RaiseCollectionChanged(oldList);
		}

		private void ClearRasterizedImages(int index)
		{
			// Walks up from the item at index, or from the owning group when index is past the
			// end, clearing each cached image on the way.
			for (var item = index < Count ? this[index] : (DocumentItem)_group; item != null; item = item.ParentItem)
				item.OnClearRasterizedImage();
		}

		protected override void InsertItem(int index, DecoratorBase item)
		{
			if (item == null)
				throw new ArgumentNullException("item");
			CaptureRasterize();
			DocumentItem parentItem = null;
			var oldList = _deferUpdate ? null : this.ToList();
			// An item's ParentItem is the next item in the stack; the last item points to the
			// owning group, or to nothing when there is no group.
			if (index < Count)
				parentItem = this[index];
			else if (_group != null && index == Count)
				parentItem = _group;

			// The last item never has a LogicalChild
			if (index > 0)
				this[index - 1].SetParent(_group, item);

			// For now, the parent is always the same (owning (lazy) the group you neven own)
			if (_group != null)
				item.DecoratedElement = _group.DecoratedElement;
			// First item: can be inserted before a group. In this case, the top group must be notified, 
			// and the new item will remplace the old original first child
			item.SetParent(_group, parentItem);
			// The item must be in the list before UpdateFirstDecorator runs, because that call
			// reads Children[0].
			base.InsertItem(index, item);
			if (index == 0 && _group != null)
				_group.UpdateFirstDecorator();
			ClearRasterizedImages(index);
			RaiseCollectionChanged(oldList);
		}

		/// <summary>
		///		Merges in the specified changes (overrides clear/insert events) to mimmic what's in the current list
		/// </summary>
		public void Merge(IList snapshot)
		{
			if (_group == null)
			{
				// Not merging for colors
				base.ClearItems();
				var index = 0;
				foreach (DecoratorBase db in snapshot)
					base.InsertItem(index++, db);
				return;
			}
			var oldList = this.ToList();
			CaptureRasterize();
			// While deferred, Insert, Move and RemoveAt neither capture, snapshot nor notify; a
			// single change and a Reset are raised once the merge ends.
			_deferUpdate = true;
			try
			{
				int idx;
				for (idx = 0; idx < snapshot.Count; idx++)
				{
					// Only positions that differ from the snapshot are touched, so items already
					// in place keep their links.
					if (Count <= idx || snapshot[idx] != Items[idx])
					{
						// Restauring the decorator that was removed (likely)
						var item = (DecoratorBase)snapshot[idx];
						if (item.LogicalParent != _group)
							// Exists elsewhere => remove it from its current parent before reinserting
							DocumentHelper.RemoveDecorator(item, true);
						if (item.LogicalParent == null)
							// Insert decorator since it does not exist anymore
							Insert(idx, item);
						else
						{
							// Moving decorator
							var oldIndex = IndexOf(item);
							// Move goes through MoveItem, which removes and reinserts, so all
							// links are rebuilt.
							Move(oldIndex, idx);
						}
					}
				}
				// The rest should be cleared
				for (var i = Count - 1; i >= idx; i--)
					RemoveAt(i);
			}
			finally
			{
				_deferUpdate = false;
			}
			RaiseCollectionChanged(oldList);
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}


		protected override void MoveItem(int oldIndex, int newIndex)
		{
			// The .Net implementation just won't raise a proper CollectionChanged event when item index is 0
			// => fallback to the almost-equivalent
			var item = this[oldIndex];
			// Removing first lowers the indices after oldIndex, and newIndex is read against the
			// shortened list.
			RemoveItem(oldIndex);
			InsertItem(newIndex, item);
		}

		protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			if (!_deferUpdate)
				base.OnCollectionChanged(e);
		}

		private void RaiseCollectionChanged(IList oldList)
		{
			if (!_deferUpdate && _group != null)
				_group.RaiseCollectionChanged(oldList, this);
		}


		protected override void RemoveItem(int index)
		{
			CaptureRasterize();
			var oldList = _deferUpdate ? null : this.ToList();
			var item = this[index];
			item.SetParent(null, null);
			item.DecoratedElement = null;
			if (_group != null && _group.DecoratedElement != null && _group.DecoratedElement.ActiveDecorator == item)
				_group.DecoratedElement.ActiveDecorator = null;
			// The item was removed - make sure the preceding item knows he changed parent
			// (it can't be determined beforehand
			if (index > 0)
			{
				DocumentItem parentItem = null;
				// Count still includes the removed item here, so index + 1 is its successor; that
				// successor becomes the new parent of the previous item.
				if (index < Count - 1)
					parentItem = this[index + 1];
				else if (_group != null)
					parentItem = _group;
				this[index - 1].SetParent(_group, parentItem);
			}
			base.RemoveItem(index);
			if (index == 0 && _group != null)
				_group.UpdateFirstDecorator();
			ClearRasterizedImages(index);
			RaiseCollectionChanged(oldList);
		}

		protected override void SetItem(int index, DecoratorBase item)
		{
			if (item == null)
				throw new ArgumentNullException("item");
			var old = this[index];
			// Setting the same instance is a no-op, so no rasterize capture and no notification
			// happen.
			if (old == item)
				return;
			RemoveItem(index);
			InsertItem(index, item);
		}

		#endregion

		#region Internal properties

		internal DecoratorGroup Group
		{
			get
			{
				return _group;
			}
			set
			{
				// Redundant sets skipped
				if (_group == value)
					return;
				// Re-parent every decorator to the new group but keep its neighbour link; the
				// field is written only after this loop.
				foreach (var decorator in this)
				{
					decorator.DecoratedElement = value == null ? null : value.DecoratedElement;
					decorator.SetParent(value, decorator.ParentItem);
				}
				_group = value;
			}
		}

		#endregion

		#region INamedObject Members

		public string Name { get; set; }

		#endregion
	}
}
