namespace Telranix.MediaExpert.Browser.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Data;
    using Telranix.MediaExpert.Browser.Helpers;
    using Telranix.MediaExpert.Browser.Organizing;

    /// <summary>
    /// Group navigator specialized in category filtering.
    /// </summary>
    public class FilterNavigator : NavigatorItem
    {
        #region Events

        /// <summary>
        /// Fires when the applied filter has changed.
        /// </summary>
        public event EventHandler AppliedFilterChanged;

        #endregion

        #region Fields

        /// <summary>
        /// <see cref="FilterSource"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FilterSourceProperty =
            DependencyProperty.Register("FilterSource", typeof(FilterSource), typeof(FilterNavigator),
                new UIPropertyMetadata(HandleFilterSourceChanged));

        #endregion

        #region Constructors

        /// <summary>
        /// Builds a new <see cref="FilterNavigator"/>.
        /// </summary>
        public FilterNavigator()
        {
            // Registers this instance with the filter tab.
            TabFilterNavigator.NavigatorChild = this;
            // FilterSource follows the "Filters" resource, so replacing that resource rebuilds
            // Items through the change callback.
            Helper.SetResourceReference(this, FilterSourceProperty, "Filters");
            Helper.SetResourceReference(this, ExpandedHeaderTemplateProperty, "FilterNavigatorExpandedHeaderDataTemplate");
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a filter source.
        /// </summary>
        public FilterSource FilterSource
        {
            get { return (FilterSource) GetValue(FilterSourceProperty); }
            set { SetValue(FilterSourceProperty, value); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Called when the applied filter changes.
        /// </summary>
        /// <param name="args"/>
        protected virtual void OnAppliedFilterChanged(EventArgs args)
        {
            if (AppliedFilterChanged != null)
            {
                AppliedFilterChanged(this, args);
            }
        }

        #endregion

        #region EventHandling

        private static void HandleFilterSourceChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var filterNav = (FilterNavigator)o;
            var newValue = (FilterSource)e.NewValue;
            // Items is the source's default view, so its sorting, filtering and current item are
            // shared with every other binding to the same source. A null source, or a default view
            // that is not a ListCollectionView, sets Items to null.
            filterNav.Items = newValue == null ? null : CollectionViewSource.GetDefaultView(newValue) as ListCollectionView;
        }

        #endregion
    }
}
