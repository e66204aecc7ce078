namespace Telranix.MediaExpert.Browser.Controls
{
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Markup;

    using Telranix.MediaExpert.Browser.Helpers;

    /// <summary>
    /// Combo box for selecting what kind of disk to browse.
    /// </summary>
    [ContentProperty("SourceNavigators")]
    public class MainSourceNavigator : GroupMappedNavigator
    {
        #region Constructors

        /// <summary>
        /// Builds a new <see cref="MainSourceNavigator"/>.
        /// </summary>
        public MainSourceNavigator()
        {
            TabMainSourceNavigator.NavigatorChild = this;
            // GroupMapping follows the "FolderGroupMapping" resource.
            Helper.SetResourceReference(this, GroupMappingProperty, "FolderGroupMapping");
            SourceNavigators = new ObservableCollection<NavigatorItem>();
            // Items lists the child navigators, filled from XAML content through ContentProperty,
            // and not the mapping's groups.
            Items = new ListCollectionView(SourceNavigators);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The view's content... the sub navigators.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ObservableCollection<NavigatorItem> SourceNavigators { get; private set; }

        #endregion
    }
}
