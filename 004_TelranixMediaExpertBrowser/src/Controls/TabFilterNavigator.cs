/*
 * Presents the filters found under the "Filters" resource as a navigator item. The constructor
 * links FilterSource to that resource, and each change of FilterSource replaces Items with the
 * default collection view of the new source, or with null when the source is cleared. Expanding or
 * collapsing this item is passed on to the static NavigatorChild when one is set.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Telranix.MediaExpert.Browser.Helpers;
using Telranix.MediaExpert.Browser.Organizing;

namespace Telranix.MediaExpert.Browser.Controls
{
    public class TabFilterNavigator : NavigatorItem
    {
        public static readonly DependencyProperty FilterSourceProperty = DependencyProperty.Register("FilterSource",
           typeof(FilterSource),
           typeof(TabFilterNavigator),
           new UIPropertyMetadata(HandleFilterSourceChanged));

        /// <summary>
        /// Static, so one FilterNavigator reference is shared by every instance of this class, and
        /// whichever instance changes its expansion last decides the child's state.
        /// </summary>
        public static FilterNavigator NavigatorChild;

        public TabFilterNavigator()
        {
            Helpers.Helper.SetResourceReference(this, FilterSourceProperty, "Filters");
        }

        /// <summary>
        /// Raises AppliedFilterChanged by copying the delegate to a local first, so a handler
        /// removed between the null check and the call does not cause a null reference.
        /// </summary>
        protected virtual void OnAppliedFilterChanged(EventArgs args)
        {
            var handler = AppliedFilterChanged;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        protected override void OnIsExpandedChanged(bool isExpanded)
        {
            if (NavigatorChild != null)
            {
                NavigatorChild.IsExpanded = isExpanded;
            }
        }

        public FilterSource FilterSource
        {
            get
            {
                return (FilterSource)GetValue(FilterSourceProperty);
            }
            set
            {
                SetValue(FilterSourceProperty, value);
            }
        }

        private static void HandleFilterSourceChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var tabFilterNavigator = (TabFilterNavigator)o;
            var filterSource = (FilterSource) e.NewValue;
            // The "as" cast yields null when the default view is not a ListCollectionView, so
            // Items can be null even with a source set.
            tabFilterNavigator.Items = filterSource == null ? null : CollectionViewSource.GetDefaultView(filterSource) as ListCollectionView;
        }

        public event EventHandler AppliedFilterChanged;
    }

}
