namespace Telranix.MediaExpert.Browser.Controls {
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Content control that serves as a group header.
    /// </summary>
    /// <remarks>
    /// Similar to a <see cref="GroupItem"/>.
    /// </remarks>
    public sealed class GroupElement : ContentControl {
        /// <summary>
        /// Number of child items in this group; set by the owning panel, which lays the children
        /// out after the header.
        /// </summary>
        public int ChildCount;
        internal int GroupIndex;

        private bool _isCollapsed;
        private readonly VirtualizingTilePanel _panel;
        public int StartChildIndex;

        internal GroupElement(VirtualizingTilePanel panel) {
            _panel = panel;

            // Raised above the tiles so the header stays drawn on top of children that overlap it
            // while scrolling.
            Panel.SetZIndex(this, 1);
            // The style follows the panel's GroupContainerStyle, so changing it on the panel
            // restyles every header.
            this.Bind(StyleProperty, panel, VirtualizingTilePanel.GroupContainerStyleProperty);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the children are visible.
        /// </summary>
        public bool IsCollapsed {
            get {
                return _isCollapsed;
            }
            set {
                // The backing field is updated only in the change callback, so the getter lags
                // until WPF raises it; setting the same value raises nothing.
                SetValue(IsCollapsedProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="IsCollapsed"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsCollapsedProperty =
            DependencyProperty.Register(
                "IsCollapsed",
                typeof(bool),
                typeof(GroupElement),
                new UIPropertyMetadata(HandleIsCollapsedChanged));

        /// <summary>
        /// Runs on every real change of IsCollapsed, whether set from code, binding or style.
        /// </summary>
        private static void HandleIsCollapsedChanged(DependencyObject o, DependencyPropertyChangedEventArgs e) {
            GroupElement element = (GroupElement)o;

            bool isCollapsed = (bool)e.NewValue;
            // Must be stored before the panel is notified, because the panel reads IsCollapsed
            // while refreshing.
            element._isCollapsed = isCollapsed;

            // Only collapsing is reported separately; expanding relies on the refresh alone.
            if (isCollapsed)
                element._panel.OnGroupCollapsed(element.GroupIndex);

            element._panel.RefreshItems();
        }
    }
}
