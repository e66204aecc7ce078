/*
 * Wraps each data item of a scene tree in a SceneTreeViewItem container, including nested
 * children, and binds that container's transform, opacity and drop permission to properties of the
 * item it shows.
 */
using Telranix.Controls;
using Telranix.DesignSurface;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Data;
namespace Telranix.AldeTro.DesignSurface {
    public class SceneTreeViewItem : HeaderedItemsControl{
        internal SceneTreeView ParentItemsControl;
        
        static SceneTreeViewItem() {
            // Makes the theme look up a style keyed by this type rather than by
            // HeaderedItemsControl.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SceneTreeViewItem), new FrameworkPropertyMetadata(typeof(SceneTreeViewItem)));
        }

        /// <summary>
        /// Items that already are SceneTreeViewItems serve as their own containers; any other item
        /// gets a new one.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item) {
            return item is SceneTreeViewItem;
        }

        protected override DependencyObject GetContainerForItemOverride() {
            return new SceneTreeViewItem();
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item) {
            base.PrepareContainerForItemOverride(element, item);

            SceneTreeViewItem siElement = element as SceneTreeViewItem;

            if (siElement != null) {
                // Each binding takes the data item as its source, so the container follows the
                // item's values.
                siElement.SetBinding(UIElement.RenderTransformOriginProperty, new Binding("RenderTransformOrigin") {
                    Source = item
                });
                siElement.SetBinding(UIElement.RenderTransformProperty, new Binding("RenderTransform") {
                    Source = item
                });
                siElement.SetBinding(UIElement.OpacityProperty, new Binding("Opacity") {
                    Source = item
                });
                // When the binding fails, for example because the item has no IsDropTarget
                // property, dropping stays disabled.
                siElement.SetBinding(DragAndDropManager.AllowDropProperty, new Binding("IsDropTarget") {
                    Source = item,
                    FallbackValue = false
                });
            }
        }
    }
}
