/*
 * Sorts the instances of a MediaView into groups; subclasses decide the groups through Compare,
 * GetElementInstances, the enumerator and the OnInstance and OnReset hooks. Setting MediaView
 * moves the three view subscriptions from the old view to the new one, calls OnInitialized the
 * first time only, and always ends in OnReset. View changes then reach the subclass as single add,
 * remove and selection calls, while a collection Reset or a new filter rebuilds everything through
 * OnReset. MediaGroupCollection keeps the groups in Compare order, is re-sorted when SortDirection
 * changes, reports every change to OnMediaGroupChanged, and can hold back its own notifications
 * while IsDefer is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Telranix.MediaExpert.Browser.Organizing
{
    /// <summary>
    /// How an instance entered or left a group, for group statistics.
    /// </summary>
    public enum StatsMergeAction
    {
        Add,
        Remove
    }

    /// <summary>
    /// A statistic kept per group (for example counts of selected items), fed as instances come
    /// and go.
    /// </summary>
    public interface IMediaGroupStats
    {
        void Reset(MediaGroup group);

        void Inspect(ElementInstance instance, MediaGroup group, StatsMergeAction action, bool isSelected);
    }

    /// <summary>
    /// Sorts the instances of a MediaView into MediaGroups. Follows the view: added, removed and
    /// re-selected instances, and a rebuild when the view is reset or re-filtered.
    /// </summary>
    public abstract class GroupMapping : DependencyObject, IEnumerable<MediaItem>, IComparer<MediaGroup>
    {
        /// <summary>
        /// Each change of view is handled by HandleMediaViewChanged.
        /// </summary>
        public static readonly DependencyProperty MediaViewProperty = DependencyProperty.Register("MediaView", typeof(MediaView), typeof(GroupMapping), new PropertyMetadata(null, HandleMediaViewChanged));
        /// <summary>
        /// Default Ascending; a change re-sorts MediaGroups and raises SortDirectionChanged with
        /// the new direction.
        /// </summary>
        public static readonly DependencyProperty SortDirectionProperty = DependencyProperty.Register("SortDirection", typeof(ListSortDirection), typeof(GroupMapping), new PropertyMetadata(ListSortDirection.Ascending, HandleSortDirectionChanged));
        /// <summary>
        /// A plain flag with no change callback.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(GroupMapping), new PropertyMetadata(false));

        /// <summary>
        /// Makes OnInitialized run once, on the first change of MediaView.
        /// </summary>
        private bool _isInitialized;

        protected GroupMapping()
        {
            AutoDeleteEmptyGroup = true;
            // The collection gets this mapping as owner, so its sorting uses Compare and its
            // changes reach OnMediaGroupChanged.
            MediaGroups = new MediaGroupCollection(this);
            ElementStats = new Collection<IMediaGroupStats>();
        }

        public event NotifyCollectionChangedEventHandler MediaItemCollectionChanged;

        public event EventHandler<SortDirectionEventArgs> SortDirectionChanged;

        public bool AutoDeleteEmptyGroup { get; set; }

        public Collection<IMediaGroupStats> ElementStats { get; private set; }

        public MediaGroupCollection MediaGroups { get; private set; }

        public MediaView MediaView
        {
            get { return (MediaView)GetValue(MediaViewProperty); }
            set { SetValue(MediaViewProperty, value); }
        }

        public ListSortDirection SortDirection
        {
            get { return (ListSortDirection)GetValue(SortDirectionProperty); }
            set { SetValue(SortDirectionProperty, value); }
        }

        public int SortDirectionMultiplicator
        {
            // A Compare can multiply its result by this: a raw result of 3 becomes -3 when the
            // direction is Descending, which reverses the order.
            get { return SortDirection == ListSortDirection.Ascending ? 1 : -1; }
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        /// <summary>
        /// AddGroup and MediaGroupCollection.Sort both order the groups by this; a group comparing
        /// equal to others is inserted after them.
        /// </summary>
        public abstract int Compare(MediaGroup x, MediaGroup y);

        public abstract IEnumerable<ElementInstance> GetElementInstances(MediaGroup group);

        public abstract IEnumerator<MediaItem> GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Makes the first instance of the group the current item of the view.
        /// </summary>
        public void Navigate(MediaGroup group)
        {
            var view = MediaView;
            if (view == null) return;
            // MoveCurrentTo works on the view's default collection view, the same one
            // ApplySearchFilter filters; an empty group passes null.
            CollectionViewSource.GetDefaultView(view).MoveCurrentTo(GetElementInstances(group).FirstOrDefault());
        }

        /// <summary>
        /// Selects exactly the instances of the group.
        /// </summary>
        public void SelectGroup(MediaGroup group)
        {
            var view = MediaView;
            if (view == null) return;
            // The old selection is cleared first; the group's instances are copied before
            // selecting them, so changes caused by selecting do not disturb the enumeration.
            view.UnSelectAll();
            foreach (var instance in GetElementInstances(group).ToArray())
                instance.IsSelected = true;
        }

        protected virtual void OnInitialized()
        {
        }

        protected abstract void OnInstanceAdded(ElementInstance instance);

        protected abstract void OnInstanceRemoved(ElementInstance instance);

        protected abstract void OnInstanceSelectionChanged(ElementInstance instance);

        protected virtual void OnMediaGroupChanged(NotifyCollectionChangedEventArgs e)
        {
        }

        protected virtual void OnMediaItemCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            var handler = MediaItemCollectionChanged;
            if (handler != null) handler(this, e);
        }

        protected abstract void OnReset();

        private static void HandleMediaViewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var mapping = (GroupMapping)d;
            var oldView = (MediaView)e.OldValue;
            var newView = (MediaView)e.NewValue;
            if (oldView != null)
            {
                // The old view is released first, so the mapping never follows two views at once.
                oldView.CollectionChanged -= mapping.HandleViewCollectionChanged;
                oldView.SelectionChanged -= mapping.HandleViewSelectionChanged;
                oldView.FilterChanged -= mapping.HandleViewFilterChanged;
            }
            if (!mapping._isInitialized)
            {
                mapping._isInitialized = true;
                // Runs before the new view is subscribed and before the first OnReset.
                mapping.OnInitialized();
            }
            if (newView != null)
            {
                newView.CollectionChanged += mapping.HandleViewCollectionChanged;
                newView.SelectionChanged += mapping.HandleViewSelectionChanged;
                newView.FilterChanged += mapping.HandleViewFilterChanged;
            }
            // Runs for every change, including a change to null, so the groups are rebuilt for the
            // new view or for none.
            mapping.OnReset();
        }

        private static void HandleSortDirectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var mapping = (GroupMapping)d;
            // Sorts in place with moves, so observers get Move notifications rather than a Reset
            // unless IsDefer is set.
            mapping.MediaGroups.Sort();
            var handler = mapping.SortDirectionChanged;
            if (handler != null) handler(mapping, new SortDirectionEventArgs((ListSortDirection)e.NewValue));
        }

        private void HandleViewCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Every item in the event is cast to ElementInstance; a Move action matches no
                    // case and calls nothing.
                    foreach (ElementInstance instance in e.NewItems) OnInstanceAdded(instance);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (ElementInstance instance in e.OldItems) OnInstanceRemoved(instance);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    // Removal comes before the add; MediaView refreshes an instance by replacing
                    // it with itself, so a refreshed instance is taken out and put back and can
                    // land in a group matching its new values.
                    foreach (ElementInstance instance in e.OldItems) OnInstanceRemoved(instance);
                    foreach (ElementInstance instance in e.NewItems) OnInstanceAdded(instance);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // A Reset carries no items, so the groups are rebuilt from the view as a
                    // whole.
                    OnReset();
                    break;
            }
        }

        private void HandleViewSelectionChanged(object sender, Indexing.ElementInstanceSelectionChangedEventArgs e)
        {
            // Selection changes of the view arrive here one instance at a time.
            OnInstanceSelectionChanged(e.ElementInstance);
        }

        private void HandleViewFilterChanged(object sender, EventArgs e)
        {
            // ApplySearchFilter raises FilterChanged after changing which instances are accepted,
            // so the groups are rebuilt.
            OnReset();
        }

        /// <summary>
        /// The groups of a mapping, kept sorted by the mapping's comparer.
        /// </summary>
        public sealed class MediaGroupCollection : ObservableCollection<MediaGroup>
        {
            private readonly GroupMapping _owner;

            internal MediaGroupCollection(GroupMapping owner)
            {
                _owner = owner;
            }

            /// <summary>
            /// While true, no change is reported; setting it back to false reports a Reset.
            /// </summary>
            public bool IsDefer
            {
                get { return _isDefer; }
                set
                {
                    // Setting the same value again does nothing, so no extra Reset is sent.
                    if (_isDefer == value) return;
                    _isDefer = value;
                    // Goes straight to the base class, so this one Reset reaches listeners of the
                    // collection but not OnMediaGroupChanged.
                    if (!value) base.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                }
            }
            private bool _isDefer;

            /// <summary>
            /// Inserts the group at its sorted place.
            /// </summary>
            public void AddGroup(MediaGroup group)
            {
                // Scans past every group that compares lower or equal. Example: groups keyed 1, 3,
                // 5 and a new group keyed 3: the scan passes 1 and 3, stops at 5 and inserts at
                // index 2.
                int i = 0;
                while (i < Count && _owner.Compare(this[i], group) <= 0) i++;
                InsertItem(i, group);
            }

            public void RemoveGroup(MediaGroup group)
            {
                // A group that is not in the collection is ignored.
                int i = IndexOf(group);
                if (i >= 0) RemoveItem(i);
            }

            public void Sort()
            {
                // Sorts a copy; List.Sort is not stable, so groups that compare equal may change
                // their relative order.
                var sorted = this.ToList();
                sorted.Sort(_owner.Compare);
                for (int i = 0; i < sorted.Count; i++)
                {
                    // Positions before i are already settled, so each group is found at i or
                    // later. Example: C, A, B: A moves from 1 to 0 giving A, C, B; then B moves
                    // from 2 to 1, and C is already in place.
                    int oldIndex = IndexOf(sorted[i]);
                    if (oldIndex != i) MoveItem(oldIndex, i);
                }
            }

            protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
            {
                // The owner hears every change, even while notifications are deferred.
                _owner.OnMediaGroupChanged(e);
                if (!_isDefer) base.OnCollectionChanged(e);
            }
        }
    }
}
