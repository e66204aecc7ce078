/*
 * A single shared navigator for date grouping. It keeps a view over year items, sorted by the date
 * group mapping's sort direction. It follows the media view's group mapping only while that
 * mapping is a date mapping. When a child DateNavigator has been registered in NavigatorChild,
 * expand-all, collapse-all and IsExpanded go to that child instead of the base navigator.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using Telranix.MediaExpert.Browser.Commands;
using Telranix.MediaExpert.Browser.Organizing;

namespace Telranix.MediaExpert.Browser.Controls
{
    public class TabDateNavigator : GroupMappedNavigator, IComparer
    {
        private readonly ObservableCollection<DateNavigatorYearItem> _years;
        /// <summary>
        /// Built when the type is first used, so MediaView.Current and Application.Current must
        /// already exist at that point for the constructor to succeed.
        /// </summary>
        public static readonly TabDateNavigator Instance = new TabDateNavigator();
        /// <summary>
        /// When non-null, expand, collapse and IsExpanded changes are handed to this child; when
        /// null, the base navigator handles expand-all and collapse-all.
        /// </summary>
        public static DateNavigator NavigatorChild;

        private TabDateNavigator()
        {
            NavigateToDateCommand = new RelayCommand(HandleNavigateToDateCommand);
            _years = new ObservableCollection<DateNavigatorYearItem>();
            // Setting CustomSort to this navigator makes the view order years through
            // IComparer.Compare below.
            Items = new ListCollectionView(_years) {CustomSort = this};

            var mediaView = MediaView.Current;
            var mapping = mediaView.GroupMapping as DateGroupMapping;

            // If the current mapping is not a date mapping, the application-level
            // DateTakenGroupMapping resource is used instead.
            GroupMapping = mapping ?? (GroupMapping) Application.Current.FindResource("DateTakenGroupMapping");

            mediaView.PropertyChanged += HandleMediaViewPropertyChanged;
        }

        #region IComparer Members

        int IComparer.Compare(object x, object y)
        {
            var xItem = (DateNavigatorYearItem) x;
            var yItem = (DateNavigatorYearItem) y;

            // The multiplicator sets the direction. For 2020 against 2021, CompareTo gives -1;
            // with a multiplicator of -1 the result is 1, so the later year sorts first.
            return xItem.Value.CompareTo(yItem.Value)*GroupMapping.SortDirectionMultiplicator;
        }

        #endregion

        public RelayCommand NavigateToDateCommand { get; set; }

        private void HandleMediaViewPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // This runs on any media view property change. A mapping that is not a date mapping is
            // ignored, so the navigator keeps the last date mapping it had.
            if (MediaView.Current.GroupMapping is DateGroupMapping)
            {
                GroupMapping = MediaView.Current.GroupMapping;
            }
        }

        protected override void HandleCollapseAllCommand(object obj)
        {
            if (NavigatorChild == null)
            {
                base.HandleCollapseAllCommand(obj);

                return;
            }

            NavigatorChild.ExpandAll(false);
        }

        protected override void HandleExpandAllCommand(object obj)
        {
            if (NavigatorChild == null)
            {
                base.HandleExpandAllCommand(obj);

                return;
            }

            NavigatorChild.ExpandAll(true);
        }

        private static void HandleNavigateToDateCommand(object obj)
        {
            return;
        }

        protected override void OnGroupMappingChanged(GroupMapping oldValue, GroupMapping newValue)
        {
        }

        protected override void OnIsExpandedChanged(bool isExpanded)
        {
            if (NavigatorChild != null)
            {
                NavigatorChild.IsExpanded = isExpanded;
            }
        }
    }
}
