/*
 * Hosts scene items in SceneTreeViewItem containers and binds each container's render transform,
 * transform origin, opacity and drop permission to the same-named properties of its data item. The
 * static constructor lets a theme style keyed to SceneTreeView supply the default look.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Telranix.Controls;

namespace Telranix.AldeTro.DesignSurface
{
    public class SceneTreeView : ItemsControl
    {
        static SceneTreeView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SceneTreeView),
                                                     new FrameworkPropertyMetadata(typeof(SceneTreeView)));
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // An item that is already a SceneTreeViewItem is shown as is, so no container is
            // generated or prepared for it.
            return item is SceneTreeViewItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new SceneTreeViewItem();
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);

            SceneTreeViewItem treeViewItem = element as SceneTreeViewItem;
            if (treeViewItem != null)
            {
                // Links the container back to this control.
                treeViewItem.ParentItemsControl = this;

                // Each binding names the item as its Source, so it reads from the item itself
                // rather than from an inherited DataContext.
                treeViewItem.SetBinding(RenderTransformOriginProperty, new Binding("RenderTransformOrigin")
                {
                    Source = item
                });

                treeViewItem.SetBinding(RenderTransformProperty, new Binding("RenderTransform")
                {
                    Source = item
                });

                treeViewItem.SetBinding(OpacityProperty, new Binding("Opacity")
                {
                    Source = item
                });

                // If the item has no IsDropTarget value or the binding fails, FallbackValue false
                // keeps the container from accepting drops.
                treeViewItem.SetBinding(DragAndDropManager.AllowDropProperty, new Binding("IsDropTarget")
                {
                    Source = item,
                    FallbackValue = false
                });
            }
        }
    }
}
