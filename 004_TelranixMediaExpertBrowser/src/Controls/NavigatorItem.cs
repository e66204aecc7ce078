/*
 * Defines an abstract WPF tree node whose header template, expansion state, publishing flag and
 * child view are dependency properties, so bindings can set them. ExpandAll sets a node's
 * IsExpanded and then recurses through its Items view, and the two commands call it with true or
 * false. Changes to IsExpanded and Items go through static property callbacks to virtual hooks
 * that subclasses override. MediaNavigator declares only an abstract Reset.
 */
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Telranix.MediaExpert.Browser.Commands;

namespace Telranix.MediaExpert.Browser.Controls
{
    /// <summary>
    /// A node of the browser's navigation trees: it can be expanded and holds its child nodes in
    /// Items.
    /// </summary>
    public abstract class NavigatorItem : DependencyObject
    {
        public static readonly DependencyProperty ExpandedHeaderTemplateProperty = DependencyProperty.Register("ExpandedHeaderTemplate", typeof(DataTemplate), typeof(NavigatorItem), new PropertyMetadata(null));
        /// <summary>
        /// Defaults to collapsed, and each change goes through HandleIsExpandedChanged to
        /// OnIsExpandedChanged.
        /// </summary>
        public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register("IsExpanded", typeof(bool), typeof(NavigatorItem), new PropertyMetadata(false, HandleIsExpandedChanged));
        public static readonly DependencyProperty IsPublishingModeProperty = DependencyProperty.Register("IsPublishingMode", typeof(bool), typeof(NavigatorItem), new PropertyMetadata(false));
        /// <summary>
        /// Defaults to null, which ExpandAll treats as a node with no children.
        /// </summary>
        public static readonly DependencyProperty ItemsProperty = DependencyProperty.Register("Items", typeof(ListCollectionView), typeof(NavigatorItem), new PropertyMetadata(null, HandleItemsChanged));

        protected NavigatorItem()
        {
            // Each node builds its own pair of commands, bound to its own handlers, so a command
            // acts on the subtree of the node that owns it.
            ExpandAllCommand = new RelayCommand(HandleExpandAllCommand);
            CollapseAllCommand = new RelayCommand(HandleCollapseAllCommand);
        }

        public ICommand CollapseAllCommand { get; private set; }

        public ICommand ExpandAllCommand { get; private set; }

        /// <summary>
        /// The header shown while the node is expanded.
        /// </summary>
        public DataTemplate ExpandedHeaderTemplate
        {
            get { return (DataTemplate)GetValue(ExpandedHeaderTemplateProperty); }
            set { SetValue(ExpandedHeaderTemplateProperty, value); }
        }

        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        public bool IsPublishingMode
        {
            get { return (bool)GetValue(IsPublishingModeProperty); }
            set { SetValue(IsPublishingModeProperty, value); }
        }

        public ListCollectionView Items
        {
            get { return (ListCollectionView)GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }

        /// <summary>
        /// Expands or collapses this node and every node below it.
        /// </summary>
        public void ExpandAll(bool isExpanded)
        {
            // The node's own flag is set before its children are visited, so a node with a null
            // Items view still changes state.
            IsExpanded = isExpanded;
            var items = Items;
            if (items == null) return;
            // Entries that are not NavigatorItem are skipped, and recursion goes as deep as the
            // tree. For example, collapsing a root with child A and grandchild B sets all three to
            // false.
            foreach (var item in items)
            {
                var child = item as NavigatorItem;
                if (child != null) child.ExpandAll(isExpanded);
            }
        }

        protected virtual void HandleCollapseAllCommand(object obj)
        {
            ExpandAll(false);
        }

        protected virtual void HandleExpandAllCommand(object obj)
        {
            ExpandAll(true);
        }

        protected virtual void OnIsExpandedChanged(bool isExpanded)
        {
        }

        protected virtual void OnItemsChanged(ListCollectionView oldValue, ListCollectionView newValue)
        {
        }

        private static void HandleIsExpandedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((NavigatorItem)d).OnIsExpandedChanged((bool)e.NewValue);
        }

        /// <summary>
        /// Both the old and the new view are passed on, giving a subclass what it needs to unhook
        /// the old one and hook the new one.
        /// </summary>
        private static void HandleItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((NavigatorItem)d).OnItemsChanged((ListCollectionView)e.OldValue, (ListCollectionView)e.NewValue);
        }
    }

    /// <summary>
    /// Keeps a media list in step with a navigator; reset when the navigator's items are replaced.
    /// </summary>
    internal abstract class MediaNavigator
    {
        internal abstract void Reset();
    }
}
