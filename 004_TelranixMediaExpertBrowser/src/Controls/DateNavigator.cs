/*
 * Builds a year, month and day tree from the media groups of a date-based group mapping, and lets
 * the user jump to a given date. The single DateNavigator listens to the mapping's MediaGroups
 * collection. Each added group is filed by its DateTime key under a DateNavigatorYearItem and a
 * DateNavigatorMonthItem, and removals prune any month or year that becomes empty. Every level
 * shows its children through a ListCollectionView whose CustomSort is that level's own comparer.
 * When the mapping's sort direction changes, those comparers are assigned again so the views
 * re-sort. The navigation commands at each level end by running a MediaGroup's NavigateCommand.
 */
namespace Telranix.MediaExpert.Browser.Controls
{
    using System;
    using System.Collections;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Input;
    using Telranix.MediaExpert.Browser.Commands;
    using Telranix.MediaExpert.Browser.Helpers;
    using Telranix.MediaExpert.Browser.Organizing;

    /// <summary>
    /// Allows to select which photo date to browse from a list.
    /// </summary>
    public class DateNavigator : GroupMappedNavigator, IComparer
    {
        #region Static Fields

        /// <summary>
        /// Singleton.
        /// </summary>
        public static readonly DateNavigator Instance = new DateNavigator();

        /// <summary>
        /// Written only in OnGroupMappingChanged, and only when the new mapping is a
        /// DateGroupMapping: true for a DateTakenGroupMapping, false for any other date mapping.
        /// Assigning a non-date mapping leaves the last value in place.
        /// </summary>
        private static bool _isGroupMappedByDateTaken;

        #endregion

        #region Fields

        /// <summary>
        /// Year items kept in the order they were first added. The on-screen order comes from
        /// Items, whose CustomSort is this navigator.
        /// </summary>
        private readonly ObservableCollection<DateNavigatorYearItem> _years;

        #endregion

        #region Constructors

