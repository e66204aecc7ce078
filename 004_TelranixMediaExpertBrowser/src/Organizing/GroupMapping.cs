/*
 * Sorts the element instances of a collection view into MediaGroup objects keyed by a value taken
 * from each instance, and keeps each group's count and statistics in step as instances are added,
 * removed or change selection. GroupMapping<T> holds the key-to-group lookup, orders groups by a
 * comparer multiplied by the sort direction, and rebuilds every group on reset by replaying the
 * view. SingleKeyGroupMapping files each instance under one key, and MultiKeyGroupMapping files it
 * under several. A removal is parked and finished later through the dispatcher, so a remove
 * followed by an add of the same instance under the same key is reported as a Remove/Add pair on a
 * surviving group rather than deleting the group and creating it again. The date mappings key on
 * the calendar day of the modified or taken time and give each group a command.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;

namespace Telranix.MediaExpert.Browser.Organizing
{
	public abstract class GroupMapping<T> : GroupMapping
	{
		#region Private properties
		/// <summary>
		/// The group whose key equals default(T) lives here and not in the dictionary, because
		/// default(T) is null for reference types and a Dictionary rejects null keys.
		/// </summary>
		private MediaGroup _defaultKeyGroup;
		protected readonly IEqualityComparer<T> EqualityComparer;
		private readonly Dictionary<T, MediaGroup> _groupByT;
		/// <summary>
		/// Holds the comparer that Compare uses; it is written only by HandleGroupComparerChanged,
		/// so it always matches the property.
		/// </summary>
		private IComparer<T> _groupComparer;
		/// <summary>
		/// True while a cleanup call is queued on the dispatcher, so a burst of removals queues
		/// only one call.
		/// </summary>
		private bool _isCleanUpTriggered;
		/// <summary>
		/// Set for the length of OnReset so the per-instance replay raises no item notifications.
		/// </summary>
		private bool _isDefered;
		#endregion
		#region Public properties
		#region GroupComparer
		public static readonly DependencyProperty GroupComparerProperty = DependencyProperty.Register("GroupComparer", typeof(IComparer<T>), typeof(GroupMapping<T>), new UIPropertyMetadata(HandleGroupComparerChanged));
		public IComparer<T> GroupComparer
		{
			get { return (IComparer<T>)GetValue(GroupComparerProperty); }
			set
			{
				SetValue(GroupComparerProperty, value);
			}
		}

		/// <summary>
		/// A null value is replaced with Comparer&lt;T&gt;.Default; that SetValue runs this handler
		/// again with a non-null value, which stores it and resorts, so _groupComparer is never
		/// null.
		/// </summary>
		private static void HandleGroupComparerChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			if (e.NewValue == null)
			{
				o.SetValue(e.Property, Comparer<T>.Default);
				return;
			}
			var mapping = (GroupMapping<T>)o;
			mapping._groupComparer = (IComparer<T>)e.NewValue;
			// Group order depends on the comparer, so the existing groups are resorted at once.
			mapping.MediaGroups.Sort();
		}
		#endregion
		#endregion
		#region Constructors
		protected GroupMapping(IEqualityComparer<T> comparer = null)
		{
			EqualityComparer = comparer ?? System.Collections.Generic.EqualityComparer<T>.Default;
			// The dictionary uses the same equality comparer as the default-key test in GetGroup,
			// so both agree on which keys are equal.
			_groupByT = new Dictionary<T, MediaGroup>(EqualityComparer);
			// Setting the property runs HandleGroupComparerChanged, which fills _groupComparer
			// before any Compare call.
			GroupComparer = Comparer<T>.Default;
		}
		#endregion
		#region Public methods
		#region Abstract
		protected abstract void CleanDeletedElementInstance();
		#endregion
		/// <summary>
		/// The queued action clears the flag after it runs the cleanup, so a removal that arrives
		/// before then relies on the call already pending.
		/// </summary>
		protected void EnsureCleanUpDeletedElementInstance()
		{
			if (_isCleanUpTriggered)
				return;
			Action action = () =>
			{
				CleanDeletedElementInstance();
				_isCleanUpTriggered = false;
			};
			Dispatcher.BeginInvoke(DispatcherPriority.Normal, action);
			_isCleanUpTriggered = true;
		}
		/// <summary>
		/// Example: if the comparer returns 1 for 2021 against 2020 and the multiplier is -1, the
		/// result is -1 and 2021 sorts first.
		/// </summary>
		public sealed override int Compare(MediaGroup x, MediaGroup y)
		{
			int result = _groupComparer.Compare((T)x.Key, (T)y.Key);
			return result * SortDirectionMultiplicator;
		}
		/// <summary>
		/// Returns null when no group exists yet for the key, so callers must handle a missing
		/// group.
		/// </summary>
		protected MediaGroup GetGroup(T key)
		{
			if (EqualityComparer.Equals(key, default(T)))
				return _defaultKeyGroup;
			MediaGroup group;
			_groupByT.TryGetValue(key, out group);
			return group;
		}

		protected virtual MediaGroup OnCreateGroup(T key)
		{
			return new MediaGroup(this) { Key = key };
		}
		/// <summary>
		/// Notifications dropped while deferred are replaced by the single Reset that OnReset
		/// raises at its end.
		/// </summary>
		protected override void OnMediaItemCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			if (_isDefered)
				return;
			base.OnMediaItemCollectionChanged(e);
		}

		/// <summary>
		/// Add and Remove keep the lookup in step with the group collection; other actions leave it
		/// untouched. Dictionary.Add throws if a second group arrives with a key equal to one
		/// already present.
		/// </summary>
		protected override void OnMediaGroupChanged(NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					for (int i = e.NewItems.Count - 1; i > -1; i--)
					{
						var group = (MediaGroup)e.NewItems[i];
						var key = (T)group.Key;
						if (EqualityComparer.Equals(key, default(T)))
							_defaultKeyGroup = group;
						else
							_groupByT.Add(key, group);
					}
					break;
				case NotifyCollectionChangedAction.Remove:
					for (int i = e.OldItems.Count - 1; i > -1; i--)
					{
						var key = (T)((MediaGroup)e.OldItems[i]).Key;
						if (EqualityComparer.Equals(key, default(T)))
							_defaultKeyGroup = null;
						else
							_groupByT.Remove(key);
					}
					break;
			}
		}
		/// <summary>
		/// Steps: defer notifications, flush any parked removal, then either drop every group or
		/// keep and resort them. Next, zero the counts and stats, replay each instance in view
		/// order through OnInstanceAdded, and finally lift the deferral and raise one Reset.
		/// </summary>
		protected sealed override void OnReset()
		{
			_isDefered = true;
			MediaGroups.IsDefer = true;
			// Flushed first so a parked removal cannot be matched against an instance replayed
			// below.
			CleanDeletedElementInstance();
			if (AutoDeleteEmptyGroup)
			{
				MediaGroups.Clear();
				_defaultKeyGroup = null;
				_groupByT.Clear();
			}
			else
			{
				MediaGroups.Sort();
			}
			// Kept groups start again from zero so the replay recounts them instead of adding to
			// old totals.
			foreach (var group in MediaGroups)
			{
				group.MediaCount = 0;
				foreach (var item in ElementStats)
					item.Reset(group);
			}
			var view = MediaView;
			if (view != null)
			{
				ICollectionView collectionView = CollectionViewSource.GetDefaultView(view);
				// Keep actual order, because ItemsSource has its own order
				foreach (ElementInstance instance in collectionView)
					OnInstanceAdded(instance);
			}
			_isDefered = false;
			MediaGroups.IsDefer = false;
			OnMediaItemCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}
		#endregion
		#region Protected methods
		/// <summary>
		/// Hands the change to every entry of ElementStats; the order of groups and instances is
		/// left to the caller.
		/// </summary>
		protected void UpdateStats(ElementInstance instance, MediaGroup group, StatsMergeAction action, bool isSelected)
		{
			foreach (var item in ElementStats)
				item.Inspect(instance, group, action, isSelected);
		}
		#endregion
	}
	/// <summary>
	/// Each instance belongs to at most one group, chosen by SelectKey; a single parked removal is
	/// kept as the instance and its key.
	/// </summary>
	public abstract class SingleKeyGroupMapping<T> : GroupMapping<T>
	{
		#region Private properties
		private ElementInstance _deletedElementInstance;
		private T _deletedKey;
		#endregion

		private bool _ignoreGroupRemove;

		protected SingleKeyGroupMapping(IEqualityComparer<T> comparer = null)
			: base(comparer)
		{
		}

		#region Public methods
		/// <summary>
		/// Raises the Remove item notification for the parked instance and, with
		/// AutoDeleteEmptyGroup, deletes its group once the count is zero. _ignoreGroupRemove stops
		/// OnMediaGroupChanged from announcing the same items again; the old value is restored so
		/// nested calls keep theirs.
		/// </summary>
		protected sealed override void CleanDeletedElementInstance()
		{
			if (_deletedElementInstance == null)
				return;
			// The group may already be gone, in which case only the parked fields are cleared.
			var group = GetGroup(_deletedKey);
			if (group != null)
			{
				var item = new MediaItem(_deletedElementInstance, group);
				var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item);
				OnMediaItemCollectionChanged(args);
				if (AutoDeleteEmptyGroup && group.MediaCount == 0)
				{

					bool tmp = _ignoreGroupRemove;
					try
					{
						_ignoreGroupRemove = true;
						MediaGroups.RemoveGroup(group);
					}
					finally
					{
						_ignoreGroupRemove = tmp;
					}
				}
			}
			_deletedKey = default(T);
			_deletedElementInstance = null;
		}
		/// <summary>
		/// The view is copied with ToArray when called; the key match and filter then run lazily
		/// over that copy, matching groups by reference.
		/// </summary>
		public sealed override IEnumerable<ElementInstance> GetElementInstances(MediaGroup group)
		{
			ICollectionView view = CollectionViewSource.GetDefaultView(MediaView);
			return view.Cast<ElementInstance>().ToArray().
				Select(item => new { item, key = SelectKey(item) }).
				Where(@t => ReferenceEquals(GetGroup(@t.key), group)).
				Select(@t => @t.item);
		}
		/// <summary>
		/// Yields an empty sequence when MediaView is null, and skips instances whose key currently
		/// has no group.
		/// </summary>
		public sealed override IEnumerator<MediaItem> GetEnumerator()
		{
			return MediaView == null ? Enumerable.Empty<MediaItem>().GetEnumerator() : CollectionViewSource.GetDefaultView(MediaView).Cast<ElementInstance>().ToArray().Select(item =>
																																	   {
																																		   T t = SelectKey(item);
																																		   MediaGroup tGroup = GetGroup(t);
																																		   return tGroup == null ? null : new MediaItem(item, tGroup);
																																	   }
				).Where(item => item != null).GetEnumerator();
		}
		/// <summary>
		/// A parked removal of the same instance under the same key is a move: the count and stats
		/// taken away by OnInstanceRemoved are restored and a Remove/Add pair is raised, so the
		/// group is never deleted. Example: count 3 drops to 2 on removal, then returns to 3 here.
		/// Any other parked removal is flushed first.
		/// </summary>
		protected sealed override void OnInstanceAdded(ElementInstance instance)
		{
			var key = SelectKey(instance);
			var group = GetGroup(key);
			var isSelected = instance.IsSelected;
			if (_deletedElementInstance != null)
			{
				if (ReferenceEquals(_deletedElementInstance, instance) && EqualityComparer.Equals(_deletedKey, key))
				{
					if (group != null && instance.Media.Id != -1)
					{
						group.MediaCount++;
						UpdateStats(instance, group, StatsMergeAction.Add, isSelected);
					}
					// Instances whose Media.Id is -1 are not counted toward the group on a move, and
					// no item notification is raised for them.
					if (instance.Media.Id != -1)
					{
						var item = new MediaItem(instance, group);
						OnMediaItemCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item));
						OnMediaItemCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item));
					}
					_deletedKey = default(T);
					_deletedElementInstance = null;
					return;
				}
				CleanDeletedElementInstance();
				// Fetched again because the flush may have deleted the group for this key.
				group = GetGroup(key);
			}
			if (group == null)
			{
				// A null from OnCreateGroup leaves the instance out of every group.
				group = OnCreateGroup(key);
				if (group == null)
					return;
				// A new group takes its MediaSource from the instance that caused it to be
				// created.
				group.MediaSource = instance.MediaSource;
				MediaGroups.AddGroup(group);
			}
			// Instances with Media.Id -1 can create a group but are neither counted nor announced.
			if (instance.Media.Id != -1)
			{
				group.MediaCount++;
				UpdateStats(instance, group, StatsMergeAction.Add, isSelected);
				var item = new MediaItem(instance, group);
				OnMediaItemCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item));
			}
		}

		/// <summary>
		/// Only one removal is parked at a time, so an earlier one is flushed first. The count and
		/// stats change at once, while the item notification and any group deletion wait for the
		/// queued cleanup or the next add.
		/// </summary>
		protected sealed override void OnInstanceRemoved(ElementInstance instance)
		{
			CleanDeletedElementInstance();
			_deletedElementInstance = instance;
			_deletedKey = SelectKey(instance);
			var group = GetGroup(_deletedKey);
			if (group != null && instance.Media.Id != -1)
			{
				group.MediaCount--;
				UpdateStats(instance, group, StatsMergeAction.Remove, instance.IsSelected);
			 }
			EnsureCleanUpDeletedElementInstance();
		}
		/// <summary>
		/// Stats recorded under the previous selection state (the opposite of the current one) are
		/// removed and then added again under the current state.
		/// </summary>
		protected sealed override void OnInstanceSelectionChanged(ElementInstance instance)
		{
			var key = SelectKey(instance);
			var group = GetGroup(key);
			var isSelected = instance.IsSelected;
			if (group == null)
				return;
			UpdateStats(instance, group, StatsMergeAction.Remove, !isSelected);
			UpdateStats(instance, group, StatsMergeAction.Add, isSelected);
		}
		#endregion
		#region Abstract methods
		protected abstract T SelectKey(ElementInstance instance);
		#endregion

		/// <summary>
		/// When a group is removed by anything other than cleanup, a Remove item notification is
		/// raised for every instance that maps to it. This runs before the base call, because
		/// GetGroup still finds the old group until the base drops it from the lookup.
		/// </summary>
		protected sealed override void OnMediaGroupChanged(NotifyCollectionChangedEventArgs e)
		{
			if (!_ignoreGroupRemove)
			{
				if (e.Action == NotifyCollectionChangedAction.Remove)
				{
					for (int i = e.OldItems.Count - 1; i > -1; i--)
					{
						var oldGroup = (MediaGroup)e.OldItems[i];

						ICollectionView view = CollectionViewSource.GetDefaultView(MediaView);
						foreach (ElementInstance instance in view)
						{
							T key = SelectKey(instance);
							MediaGroup group = GetGroup(key);
							if (oldGroup == group)
								OnMediaItemCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, new MediaItem(instance, oldGroup)));
						}
					}
				}
			}
			base.OnMediaGroupChanged(e);
		}


	}
	/// <summary>
	/// Each created group gets a command that writes its date to the selected items; the command
	/// can execute only when this mapping is a DateTakenGroupMapping.
	/// </summary>
	public abstract class DateGroupMapping : SingleKeyGroupMapping<DateTime>
	{
		private ICommand CreateApplyGroupCommand(DateTime key)
		{
			Action<object> execute = o =>
										 {
											 // The key is captured per group, so each group's
											 // command applies that group's own date.
											 Helpers.Helper.ApplyDateTaken(MediaView.SelectedItems.Cast<ElementInstance>(), key);
										 };
			return new Commands.RelayCommand(execute, o => this is DateTakenGroupMapping);
		}

		protected override MediaGroup OnCreateGroup(DateTime key)
		{
			var group = base.OnCreateGroup(key);
			group.ApplyGroupCommand = CreateApplyGroupCommand(key);
			return group;
		}
	}
	public sealed class DateModifiedGroupMapping : DateGroupMapping
	{
		#region Public methods
		protected override DateTime SelectKey(ElementInstance instance)
		{
			// Date drops the time of day, so 09:00 and 14:30 on the same day share one group.
			return instance.Modified.Date;
		}
		#endregion
	}
	public sealed class DateTakenGroupMapping : DateGroupMapping
	{
		#region Public methods
		protected override DateTime SelectKey(ElementInstance instance)
		{
			return instance.DateTaken.Date;
		}
		#endregion
	}
	/// <summary>
	/// An instance can belong to one group per key from SelectKeys; a parked removal keeps the
	/// instance and the set of its keys that had groups.
	/// </summary>
	public abstract class MultiKeyGroupMapping<T> : GroupMapping<T>
	{
		#region Private properties
		private ElementInstance _deletedElementInstance;
		private readonly HashSet<T> _deletedKeys;

		#endregion
		private bool _ignoreGroupRemove;

		protected MultiKeyGroupMapping(IEqualityComparer<T> comparer = null)
			: base(comparer)
		{
			// A null comparer gives the set default equality, which matches the default chosen by
			// the base constructor.
			_deletedKeys = new HashSet<T>(comparer);
		}

		#region Public methods
		#region Abstract methods
		protected abstract T[] SelectKeys(ElementInstance instance);
		#endregion
		/// <summary>
		/// Builds one MediaItem per parked key and raises them all in a single Remove notification.
		/// With AutoDeleteEmptyGroup, a group whose count is 0 or -1 is deleted while
		/// _ignoreGroupRemove suppresses the duplicate announcements.
		/// </summary>
		protected sealed override void CleanDeletedElementInstance()
		{
			if (_deletedElementInstance == null)
				return;
			if (_deletedKeys.Count > 0)
			{
				var items = new MediaItem[_deletedKeys.Count];
				int i = 0;
				foreach (var key in _deletedKeys)
				{
					MediaGroup group = GetGroup(key);
					items[i++] = new MediaItem(_deletedElementInstance, group);
					if (AutoDeleteEmptyGroup)
					{
						if (group.MediaCount == 0 || group.MediaCount == -1)
						{
							bool tmp = _ignoreGroupRemove;
							try
							{
								_ignoreGroupRemove = true;
								MediaGroups.RemoveGroup(group);
							}
							finally
							{
								_ignoreGroupRemove = tmp;
							}
						}
					}
				}
				OnMediaItemCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, items));
				_deletedKeys.Clear();
			}
			_deletedElementInstance = null;
		}
		/// <summary>
		/// Runs lazily over the live view; an instance matches when any of its keys maps to this
		/// group by reference.
		/// </summary>
		public sealed override IEnumerable<ElementInstance> GetElementInstances(MediaGroup group)
		{
			ICollectionView view = CollectionViewSource.GetDefaultView(MediaView);
			return from ElementInstance instance in view
				   let keys = SelectKeys(instance)
				   let isMatched = keys.Select(GetGroup).Any(currentGroup => ReferenceEquals(currentGroup, @group))
				   where isMatched
				   select instance;
		}

		/// <summary>
		/// Flattens each instance into one MediaItem per key that has a group, leaving out
		/// instances with Media.Id -1.
		/// </summary>
		public sealed override IEnumerator<MediaItem> GetEnumerator()
		{
			return MediaView == null ? Enumerable.Empty<MediaItem>().GetEnumerator() :
				CollectionViewSource.GetDefaultView(MediaView)
					.Cast<ElementInstance>().ToArray().SelectMany(instance =>
					{
						T[] keys = SelectKeys(instance);
						return
							keys.Select(
								key => new { key, group = GetGroup(key) }).
								Where(@t => @t.group != null && instance.Media.Id != -1).
								Select(@t => new MediaItem(instance, @t.group));
					}).GetEnumerator();
		}

		/// <summary>
		/// Keys shared with the parked removal of this same instance are moves: they are taken out
		/// of _deletedKeys and given back their count with a Remove/Add pair. Keys new to the
		/// instance count as fresh additions, and the final flush removes the keys it no longer
		/// has. Example: parked with {A,B}, re-added with {B,C}: B moves, C is added, A is removed.
		/// </summary>
		protected sealed override void OnInstanceAdded(ElementInstance instance)
		{
			// A different instance means the parked one is really gone, so it is flushed before
			// any counting.
			if (!ReferenceEquals(_deletedElementInstance, instance))
				CleanDeletedElementInstance();
			var isSelected = instance.IsSelected;
			foreach (var key in SelectKeys(instance))
			{
				var group = GetGroup(key);
				if (group == null)
				{
					// A newly created group skips the move branch and is counted below as a fresh
					// addition.
					group = OnCreateGroup(key);
					if (group == null)
						continue;
					group.MediaSource = instance.MediaSource;
					MediaGroups.AddGroup(group);
				}
				else if (ReferenceEquals(_deletedElementInstance, instance) && _deletedKeys.Remove(key))
				{
					if (instance.Media.Id == -1)
						continue;
					group.MediaCount++;
					UpdateStats(instance, group, StatsMergeAction.Add, isSelected);
					var item = new MediaItem(instance, group);
					OnMediaItemCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item));
					OnMediaItemCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item));
					continue;
				}
				// Update new group
				if (instance.Media.Id != -1)
				{
					group.MediaCount++;
					var item = new MediaItem(instance, group);
					UpdateStats(instance, group, StatsMergeAction.Add, isSelected);
					OnMediaItemCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item));
				}
			}
			CleanDeletedElementInstance();
		}
		/// <summary>
		/// Every key with a group is parked, even for Media.Id -1, so the cleanup still raises a
		/// Remove notification for it; only the count and stats skip such instances.
		/// </summary>
		protected sealed override void OnInstanceRemoved(ElementInstance instance)
		{
			CleanDeletedElementInstance();
			_deletedElementInstance = instance;
			var isSelected = instance.IsSelected;
			foreach (var key in SelectKeys(instance))
			{
				var group = GetGroup(key);
				if (group != null)
				{
					if (instance.Media.Id != -1)
					{
						group.MediaCount--;
						UpdateStats(instance, group, StatsMergeAction.Remove, isSelected);
					}
					_deletedKeys.Add(key);
				}
			}
			EnsureCleanUpDeletedElementInstance();
		}
		/// <summary>
		/// Per key, stats under the previous selection state are removed and then added again under
		/// the current one.
		/// </summary>
		protected sealed override void OnInstanceSelectionChanged(ElementInstance instance)
		{
			var isSelected = instance.IsSelected;
			var keys = SelectKeys(instance);
			for (int i = keys.Length - 1; i > -1; i--)
			{
				var group = GetGroup(keys[i]);
				if (group == null)
					continue;
				UpdateStats(instance, group, StatsMergeAction.Remove, !isSelected);
				UpdateStats(instance, group, StatsMergeAction.Add, isSelected);
			}
		}

		/// <summary>
		/// Same rule as the single-key version, except that each key of each instance is checked
		/// against the removed group.
		/// </summary>
		protected sealed override void OnMediaGroupChanged(NotifyCollectionChangedEventArgs e)
		{
			if (!this._ignoreGroupRemove)
			{
				if (e.Action == NotifyCollectionChangedAction.Remove)
				{
					for (int i = e.OldItems.Count - 1; i > -1; i--)
					{
						var oldGroup = (MediaGroup)e.OldItems[i];
						ICollectionView view = CollectionViewSource.GetDefaultView(MediaView);
						foreach (ElementInstance item in view)
						{
							var keys = SelectKeys(item);
							for (int k = keys.Length - 1; k > -1; k--)
							{
								var key = keys[k];
								var mediaGroup = GetGroup(key);
								if (oldGroup == mediaGroup)
									OnMediaItemCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, new MediaItem(item, oldGroup)));
							}
						}
					}
				}

			}
			base.OnMediaGroupChanged(e);
		}
		#endregion
	}
}
