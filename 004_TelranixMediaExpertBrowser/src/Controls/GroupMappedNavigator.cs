namespace Telranix.MediaExpert.Browser.Controls
{
    using System.Collections.Specialized;
    using System.Windows;
    using System.Windows.Data;
    using Telranix.MediaExpert.Browser.Organizing;

    /// <summary>
    /// Base class for type organizing the data based on media groups.
    /// </summary>
    public abstract class GroupMappedNavigator : NavigatorItem
    {
        #region Fields

        /// <summary>
        /// <see cref="GroupMapping"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty GroupMappingProperty =
            DependencyProperty.Register("GroupMapping", typeof(GroupMapping), typeof(GroupMappedNavigator),
                new UIPropertyMetadata(HandleGroupMappingChanged));

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the <see cref="GroupMapping"/> that handles the group management.
        /// </summary>
        public GroupMapping GroupMapping
        {
            get { return (GroupMapping) GetValue(GroupMappingProperty); }
            set { SetValue(GroupMappingProperty, value); }
        }

        /// <summary>
        /// Gets a reference to a <see cref="MediaNavigator"/> whose browsed root category is the same as this navigator item's.
        /// </summary>
        internal MediaNavigator MediaNavigator { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Sets the current application's <see cref="MediaView"/>'s <see cref="MediaView.GroupMapping"/> to the selected one.
        /// </summary>
        public void SetGroupMapping()
        {
            // Puts this navigator's mapping into the shared "MediaView" resource, so the main view
            // is grouped the same way before any group is navigated to.
            var mv = (MediaView) Application.Current.FindResource("MediaView");
            if (mv != null)
            {
                mv.GroupMapping = GroupMapping;
            }
        }

        /// <summary>
        /// Called when <see cref="GroupMapping"/> has changed.
        /// </summary>
        /// <param name="oldValue">Old value.</param>
        /// <param name="newValue">New value.</param>
        protected virtual void OnGroupMappingChanged(GroupMapping oldValue, GroupMapping newValue)
        {
        }

        /// <summary>
        /// Called when <see cref="Items"/> has changed.
        /// </summary>
        /// <param name="oldValue">Old value.</param>
        /// <param name="newValue">New value.</param>
        protected override void OnItemsChanged(ListCollectionView oldValue, ListCollectionView newValue)
        {
            // The base runs first; then the Reset subscription moves from the old view to the new
            // one, so a replaced view no longer resets the media navigator.
            base.OnItemsChanged(oldValue, newValue);

            if (oldValue != null)
            {
                ((INotifyCollectionChanged) oldValue).CollectionChanged -= HandleItemsCollectionChanged;
            }

            if (newValue != null)
            {
                ((INotifyCollectionChanged) newValue).CollectionChanged += HandleItemsCollectionChanged;
            }

            // Swapping the whole view counts as a reset, the same as a Reset event from the
            // current view.
            if (MediaNavigator != null)
            {
                MediaNavigator.Reset();
            }
        }

        #endregion

        #region EventHandling

        /// <summary>
        /// Static dependency-property callback; it only forwards the typed old and new values to
        /// the virtual hook on the instance.
        /// </summary>
        private static void HandleGroupMappingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var navigator = (GroupMappedNavigator) d;
            var oldMapping = (GroupMapping) e.OldValue;
            var newMapping = (GroupMapping) e.NewValue;

            navigator.OnGroupMappingChanged(oldMapping, newMapping);
        }

        private void HandleItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Reset actions reset the media navigator; single adds and removes leave it as it
            // is.
            if (e.Action == NotifyCollectionChangedAction.Reset && MediaNavigator != null)
            {
                MediaNavigator.Reset();
            }
        }

        #endregion
    }
}