        /// <summary>
        /// The order matters. _years and Items must exist before GroupMapping is assigned, because
        /// that assignment runs OnGroupMappingChanged, which sets Items.CustomSort and clears and
        /// refills _years.
        /// </summary>
        private DateNavigator()
        {
            TabDateNavigator.NavigatorChild = this;
            NavigateToDateCommand = new RelayCommand(HandleNavigateToDateCommand);
            _years = new ObservableCollection<DateNavigatorYearItem>();
            Items = new ListCollectionView(_years) {CustomSort = this};
            MediaView mv = MediaView.Current;
            var dgm = mv.GroupMapping as DateGroupMapping;
            // Takes the current view's mapping if it is date-based, otherwise the
            // DateTakenGroupMapping resource. This assignment subscribes to the mapping and fills
            // the tree.
            GroupMapping = dgm ?? (GroupMapping) Application.Current.FindResource("DateTakenGroupMapping");
            // Fires for any MediaView property change, not only GroupMapping. The handler filters
            // by mapping type.
            mv.PropertyChanged += HandleMediaViewPropertyChanged;

            Helper.SetResourceReference(this, ExpandedHeaderTemplateProperty,
                "DateNavigatorExpandedHeaderDataTemplate");
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets a value indicating whether the currently applied <see cref="GroupMapping"/>
        /// is date-taken based (and not file date based).
        /// </summary>
        public static bool IsGroupMappedByDateTaken
        {
            get { return _isGroupMappedByDateTaken; }
        }

        /// <summary>
        /// Gets or sets a <see cref="RelayCommand"/> that instantly navigates to
        /// a specified <see cref="DateTime"/>. The command parameter must be of the
        /// correct type.
        /// <para/>
        /// Date multi values might change in the mean time.
        /// </summary>
        public RelayCommand NavigateToDateCommand { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Groups with a null key are skipped. A non-null key must be a boxed DateTime, or the cast
        /// throws. For example, a group whose key falls in month 3 of year Y is appended to the
        /// days of Y's month-3 item, and those items are created first if they are missing.
        /// </summary>
        private void AddGroup(MediaGroup group)
        {
            DateTime? dt = (DateTime?) group.Key;
            if (!dt.HasValue)
            {
                return;
            }

            // Find the year.
            DateTime time = dt.Value;
            int year = time.Year;
            int month = time.Month;
            DateNavigatorYearItem yearv =
                _years.FirstOrDefault(yy => yy.Value == year);

            // A new year is appended at the end of _years. Its displayed position is decided by
            // Compare through the view.
            if (yearv == null)
            {
                yearv = new DateNavigatorYearItem(year);
                _years.Add(yearv);
            }

            // Find the month.
            DateNavigatorMonthItem monthv = yearv.InternalMonths.FirstOrDefault(mm => mm.Value == month);

            if (monthv == null)
            {
                // The month item takes its year, month number and month name from the full key.
                monthv = new DateNavigatorMonthItem(dt.Value);
                yearv.InternalMonths.Add(monthv);
            }

            // Add the day.
            monthv.InternalDays.Add(group);
        }

        /// <summary>
        /// Orders year items by number, multiplied by the mapping's SortDirectionMultiplicator. For
        /// example, years Y and Y+1 compare as -1; with a multiplier of -1 they compare as 1, so
        /// later years come first. GroupMapping must be non-null when the view sorts.
        /// </summary>
        int IComparer.Compare(object x, object y)
        {
            var py = (DateNavigatorYearItem) x;
            var sl = (DateNavigatorYearItem) y;

            return py.Value.CompareTo(sl.Value)*GroupMapping.SortDirectionMultiplicator;
        }

        /// <summary>
        /// Makes the application's MediaView use this navigator's mapping before looking for the
        /// group. The parameter must be a boxed DateTime, or the unboxing throws.
        /// </summary>
        private void HandleNavigateToDateCommand(object obj)
        {
            SetGroupMapping();

            var date = (DateTime) obj;
            // Needs an exact DateTime match with a group key, down to the tick. A date with a
            // different time of day finds nothing, and the command then does nothing.
            MediaGroup group = GroupMapping.MediaGroups.FirstOrDefault(g => g.Key != null && (DateTime) g.Key == date);

            if (group == null)
            {
                return;
            }

            group.NavigateCommand.Execute(null);
        }

        /// <summary>
        /// Keeps the tree in step with the mapping's MediaGroups. Any other action, such as Replace
        /// or Move, leaves the tree unchanged.
        /// </summary>
        private void HandleMediaGroupCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    for (int i = 0; i < e.NewItems.Count; i++)
                    {
                        AddGroup((MediaGroup) e.NewItems[i]);
                    }

                    break;

                case NotifyCollectionChangedAction.Remove:
                    // Removes the old items from last to first.
                    for (int i = (e.OldItems.Count - 1); i > -1; i--)
                    {
                        RemoveGroup((MediaGroup) e.OldItems[i]);
                    }

                    break;

                case NotifyCollectionChangedAction.Reset:
                    // Reset rebuilds the whole tree from the mapping's current groups.
                    // OnGroupMappingChanged also calls this directly, with a null sender, to load
                    // a newly assigned mapping.
                    _years.Clear();
                    GroupMapping gm = GroupMapping;
                    if (gm == null)
                    {
                        break;
                    }
                    foreach (MediaGroup group in gm.MediaGroups)
                    {
                        AddGroup(group);
                    }
                    break;
            }
        }

        /// <summary>
        /// Only date-based mappings are taken over, so a non-date view mapping leaves this
        /// navigator on its last date mapping. Assigning the mapping it already holds causes no
        /// dependency property change callback.
        /// </summary>
        private void HandleMediaViewPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (MediaView.Current.GroupMapping is DateGroupMapping)
            {
                GroupMapping = MediaView.Current.GroupMapping;
            }
        }

        /// <summary>
        /// Assigning the same comparer again makes each ListCollectionView re-sort. The comparers
        /// read the direction from GroupMapping when they run, not from e. Each year item then
        /// re-sorts its months and their days.
        /// </summary>
        private void HandleSortDirectionChanged(object sender, SortDirectionEventArgs e)
        {
            Items.CustomSort = this;

            foreach (DateNavigatorYearItem yearItem in _years)
            {
                yearItem.Sort();
            }
        }

