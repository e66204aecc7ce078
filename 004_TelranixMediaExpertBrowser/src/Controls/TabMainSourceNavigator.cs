/*
 * Groups its child navigators by the "FolderGroupMapping" resource and lists them through a view
 * over SourceNavigators, which XAML fills as this control's content. Expand-all, collapse-all and
 * expansion changes go to the static MainSourceNavigator child when one is set; otherwise the two
 * commands fall back to the base handlers.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Telranix.MediaExpert.Browser.Helpers;
using Telranix.MediaExpert.Browser.Organizing;

namespace Telranix.MediaExpert.Browser.Controls
{
    [ContentProperty("SourceNavigators")]
    public class TabMainSourceNavigator : GroupMappedNavigator
    {
        /// <summary>
        /// Static, so shared by all instances of this class rather than held per instance.
        /// </summary>
        public static MainSourceNavigator NavigatorChild;

        public TabMainSourceNavigator()
        {
            Helpers.Helper.SetResourceReference(this, GroupMappedNavigator.GroupMappingProperty, "FolderGroupMapping");
            SourceNavigators = new ObservableCollection<NavigatorItem>();

            // The view wraps the same observable collection, so navigators added to
            // SourceNavigators later, including those declared in XAML, appear in Items.
            Items = new ListCollectionView(SourceNavigators);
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

        protected override void OnIsExpandedChanged(bool isExpanded)
        {
            if (NavigatorChild != null)
            {
                NavigatorChild.IsExpanded = isExpanded;
            }
        }

        /// <summary>
        /// Content visibility makes the designer serializer write the collection's items, since the
        /// property itself has a private setter.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
        public ObservableCollection<NavigatorItem> SourceNavigators
        {
            get;
            private set;
        }
    }
}
