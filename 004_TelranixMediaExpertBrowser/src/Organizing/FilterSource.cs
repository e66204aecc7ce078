/*
 * Holds the filter list shown to the user: six built-in presets created in memory, followed by the
 * user filters loaded from the database. Inserting, removing or clearing items keeps the
 * database's filter set, each filter's back-reference and its change subscription in step, then
 * calls TrySaveChanges, which saves pending entity changes and re-applies the current search to
 * Medias. Property changes on any filter are saved the same way and forwarded through
 * FilterPropertyChanged. BeginEdit with EndEdit or CancelEdit either saves or discards user-filter
 * changes; InsertItem never adds presets to the database.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Data.Objects;
using System.Linq;
using System.Windows.Data;
using Telranix.MediaExpert.Browser.Helpers;

namespace Telranix.MediaExpert.Browser.Organizing
{
	public sealed class FilterSource : ObservableCollection<Filter>, IEditableObject

	{
		#region "Fields"

		private readonly Database _database;

		#endregion

		/// <summary>
		/// Sort order for the default view: presets above user filters (true sorts first when
		/// descending), presets by Index, and remaining ties by Name.
		/// </summary>
		public FilterSource() : this(CreateDatabase())
		{
			var view = CollectionViewSource.GetDefaultView(this);
			view.SortDescriptions.Add(new SortDescription("IsPreset", ListSortDirection.Descending));
			view.SortDescriptions.Add(new SortDescription("Index", ListSortDirection.Ascending));
			view.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
		}

		private FilterSource(Database database)
		{
			_database = database;

			// IsPreset makes InsertItem skip the database for these entries; Index sets their
			// display order under the view's sort.
			Add(new Filter
			{
				RecentDays = 1,
				Name = Properties.Resources.Today,
				IsPreset = true,
				Index = 0,
			});
			Add(new Filter
			{
				RecentDays = 7,
				Name = Properties.Resources.LastWeek,
				IsPreset = true,
				Index = 1,
			});
			Add(new Filter
			{
				RecentDays = 90,
				Name = Properties.Resources.Last90Days,
				IsPreset = true,
				Index = 2,
			});
			Add(new Filter
			{
				RecentDays = 30,
				Name = Properties.Resources.Last30Days,
				IsPreset = true,
				Index = 3,
			});
			Add(new Filter
			{
				RecentDays = 7,
				Name = Properties.Resources.RecentlyModified,
				FilterSearchDateBy = FilterSearchDateBy.DateModified,
				IsPreset = true,
				Index = 4,
			});
			Add(new Filter
			{
				MinRating = 5,
				Name = Properties.Resources.TopRated,
				IsPreset = true,
				Index = 5,
				IsLastPreset = true,
			});

			// These entities already exist in the database's Filters, so InsertItem's Id check
			// skips AddObject for them.
			foreach (var filter in database.Filters)
			{
				Add(filter);
			}

			// Repeats what InsertItem already did, keeping a single handler per filter.
			for (var i = Count - 1; i > -1; i--)
			{
				var filter = this[i];
				filter.PropertyChanged -= HandleItemPropertyChanged;
				filter.PropertyChanged += HandleItemPropertyChanged;
				filter.IsCollection = true;
				filter.FilterSource = this;
			}
		}

		public bool IsEditing { get; private set; }

		public MediaView Medias { get; set; }

		public void BeginEdit()
		{
			IsEditing = true;
		}

		public void CancelEdit()
		{
			if (!IsEditing)
			{
				return;
			}

			// StoreWins reloads stored values over unsaved edits of user filters; presets are left
			// out because InsertItem never adds them to the database.
			_database.Refresh(RefreshMode.StoreWins, this.Where(f => !f.IsPreset));
			IsEditing = false;
		}

		protected override void ClearItems()
		{
			// Only user filters are passed to DeleteObject, and the save follows only once every
			// item is detached.
			for (var i = Count - 1; i > -1; i--)
			{
				var filter = this[i];
				if (!filter.IsPreset)
				{
					_database.DeleteObject(filter);
				}
				filter.FilterSource = null;
				filter.PropertyChanged -= HandleItemPropertyChanged;
				filter.IsCollection = false;
			}
			// The base call raises a single Reset; the save that follows sends the deletes queued
			// in the loop above.
			base.ClearItems();
			TrySaveChanges();
		}

		private static Database CreateDatabase()
		{
			return Helper.IsInDesignMode ? null : Database.Create();
		}

		public void EndEdit()
		{
			if (!IsEditing)
			{
				return;
			}
			// Unlike TrySaveChanges, this saves without counting pending entries and does not
			// re-apply the search to Medias.
			_database.SaveChanges();
			IsEditing = false;
		}

		public event PropertyChangedEventHandler FilterPropertyChanged;

		private void HandleItemPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			TrySaveChanges();

			if (e.PropertyName == "Name")
			{
				// Adding sort descriptions refreshes the view, so a renamed filter moves to its
				// sorted place.
				var view = CollectionViewSource.GetDefaultView(this);
				view.SortDescriptions.Add(new SortDescription("IsPreset", ListSortDirection.Descending));
				view.SortDescriptions.Add(new SortDescription("Index", ListSortDirection.Ascending));
				view.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
			}

			// Let interested sources know it.
			if (FilterPropertyChanged != null)
			{
				FilterPropertyChanged(sender, e);
			}
		}

		protected override void InsertItem(int index, Filter item)
		{
			if (!item.IsPreset)
			{
				// Filters read from the database already have a matching Id, so only new user
				// filters are added as objects.
				if (!_database.Filters.Any(i => i.Id == item.Id))
				{
					_database.Filters.AddObject(item);
				}
			}
			// The back-reference is set before the base insert raises CollectionChanged, so
			// listeners see a filter already linked to this source.
			item.FilterSource = this;
			base.InsertItem(index, item);
			item.PropertyChanged += HandleItemPropertyChanged;
			item.IsCollection = true;

			TrySaveChanges();
		}

		protected override void RemoveItem(int index)
		{
			var item = Items[index];
			// The item is unlinked from the database and from this source before the base removal
			// notifies listeners; its change handler is dropped only afterwards.
			_database.DeleteObject(item);
			item.FilterSource = null;

			base.RemoveItem(index);
			item.PropertyChanged -= HandleItemPropertyChanged;
			item.IsCollection = false;

			TrySaveChanges();
		}

		protected override void SetItem(int index, Filter item)
		{
			// The items shouldn't be replaced.
			throw new NotSupportedException();
		}

		private void TrySaveChanges()
		{
			var stateManager = _database.ObjectStateManager;
			// Counts pending inserts, updates and deletes; with none, SaveChanges is skipped but
			// the view is still refreshed below.
			var count = stateManager.GetObjectStateEntries(EntityState.Added).Count()
			            + stateManager.GetObjectStateEntries(EntityState.Modified).Count()
			            + stateManager.GetObjectStateEntries(EntityState.Deleted).Count();

			if (count != 0)
			{
				_database.SaveChanges();
			}

			// Update the view, if any.
			if (Medias != null && Medias.Filter != null)
			{
				// A new SearchFilter is built each time because its constructor copies the
				// filter's settings, so an older one would not see later edits.
				Medias.ApplySearchFilter(new SearchFilter(Medias.Filter, this));
			}
		}
	}
}
