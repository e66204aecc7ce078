/*
 * Builds a two-level keyword tree from a keyword group mapping. The top level holds letter items,
 * keyed by a word's first character with diacritics removed and upper-cased, and each letter item
 * holds word items for its media groups. A group with a null key becomes a single top-level word
 * item. Adds, removes and resets on the mapping's MediaGroups, as well as sort direction changes,
 * update the tree. Filter text is debounced for 300 ms and then applied by pruning or re-adding
 * items. TagCollection keeps the top level sorted, so items must be inserted at the position its
 * binary search returns.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Data;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;

using Telranix.MediaExpert.Browser.Commands;
using Telranix.MediaExpert.Browser.Helpers;
using Telranix.MediaExpert.Browser.Indexing;
using Telranix.MediaExpert.Browser.Organizing;
using Telranix.MediaExpert.Browser.Properties;

namespace Telranix.MediaExpert.Browser.Controls
{
    public class TagNavigator : GroupMappedNavigator, IComparer<string>
    {
        #region IComparer<string> Members

        /// <summary>
        /// Null sorts before every letter key whatever the sort direction. Non-null keys are
        /// compared ordinally ignoring case and then scaled by the direction. For example, "a" and
        /// "B" give a negative result, so "A" comes first when ascending.
        /// </summary>
        int IComparer<string>.Compare(string x, string y)
        {
            if (x == null)
            {
                return y == null ? 0 : -1;
            }

            if (y == null)
            {
                return 1;
            }

            return GroupMapping.SortDirectionMultiplicator*StringComparer.OrdinalIgnoreCase.Compare(x, y);
        }

        #endregion

        public static readonly DependencyProperty AutoCompleteSourceProperty =
            DependencyProperty.Register("AutoCompleteSource", typeof (AutoCompleteSource), typeof (TagNavigator),
                                        new UIPropertyMetadata());

        public static readonly DependencyProperty FilterTextProperty =
            DependencyProperty.Register("FilterText", typeof (string), typeof (TagNavigator),
                                        new UIPropertyMetadata(HandleFilterTextChanged));

        /// <summary>
        /// An attached flag for TreeViewItems. Setting it to true wires the tag stamper adorner to
        /// that item's mouse movement, and setting it to false unwires it.
        /// </summary>
        public static readonly DependencyProperty IntegrateTagStamperProperty =
            DependencyProperty.RegisterAttached("IntegrateTagStamper", typeof (bool), typeof (TagNavigator),
                                                new UIPropertyMetadata(HandleIntegrateTagStamperChanged));

        /// <summary>
        /// Holds the TagStamperIntegration created for an item, so the same instance can be
        /// detached when the flag is cleared.
        /// </summary>
        private static readonly DependencyProperty InternalTagStamperIntegrationProperty =
            DependencyProperty.RegisterAttached("InternalTagStamperIntegration", typeof (TagStamperIntegration),
                                                typeof (TagNavigator), new UIPropertyMetadata());

        public static readonly DependencyProperty NewWordProperty =
            DependencyProperty.Register("NewWord", typeof (string), typeof (TagNavigator),
                                        new UIPropertyMetadata(HandleNewWordChanged));

        public static readonly DependencyProperty TagStamperProperty =
            DependencyProperty.Register("TagStamper", typeof (TagStamper), typeof (TagNavigator),
                                        new UIPropertyMetadata());

        public static readonly DependencyProperty WordItemDataTemplateProperty =
            DependencyProperty.Register("WordItemDataTemplate", typeof (DataTemplate), typeof (TagNavigator),
                                        new UIPropertyMetadata());

        /// <summary>
        /// A scratch buffer reused by GetKeyFromGroupKey and emptied after each use.
        /// </summary>
        private readonly StringBuilder _builder;
        /// <summary>
        /// The top-level items: letter items plus the word item for a null-keyed group. The order
        /// must match the comparer, because lookups use binary search.
        /// </summary>
        private readonly TagCollection _items;

        /// <summary>
        /// One shared Reset argument, passed to HandleMediaGroupCollectionChanged to request a full
        /// rebuild.
        /// </summary>
        private static readonly NotifyCollectionChangedEventArgs ResetEventArgs =
            new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);

        /// <summary>
        /// A null filter means every group is shown.
        /// </summary>
        private Predicate<KeywordTag> _filter;
        /// <summary>
        /// Non-null only while a debounced filter change is waiting to fire.
        /// </summary>
        private DispatcherTimer _timer;

        public TagNavigator()
        {
            // Registers this navigator as the tab navigator's child; the most recently constructed
            // instance takes the slot.
            TabTagNavigator.NavigatorChild = this;

            _builder = new StringBuilder();

            _items = new TagCollection(this);

            Helper.SetResourceReference(this, AutoCompleteSourceProperty, "AutoCompleteSourceForTag");
            Helper.SetResourceReference(this, ExpandedHeaderTemplateProperty, "TagNavigatorExpandedHeaderDataTemplate");
            Helper.SetResourceReference(this, TagStamperProperty, "TagStamper");
            Helper.SetResourceReference(this, GroupMappingProperty, "KeywordGroupMapping");

            // The view has no custom sort, so the displayed order is the order of _items that
            // AddTag maintains.
            Items = new ListCollectionView(_items);

            // Disabled until HandleNewWordChanged sees non-blank text in NewWord.
            ApplyCommand = new RelayCommand(HandleApplyCommandExecuted) { IsExecutable = false };
            ClearTagFilterCommand = new RelayCommand(HandleClearTagFilterCommand);
        }

        public RelayCommand ApplyCommand { get; private set; }

        public AutoCompleteSource AutoCompleteSource
        {
            get { return (AutoCompleteSource) GetValue(AutoCompleteSourceProperty); }
            set { SetValue(AutoCompleteSourceProperty, value); }
        }

        public RelayCommand ClearTagFilterCommand { get; private set; }

        private Predicate<KeywordTag> Filter
        {
            set
            {
                // Assigning the same delegate again does nothing. Otherwise Refilter receives the
                // previous filter so it can work out which groups to prune and which to re-add.
                if (_filter == value)
                {
                    return;
                }

                var oldFilter = _filter;

                _filter = value;
                Refilter(oldFilter);
            }
        }

        public string FilterText
        {
            get { return (string) GetValue(FilterTextProperty); }
            set { SetValue(FilterTextProperty, value); }
        }

        public static bool GetIntegrateTagStamper(TreeViewItem treeViewItem)
        {
            // Throws ArgumentNullException for a null item, both here and in the setter.
            if (treeViewItem == null)
            {
                throw new ArgumentNullException("treeViewItem");
            }

            return (bool) treeViewItem.GetValue(IntegrateTagStamperProperty);
        }

        public static void SetIntegrateTagStamper(TreeViewItem treeViewItem, bool value)
        {
            if (treeViewItem == null)
            {
                throw new ArgumentNullException("treeViewItem");
            }

            treeViewItem.SetValue(IntegrateTagStamperProperty, value);
        }

        public string NewWord
        {
            get { return (string) GetValue(NewWordProperty); }
            set { SetValue(NewWordProperty, value); }
        }

        public TagStamper TagStamper
        {
            get { return (TagStamper) GetValue(TagStamperProperty); }
            set { SetValue(TagStamperProperty, value); }
        }

        public DataTemplate WordItemDataTemplate
        {
            get { return (DataTemplate) GetValue(WordItemDataTemplateProperty); }
            set { SetValue(WordItemDataTemplateProperty, value); }
        }

        /// <summary>
        /// Groups rejected by the current filter are not added. A null key becomes a top-level word
        /// item; any other key goes into its letter item, which is created at its sorted position
        /// if it does not exist yet.
        /// </summary>
        private void AddTag(MediaGroup group)
        {
            var predicate = _filter;

            if (predicate != null)
            {
                if (!predicate((KeywordTag) group.Key))
                {
                    return;
                }
            }

            var keyword = (KeywordTag) group.Key;
            int index;

            if (keyword == null)
            {
                // Non-letter items are stored with a null key in TagCollection, so a hit here
                // means the null-keyed word item already exists. At most one such item is
                // inserted.
                index = _items.BinarySearch(null);

                if (index < 0)
                {
                    // When the search misses, ~index is the insertion point that keeps _keys
                    // sorted.
                    _items.Insert(~index, new TagNavigatorWordItem(group, this));
                }

                return;
            }

            var letterKey = GetKeyFromGroupKey(keyword);

            index = _items.BinarySearch(letterKey);

            TagNavigatorLetterItem letterItem;

            if (index < 0)
            {
                letterItem = new TagNavigatorLetterItem(this, letterKey);
                _items.Insert(~index, letterItem);
            }
            else
            {
                letterItem = (TagNavigatorLetterItem) _items[index];
            }

            // Words are appended unsorted; the letter item's view sorts them.
            letterItem.InternalTags.Add(new TagNavigatorWordItem(group, this));
        }

        /// <summary>
        /// Returns null for a null key. An empty word, or one whose first character is not a letter
        /// or digit, goes to the "others" group name. Otherwise the first character is decomposed,
        /// its non-spacing marks are dropped, and the rest is upper-cased. For example, "éclair"
        /// gives 'é', which becomes 'e' plus a combining accent, then "e", then "E".
        /// </summary>
        private string GetKeyFromGroupKey(KeywordTag groupKey)
        {
            if (groupKey == null)
            {
                return null;
            }

            var word = groupKey.Word;

            if (word.Length == 0 || !char.IsLetterOrDigit(word[0]))
            {
                return Resources.OthersLetterTagGroupName;
            }

            var c = word[0].ToString().Normalize(NormalizationForm.FormD);

            var len = c.Length;

            if (len > 0)
            {
                for (var i = 0; i < len; i++)
                {
                    var ch = c[i];

                    if (char.GetUnicodeCategory(ch) == UnicodeCategory.NonSpacingMark)
                    {
                        continue;
                    }

                    _builder.Append(ch);
                }

                c = _builder.ToString();
                // Empties the shared builder so the next call starts clean.
                _builder.Length = 0;
            }

            return c.ToUpperInvariant();
        }

        private void HandleApplyCommandExecuted(object obj)
        {
            var value = NewWord.Trim();

            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            // A null result is treated as "the tag already exists", and the user is shown an error
            // message with the window's title.
            var tag = KeywordTagService.Current.AddKeyword(value);

            if (tag == null)
            {
                Helper.GetService<IMessageDialogService>()
                    .Show(string.Format(Resources.TagAlreadyExists, value),
                          Application.Current.MainWindow.Title,
                          MessageBoxButton.OK,
                          MessageBoxImage.Hand,
                          MessageBoxResult.OK);

                return;
            }

            // Clearing NewWord also disables ApplyCommand through HandleNewWordChanged.
            NewWord = null;
        }

        private void HandleClearTagFilterCommand(object obj)
        {
            FilterText = null;
        }

        /// <summary>
        /// Debounces typing. The first change creates a timer; each later change within 300 ms
        /// stops and restarts it. When it fires, the filter reads FilterText as it is at that
        /// moment and matches words that contain it, ignoring case (for example, "sum" matches
        /// "Summer"). The timer is then stopped and discarded, so the next change creates a new
        /// one.
        /// </summary>
        private static void HandleFilterTextChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var navigator = (TagNavigator) o;

            if (navigator._timer == null)
            {
                navigator._timer = new DispatcherTimer(DispatcherPriority.Background)
                             {
                                 Interval = TimeSpan.FromMilliseconds(300)
                             };
                navigator._timer.Tick +=
                    (o1, e1) =>
                        {
                            var filter = navigator.FilterText;

                            // Empty text removes the filter. The predicate rejects null keys and
                            // empty words.
                            navigator.Filter = string.IsNullOrEmpty(filter)
                                         ? null
                                         : new Predicate<KeywordTag>(k1 =>
                                            k1 != null
                                            && !string.IsNullOrEmpty(k1.Word)
                                            && k1.Word.IndexOf(filter, StringComparison.OrdinalIgnoreCase) > -1);

                            navigator._timer.Stop();
                            navigator._timer = null;
                        };
            }
            else
            {
                navigator._timer.Stop();
            }

            navigator._timer.Start();
        }

        private static void HandleIntegrateTagStamperChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var item = (TreeViewItem) o;

            if (item == null)
            {
                return;
            }

            // Integration is attached only when the item's DataContext is a TagNavigator.
            if ((bool) e.NewValue)
            {
                if (!(item.DataContext is TagNavigator))
                {
                    return;
                }

                var i = new TagStamperIntegration();

                i.Attach(item);
                o.SetValue(InternalTagStamperIntegrationProperty, i);

                return;
            }

            // Turning the flag off detaches the stored integration, if there is one, and clears
            // it.
            var i1 = (TagStamperIntegration) o.GetValue(InternalTagStamperIntegrationProperty);

            if (i1 == null)
            {
                return;
            }

            i1.Detach(item);
            o.ClearValue(InternalTagStamperIntegrationProperty);
        }

        private static void HandleNewWordChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var navigator = (TagNavigator) o;
            var value = (string) e.NewValue;

            if (value != null)
            {
                value = value.Trim();
            }

            // Text that is only whitespace, such as "   ", trims to empty and disables the
            // command.
            navigator.ApplyCommand.IsExecutable = !string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// Adds and removes are applied one group at a time. A reset clears the tree and rebuilds
        /// it from the current mapping, with AddTag reapplying the filter. Replace throws
        /// NotSupportedException. Move is ignored because the tree order comes from the keys, not
        /// from positions in the source.
        /// </summary>
        private void HandleMediaGroupCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            int i;
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:

                    for (i = e.NewItems.Count - 1; i > -1; i--)
                    {
                        AddTag((MediaGroup) e.NewItems[i]);
                    }

                    break;

                case NotifyCollectionChangedAction.Remove:

                    for (i = e.OldItems.Count - 1; i > -1; i--)
                    {
                        RemoveTag((MediaGroup) e.OldItems[i]);
                    }

                    break;
                case NotifyCollectionChangedAction.Reset:

                    _items.Clear();

                    var groupMapping = GroupMapping;
                    var collection = groupMapping == null ? null : groupMapping.MediaGroups;

                    if (collection != null)
                    {
                        foreach (var group in collection)
                        {
                            AddTag(group);
                        }
                    }

                    break;
                case NotifyCollectionChangedAction.Replace:

                    throw new NotSupportedException();

                case NotifyCollectionChangedAction.Move:

                    break;
            }
        }

        private void HandleSortDirectionChanged(object sender, SortDirectionEventArgs e)
        {
            // A new direction changes the comparer's results, which would break the sorted order
            // that binary search depends on, so the whole tree is rebuilt.
            HandleMediaGroupCollectionChanged(null, ResetEventArgs);
        }

        /// <summary>
        /// Unsubscribes from the old mapping, subscribes to the new one, then rebuilds the tree
        /// from it, or leaves it empty when there is no mapping.
        /// </summary>
        protected override void OnGroupMappingChanged(GroupMapping oldValue, GroupMapping newValue)
        {
            if (oldValue != null)
            {
                oldValue.MediaGroups.CollectionChanged -= HandleMediaGroupCollectionChanged;
                oldValue.SortDirectionChanged -= HandleSortDirectionChanged;
            }

            if (newValue != null)
            {
                newValue.SortDirectionChanged += HandleSortDirectionChanged;
                newValue.MediaGroups.CollectionChanged += HandleMediaGroupCollectionChanged;
            }

            HandleMediaGroupCollectionChanged(null, ResetEventArgs);
        }

        /// <summary>
        /// The first pass prunes: the null-keyed word item is removed, and then any word the new
        /// filter rejects, and any letter item left empty. The second pass runs only if there was
        /// an old filter; it offers AddTag the groups the old filter had hidden. For example, going
        /// from "su" to "sum" prunes "Sunday" and adds nothing. Going from "sum" to no filter skips
        /// pruning and adds back everything "sum" had hidden.
        /// </summary>
        private void Refilter(Predicate<KeywordTag> oldFilter)
        {
            var groupMapping = GroupMapping;

            if (groupMapping == null)
            {
                return;
            }

            if (_filter != null)
            {
                for (var index1 = _items.Count - 1; index1 > -1; index1--)
                {
                    var wordItem = _items[index1] as TagNavigatorLetterItem;

                    if (wordItem == null)
                    {
                        _items.RemoveAt(index1);

                        continue;
                    }

                    var collection = wordItem.InternalTags;

                    for (var index2 = collection.Count - 1; index2 > -1; index2--)
                    {
                        if (_filter(((KeywordTag) collection[index2].MediaGroup.Key)))
                        {
                            continue;
                        }

                        collection.RemoveAt(index2);
                    }

                    if (collection.Count == 0)
                    {
                        _items.RemoveAt(index1);
                    }
                }
            }

            if (oldFilter == null)
            {
                return;
            }

            foreach (var group in groupMapping.MediaGroups)
            {
                var key = (KeywordTag) group.Key;

                if (oldFilter(key))
                {
                    continue;
                }

                AddTag(group);
            }
        }

        private void RemoveTag(MediaGroup group)
        {
            var keyword = (KeywordTag) group.Key;

            // The keyword leaves the stamper collection even when the filter keeps it out of the
            // tree.
            TagStamper.TagStamperCollection.Remove(keyword);

            var predicate = _filter;

            if (predicate != null)
            {
                // A group the filter rejects was never in the tree, so there is nothing more to
                // remove.
                if (!predicate(keyword))
                {
                    return;
                }
            }

            var letterKey = GetKeyFromGroupKey(keyword);
            var index = _items.BinarySearch(letterKey);

            if (index < 0)
            {
                return;
            }

            if (keyword == null)
            {
                // A null keyword searches with a null key, which finds the top-level word item
                // itself.
                _items.RemoveAt(index);

                return;
            }

            var letterItem = (TagNavigatorLetterItem) _items[index];
            var collection = letterItem.InternalTags;

            for (var i = collection.Count - 1; i > -1; i--)
            {
                // Matching is by group reference; only the first match is removed.
                if (collection[i].MediaGroup != group)
                {
                    continue;
                }

                collection.RemoveAt(i);
                break;
            }

            if (collection.Count == 0)
            {
                _items.RemoveAt(index);
            }
        }

        #region Nested type: TagCollection

        /// <summary>
        /// An observable list that keeps _keys index-aligned with its items. Letter items
        /// contribute their LetterKey, and every other item contributes null. BinarySearch is only
        /// valid while the items are ordered by the same comparer.
        /// </summary>
        private sealed class TagCollection : ObservableCollection<object>
        {
            private readonly IComparer<string> _comparer;
            private readonly List<string> _keys;

            public TagCollection(IComparer<string> comparer)
            {
                _comparer = comparer;
                _keys = new List<string>();
            }

            internal int BinarySearch(string letterKey)
            {
                return _keys.BinarySearch(letterKey, _comparer);
            }

            protected override void ClearItems()
            {
                base.ClearItems();

                _keys.Clear();
            }

            protected override void InsertItem(int index, object item)
            {
                var letterItem = item as TagNavigatorLetterItem;
                var key = letterItem == null ? null : letterItem.LetterKey;

                // The key is inserted before the base insert raises CollectionChanged, so _keys
                // already lines up when handlers run; the same holds for removal.
                _keys.Insert(index, key);

                base.InsertItem(index, item);
            }

            protected override void RemoveItem(int index)
            {
                _keys.RemoveAt(index);

                base.RemoveItem(index);
            }
        }

        #endregion

        #region Nested type: TagStamperIntegration

        /// <summary>
        /// Attached to one tree item. While the tag stamper is active, its adorner is shown when
        /// the mouse enters, follows the mouse position relative to the main window, and is
        /// collapsed on leave.
        /// </summary>
        private class TagStamperIntegration
        {
            private TagStamper _tagStamper;

            internal void Attach(TreeViewItem item)
            {
                // The stamper is looked up from application resources at attach time and released
                // on detach.
                _tagStamper = (TagStamper) Application.Current.FindResource("TagStamper");
                item.MouseEnter += HandleMouseEnter;
                item.MouseLeave += HandleMouseLeave;
                item.MouseMove += HandleMouseMove;
            }

            internal void Detach(TreeViewItem item)
            {
                item.MouseEnter -= HandleMouseEnter;
                item.MouseLeave -= HandleMouseLeave;
                item.MouseMove -= HandleMouseMove;

                _tagStamper = null;
            }

            private void HandleMouseEnter(object sender, MouseEventArgs e)
            {
                if (!_tagStamper.IsActive)
                {
                    return;
                }

                var location = e.GetPosition(Application.Current.MainWindow);

                _tagStamper.TagStamperAdorner.SetPosition(location.X, location.Y);
                _tagStamper.TagStamperAdorner.Visibility = Visibility.Visible;
            }

            private void HandleMouseLeave(object sender, MouseEventArgs e)
            {
                if (!_tagStamper.IsActive)
                {
                    return;
                }

                if (_tagStamper.TagStamperAdorner != null)
                {
                    _tagStamper.TagStamperAdorner.Visibility = Visibility.Collapsed;
                }
            }

            private void HandleMouseMove(object sender, MouseEventArgs e)
            {
                if (!_tagStamper.IsActive)
                {
                    return;
                }

                var location = e.GetPosition(Application.Current.MainWindow);

                _tagStamper.TagStamperAdorner.SetPosition(location.X, location.Y);
            }
        }

        #endregion
    }
}
