/*
 * Pairs an ElementInstance with its MediaGroup; ToString shows the group's text, and an internal
 * flag tracks list box selection.
 */
using System.Windows;

namespace Telranix.MediaExpert.Browser
{
	public sealed class MediaItem
	{
		internal MediaItem( ElementInstance instance, MediaGroup group )
		{
            ElementInstance = instance;
			this.Group = group;
		}

        public override string ToString()
        {
            return this.Group.ToString();
        }

		public ElementInstance ElementInstance
		{
			get;
			private set;
		}

		public MediaGroup Group
		{
			get;
			private set;
		}
        internal bool IsSelectedInListBox { get; set; }
	}
}
