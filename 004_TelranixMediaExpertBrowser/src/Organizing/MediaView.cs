/*
 * Merges the instances of every added MediaSource into one observable list and keeps SelectedItems
 * in step with their selection. AddSource subscribes to a source's Instances and events and copies
 * its current instances; later additions and removals arrive through HandleInstancesChanged, and a
 * refresh is turned into a Replace of the instance by itself. ApplySearchFilter puts a predicate
 * on the default collection view and raises FilterChanged, and setting GroupMapping points the
 * mapping at this view, so the mapping follows its changes, selection and filter. Current returns
 * the first view created.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Data;
using Telranix.MediaExpert.Browser.Indexing;

namespace Telranix.MediaExpert.Browser.Organizing
{
    /// <summary>
    /// The instances of every shown MediaSource in one list, with the selection and the search
    /// filter the browser applies to them.
    /// </summary>
    public sealed class MediaView : ObservableCollection<ElementInstance>
    {
        /// <summary>
        /// The first MediaView constructed, or one created on demand by Current.
        /// </summary>
        private static MediaView _current;
        private SearchFilter _searchFilter;
        private GroupMapping _groupMapping;
        /// <summary>
        /// Paths compared without regard to case; an entry is removed when it matches, so each one
        /// selects an instance only once.
        /// </summary>
        private readonly HashSet<string> _selectingFilenames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The first view made (for example the shell's "MediaView" resource) becomes Current.
        /// </summary>
        public MediaView()
        {
            // Only the first constructor call sets Current; later views leave it unchanged.
            if (_current == null) _current = this;
            SelectedItems = new ObservableCollection<ElementInstance>();
            Sources = new ObservableCollection<MediaSource>();
        }

        public static MediaView Current
        {
            get { return _current ?? (_current = new MediaView()); }
        }

        /// <summary>
        /// ObservableCollection declares PropertyChanged as protected; this makes the same event
        /// public.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged
        {
            add { base.PropertyChanged += value; }
            remove { base.PropertyChanged -= value; }
        }

        public event EventHandler FilterChanged;

        public event EventHandler IsPresentChanged;

        public event EventHandler<ElementInstanceSelectionChangedEventArgs> SelectionChanged;

        public ObservableCollection<ElementInstance> SelectedItems { get; private set; }

        public ObservableCollection<MediaSource> Sources { get; private set; }

        public Filter Filter
        {
            // Null while no search filter is applied.
            get { return _searchFilter == null ? null : _searchFilter.Filter; }
        }

        public bool IsFiltered
        {
            get { return _searchFilter != null; }
        }

        public GroupMapping GroupMapping
        {
            get { return _groupMapping; }
            set
            {
                if (_groupMapping == value) return;
                _groupMapping = value;
                // Setting the mapping's MediaView subscribes it to this view and makes it rebuild
                // its groups.
                if (value != null) value.MediaView = this;
                OnPropertyChanged(new PropertyChangedEventArgs("GroupMapping"));
            }
        }

        /// <summary>
        /// Shows only the instances the filter accepts; null shows all of them again. FilterChanged is raised
        /// only on a change, so its handlers may apply a filter again (the result pane clears it on closing).
        /// </summary>
        public void ApplySearchFilter(SearchFilter searchFilter)
        {
            if (searchFilter == _searchFilter) return;
            _searchFilter = searchFilter;
            // Only the default collection view is filtered; setting its Filter makes that view
            // re-evaluate every item.
            CollectionViewSource.GetDefaultView(this).Filter = searchFilter == null ? null : new Predicate<object>(searchFilter.IsAccepted);
            var handler = FilterChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        public void AddSource(MediaSource mediaSource)
        {
            // A source already added is ignored, so its handlers are never attached twice.
            if (Sources.Contains(mediaSource)) return;
            Sources.Add(mediaSource);
            mediaSource.Instances.CollectionChanged += HandleInstancesChanged;
            mediaSource.ElementInstanceChanged += HandleElementInstanceChanged;
            mediaSource.SelectionChanged += HandleSourceSelectionChanged;
            mediaSource.IsPresentChanged += HandleSourceIsPresentChanged;
            // Instances already present are copied in directly; later ones arrive through
            // HandleInstancesChanged.
            foreach (var instance in mediaSource.Instances) Add(instance);
        }

        public void RemoveSource(MediaSource mediaSource)
        {
            if (!Sources.Remove(mediaSource)) return;
            mediaSource.Instances.CollectionChanged -= HandleInstancesChanged;
            mediaSource.ElementInstanceChanged -= HandleElementInstanceChanged;
            mediaSource.SelectionChanged -= HandleSourceSelectionChanged;
            mediaSource.IsPresentChanged -= HandleSourceIsPresentChanged;
            // Copied first because Remove changes this collection; each instance also leaves
            // SelectedItems.
            foreach (var instance in this.Where(i => i.MediaSource == mediaSource).ToArray())
            {
                SelectedItems.Remove(instance);
                Remove(instance);
            }
        }

        public void ClearSources()
        {
            // Copied first because RemoveSource changes Sources.
            foreach (var source in Sources.ToArray()) RemoveSource(source);
        }

        /// <summary>
        /// The instance of this file is selected when it comes into the view (a file being moved or copied there).
        /// </summary>
        public void AddSelectingElementInstanceFilename(string filename)
        {
            _selectingFilenames.Add(filename);
        }

        public void UnSelectAll()
        {
            foreach (var instance in SelectedItems.ToArray()) instance.IsSelected = false;
        }

        private void HandleInstancesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // OldItems or NewItems is null for actions that carry none, such as Reset; Remove and
            // Replace come in through OldItems.
            if (e.OldItems != null)
                foreach (ElementInstance instance in e.OldItems)
                {
                    SelectedItems.Remove(instance);
                    Remove(instance);
                }
            if (e.NewItems != null)
                foreach (ElementInstance instance in e.NewItems)
                {
                    // The Contains check keeps an instance from appearing twice.
                    if (!Contains(instance)) Add(instance);
                    // The key is the first Filepath entry combined with Filename, with a null name
                    // as empty. Example: "D:\Photos" and "a.jpg" give "D:\Photos\a.jpg", which
                    // also matches a registered "d:\photos\A.JPG"; the entry is removed and the
                    // instance selected.
                    if (instance.Filepath != null && instance.Filepath.Length > 0 &&
                        _selectingFilenames.Remove(Path.Combine(instance.Filepath[0], instance.Filename ?? "")))
                        instance.IsSelected = true;
                }
        }

        /// <summary>
        /// A refreshed instance is replaced by itself, so groups and views take its new values.
        /// </summary>
        private void HandleElementInstanceChanged(ElementInstanceChangedArgs e)
        {
            // Additions and removals arrive through Instances.CollectionChanged, so only refreshes
            // are handled here.
            if (e.Action != ElementInstanceChangedAction.Refresh) return;
            int i = IndexOf(e.ElementInstance);
            // SetItem with the same object raises a Replace whose old and new item are that
            // instance, which GroupMapping handles as a remove followed by an add.
            if (i >= 0) SetItem(i, e.ElementInstance);
        }

        private void HandleSourceSelectionChanged(object sender, ElementInstanceSelectionChangedEventArgs e)
        {
            var instance = e.ElementInstance;
            // Adds only when missing, so a repeated selection event does not duplicate the entry.
            if (instance.IsSelected)
            {
                if (!SelectedItems.Contains(instance)) SelectedItems.Add(instance);
            }
            else
                SelectedItems.Remove(instance);
            var handler = SelectionChanged;
            // Raised again with the view as sender, after SelectedItems is updated; GroupMapping
            // passes it to OnInstanceSelectionChanged.
            if (handler != null) handler(this, e);
        }

        private void HandleSourceIsPresentChanged(object sender, EventArgs e)
        {
            var handler = IsPresentChanged;
            // Raised with this view as sender, so handlers are not told which source changed.
            if (handler != null) handler(this, e);
        }
    }
}