        /// <summary>
        /// Called when <see cref="GroupMapping"/> has changed.
        /// </summary>
        /// <param name="oldValue">Old value.</param>
        /// <param name="newValue">New value.</param>
        protected override void OnGroupMappingChanged(GroupMapping oldValue, GroupMapping newValue)
        {
            // The old mapping's handlers are detached first, so its later events no longer change
            // this tree.
            if (oldValue != null)
            {
                oldValue.MediaGroups.CollectionChanged -= HandleMediaGroupCollectionChanged;
                oldValue.SortDirectionChanged -= HandleSortDirectionChanged;
            }

            // A null or non-date mapping stays unsubscribed, and the tree keeps whatever it last
            // held.
            if (!(newValue is DateGroupMapping))
            {
                return;
            }

            _isGroupMappedByDateTaken = newValue is DateTakenGroupMapping;

            newValue.MediaGroups.CollectionChanged += HandleMediaGroupCollectionChanged;
            newValue.SortDirectionChanged += HandleSortDirectionChanged;
            // The sort is set up before the Reset below fills _years.
            HandleSortDirectionChanged(this, new SortDirectionEventArgs(newValue.SortDirection));
            HandleMediaGroupCollectionChanged(null, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Undoes AddGroup. The group is found by its key's year and month, then removed from that
        /// month's days.
        /// </summary>
        private void RemoveGroup(MediaGroup group)
        {
            DateTime? dt = (DateTime?) group.Key;
            if (!dt.HasValue)
            {
                return;
            }

            // Find the year.
            DateTime time = dt.Value;
            int year = time.Year;
            int month = time.Month;

            // Both loops run backwards and stop at the first match. RemoveAt therefore never
            // shifts an item that is still to be visited.
            for (int q = (_years.Count - 1); q > -1; q--)
            {
                DateNavigatorYearItem yearv = _years[q];

                if (yearv.Value == year)
                {
                    // Find the month.
                    for (int u = (yearv.InternalMonths.Count - 1); u > -1; u--)
                    {
                        DateNavigatorMonthItem monthv = yearv.InternalMonths[u];

                        if (monthv.Value == month)
                        {
                            // Remove the day.
                            monthv.InternalDays.Remove(group);

                            // For example, removing the only group of month 3 drops that month
                            // item, and if the year then has no months, the year item is dropped
                            // too.
                            if (monthv.InternalDays.Count == 0)
                            {
                                yearv.InternalMonths.RemoveAt(u);
                            }

                            break;
                        }
                    }

                    if (yearv.InternalMonths.Count == 0)
                    {
                        _years.RemoveAt(q);
                    }

                    break;
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Represents a month in the view.
    /// </summary>
    public sealed class DateNavigatorMonthItem : NavigatorItem, IComparer
    {
        #region Fields

        /// <summary>
        /// <see cref="ItemTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemTemplateProperty =
            DependencyProperty.Register("ItemTemplate", typeof(DataTemplate), typeof(DateNavigatorMonthItem),
                new UIPropertyMetadata());

        /// <summary>
        /// <see cref="Text"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string),
            typeof(DateNavigatorMonthItem), new UIPropertyMetadata());

        /// <summary>
        /// <see cref="Value"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(int), typeof(DateNavigatorMonthItem), new UIPropertyMetadata());

        /// <summary>
        /// Groups of this month in the order they were added. They are shown through Items, which
        /// is sorted by Compare.
        /// </summary>
        internal readonly ObservableCollection<MediaGroup> InternalDays;

        #endregion

        #region Constructors

        /// <summary>
        /// Text is the full month name, formatted with the current culture.
        /// </summary>
        internal DateNavigatorMonthItem(DateTime dateTime)
        {
            InternalDays = new ObservableCollection<MediaGroup>();
            Items = new ListCollectionView(InternalDays) {CustomSort = this};
            ParentYear = dateTime.Year;
            Value = dateTime.Month;
            Text = dateTime.ToString("MMMM");
            NavigateCommand = new RelayCommand(HandleNavigateCommand);
        }

        #endregion

        #region Properties

        /// <summary>
        /// <see cref="DataTemplate"/> for this item.
        /// </summary>
        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate) GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        /// <summary>
        /// Gets a <see cref="RelayCommand"/> that opens the first day with media
        /// of the corresponding month.
        /// </summary>
        public ICommand NavigateCommand { get; private set; }

        /// <summary>
        /// Gets the year this month belongs to.
        /// </summary>
        public int ParentYear { get; private set; }

        /// <summary>
        /// Gets the string representation of this item.
        /// </summary>
        public string Text
        {
            get { return (string) GetValue(TextProperty); }
            private set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Gets the month's numeric value.
        /// </summary>
        public int Value
        {
            get { return (int) GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Compares two media groups by day and time of day.
        /// </summary>
        public int Compare(object x, object y)
        {
            // A null group, or one with a null key, sorts before any dated group. Two such entries
            // compare equal.
            var xgroup = (MediaGroup) x;
            var ygroup = (MediaGroup) y;

            DateTime? dtx = xgroup == null ? (DateTime?) null : (DateTime?) xgroup.Key;
            DateTime? dty = ygroup == null ? (DateTime?) null : (DateTime?) ygroup.Key;

            if (!dtx.HasValue)
            {
                return dty.HasValue ? -1 : 0;
            }

            if (!dty.HasValue)
            {
                return 1;
            }

            DateTime xx = dtx.Value;
            DateTime yy = dty.Value;
            // Year and month are replaced with 1, so only day, time of day and milliseconds decide
            // the order. Any day from 1 to 31 is valid in January, so these constructors cannot
            // throw. For example, day 5 at 10:00 compared with day 5 at 09:30 returns 1.
            var xdt = new DateTime(1, 1, xx.Day, xx.Hour, xx.Minute, xx.Second, xx.Millisecond);
            var ydt = new DateTime(1, 1, yy.Day, yy.Hour, yy.Minute, yy.Second, yy.Millisecond);
            return xdt.CompareTo(ydt);
        }

        /// <summary>
        /// Navigates to the first group in sorted order, the earliest day. An empty month does
        /// nothing.
        /// </summary>
        private void HandleNavigateCommand(object obj)
        {
            ListCollectionView items = Items;
            if (items == null)
            {
                return;
            }

            foreach (MediaGroup mv in items)
            {
                mv.NavigateCommand.Execute(null);
                break;
            }
        }

        /// <summary>
        /// Assigning the comparer again makes the view re-sort.
        /// </summary>
        internal void Sort()
        {
            ListCollectionView items = Items;
            if (items != null)
            {
                items.CustomSort = this;
            }
        }

        /// <summary>
        /// Override.
        /// </summary>
        /// <returns/>
        public override string ToString()
        {
            return Text;
        }

        #endregion
    }

    /// <summary>
    /// Represents a year in the view.
    /// </summary>
    public sealed class DateNavigatorYearItem : NavigatorItem, IComparer
    {
        #region Fields

        /// <summary>
        /// <see cref="Value"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(int), typeof(DateNavigatorYearItem), new UIPropertyMetadata());

        /// <summary>
        /// Month items in the order they were added. Items shows them by ascending month number,
        /// whatever the sort direction.
        /// </summary>
        internal readonly ObservableCollection<DateNavigatorMonthItem> InternalMonths;
        #endregion

        #region Constructors

        internal DateNavigatorYearItem(int value)
        {
            InternalMonths = new ObservableCollection<DateNavigatorMonthItem>();
            Items = new ListCollectionView(InternalMonths);
            // InternalMonths is still empty here, so this only installs the comparer.
            Sort();
            NavigateCommand = new RelayCommand(HandleNavigateCommand);
            Value = value;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets a <see cref="RelayCommand"/> that opens the first day with media
        /// of a corresponding month of the year.
        /// </summary>
        public ICommand NavigateCommand { get; private set; }

        /// <summary>
        /// Gets the year's numeric value.
        /// </summary>
        public int Value
        {
            get { return (int) GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Compares two month items by their month number.
        /// </summary>
        public int Compare(object x, object y)
        {
            // Compares month numbers only, always ascending.
            var lmonth = (DateNavigatorMonthItem) x;
            var rmonth = (DateNavigatorMonthItem) y;
            return lmonth.Value.CompareTo(rmonth.Value);
        }

        /// <summary>
        /// Walks the months in sorted order and runs the first group of the first month that has
        /// one, then returns. It passes the group itself as the command parameter.
        /// </summary>
        private void HandleNavigateCommand(object obj)
        {
            ListCollectionView thisitems = Items;
            if (thisitems == null)
            {
                return;
            }

            foreach (DateNavigatorMonthItem month in thisitems)
            {
                ListCollectionView items = month.Items;

                if (items != null)
                {
                    foreach (MediaGroup child in items)
                    {
                        child.NavigateCommand.Execute(child);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Re-sorts this year's months, then has each month re-sort its days.
        /// </summary>
        internal void Sort()
        {
            ListCollectionView items = Items;
            if (items == null)
            {
                return;
            }

            items.CustomSort = this;

            foreach (DateNavigatorMonthItem month in InternalMonths)
            {
                month.Sort();
            }
        }

        #endregion
    }
}
