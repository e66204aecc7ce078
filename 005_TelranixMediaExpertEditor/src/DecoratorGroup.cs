using System;
using System.ComponentModel;

namespace Telranix.MediaExpert.Editor
{
	public sealed class DecoratorGroup : DecoratorBase
	{
		#region Fields

		private DecoratorCollection _children;

		#endregion

		#region Construction

		public DecoratorGroup()
		{
			Children = new DecoratorCollection();
		}

		#endregion

		#region Internal properties

		internal void UpdateFirstDecorator()
		{
			// The whole collection, not a single item, despite the name.
			var firstChild = _children;
			// The decorator to point to.
			var senderChild = firstChild == null || firstChild.Count == 0 ? (DecoratorBase)this : firstChild[0];
			var sender = this;
			for (var pitem = sender.ParentItem; pitem != null; pitem = pitem.ParentItem)
			{
				var decorator = pitem as DecoratorGroup;
				if (decorator != null)
				{
					var collection = decorator.Children;
					var index = collection.IndexOf(sender);
					// A group that isn't first in its parent's stack only needs the preceding
					// sibling relinked; a first one passes the change further up.
					if (index != 0)
					{
						// The parent item is actually redefined here
						collection[index - 1].SetParent(decorator, senderChild);
						break;
					}
					sender = decorator;
					continue;
				}
				var group = pitem as ElementGroup;
				// Reaching an ElementGroup ends the walk after its children are pointed at the new
				// first decorator.
				if (group != null)
					group.Children.SetParent(group, senderChild);
				break;
			}
		}


		public DecoratorCollection Children
		{
			get
			{
				return _children;
			}
			set
			{
				// Redundant sets skipped
				if (_children == value)
					return;
				// Resetting current first decorator pointer of child
				CaptureRasterize();
				if (_children != null)
				{
					_children.Group = null;
					// The old last child pointed at this group; unlink it so it doesn't keep a
					// stale owner.
					if (_children.Count > 0)
						_children[_children.Count - 1].SetParent(null, null);
				}
				if (value != null && value.Count > 0)
				{
					// The last child exists and should be redefined to point to the group
					var first = value[value.Count - 1];
					first.SetParent(first.LogicalParent, this);
				}
				if (value != null)
					value.Group = this;
				_children = value;
				// Updating the first decorator pointer
				UpdateFirstDecorator();
			}
		}

		#endregion
	}
}
