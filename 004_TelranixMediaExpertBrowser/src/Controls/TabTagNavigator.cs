/*
 * Shows keyword tag groups from the "KeywordGroupMapping" resource and tracks whether any tag has
 * no media, so the UI can offer to delete those tags. Changes to the mapping's media items or its
 * group list only invalidate a DelayAction built around CheckCount, the dispatcher and a value of
 * 1000; CheckCount then sets HasEmptyTags. ClearEmptyTagsFilterCommand collects the empty tags
 * from the static TagNavigator child, asks for confirmation and deletes them through
 * KeywordTagService. Expand and collapse requests go to that child when it is set, otherwise to
 * the base handlers.
 */
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using Telranix.MediaExpert.Browser.Commands;
using Telranix.MediaExpert.Browser.Helpers;
using Telranix.MediaExpert.Browser.Indexing;
using Telranix.MediaExpert.Browser.Organizing;

namespace Telranix.MediaExpert.Browser.Controls
{
    public class TabTagNavigator : GroupMappedNavigator
    {
        /// <summary>
        /// Assigned after the resource references in the constructor, which can already raise
        /// OnGroupMappingChanged; that is why HandleMediaGroupCollectionChanged checks it for null.
        /// </summary>
        private readonly Telranix.MediaExpert.Browser.Helpers.DelayAction _checkCountAction;

        public static TagNavigator NavigatorChild;

        #region Constructors

        public TabTagNavigator()
        {
            Helpers.Helper.SetResourceReference(this, GroupMappedNavigator.GroupMappingProperty, "KeywordGroupMapping");
            Helpers.Helper.SetResourceReference(this, TagStamperProperty, "TagStamper");

            ClearEmptyTagsFilterCommand = new RelayCommand(HandleClearEmptyTagsFilterCommand);
            _checkCountAction = new DelayAction(CheckCount, Dispatcher, 1000);
        }

        #endregion

        private void CheckCount()
        {
            // Groups with a null key are never counted. For example, groups A with 0 media, B with
            // 3 and a null-key group with 0 give 1, so HasEmptyTags becomes true.
            var nbEmpty = GroupMapping.MediaGroups.Count(mediaGroup => mediaGroup.MediaCount == 0 && mediaGroup.Key != null);
            HasEmptyTags = nbEmpty > 0;
        }

        private void HandleClearEmptyTagsFilterCommand(object obj)
        {
            if (NavigatorChild == null)
            {
                return;
            }
            // Walks two levels of the child's items, letter items and then their word items,
            // keeping words whose group has no media and a non-null key, the same test CheckCount
            // applies. ToArray takes a snapshot before any deletion alters these collections.
            TagNavigatorWordItem[] tagsNavitemsToErase = NavigatorChild.Items.OfType<TagNavigatorLetterItem>().SelectMany(a => a.Items.OfType<TagNavigatorWordItem>()).Where(a => a.MediaGroup != null && a.MediaGroup.MediaCount == 0 && a.MediaGroup.Key != null).ToArray();
            if (tagsNavitemsToErase.Length == 0)
            {
                return;
            }
            // Only the answer No stops here; any other result goes on to delete.
            var msgDlgSrv = Helper.GetService<IMessageDialogService>();
            if (msgDlgSrv.Show(Telranix.MediaExpert.Browser.Properties.Resources.DeleteAllEmptyTags, Application.Current.MainWindow.Title, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.OK) == MessageBoxResult.No)
            {
                return;
            }
            if (NavigatorChild == null)
            {
                return;
            }
            var tagService = KeywordTagService.Current;
            foreach (TagNavigatorWordItem navitem in tagsNavitemsToErase)
            {
                // Each key is cast to KeywordTag, so a key of another type throws partway through,
                // after earlier tags have already been deleted.
                tagService.DeleteKeyword((KeywordTag)navitem.MediaGroup.Key);
            }
            // Cleared at once instead of waiting for the delayed recount.
            HasEmptyTags = false;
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

        protected override void OnGroupMappingChanged(GroupMapping oldValue, GroupMapping newValue)
        {
            if (oldValue != null)
            {
                oldValue.MediaItemCollectionChanged -= HandleMediaGroupCollectionChanged;
                // Detaching from the old mapping keeps it from triggering recounts after it is no
                // longer shown.
                oldValue.MediaGroups.CollectionChanged -= HandleMediaGroupCollectionChanged;
            }
            if (newValue != null)
            {
                newValue.MediaItemCollectionChanged += HandleMediaGroupCollectionChanged;
                newValue.MediaGroups.CollectionChanged += HandleMediaGroupCollectionChanged;
            }
            // Called with nulls to request a recount for the new mapping, or after the mapping is
            // removed; the handler ignores its arguments.
            HandleMediaGroupCollectionChanged(null, null);
        }

        private void HandleMediaGroupCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_checkCountAction != null)
            {
                _checkCountAction.Invalidate();
            }
        }

        public RelayCommand ClearEmptyTagsFilterCommand
        {
            get;
            private set;
        }

        public bool HasEmptyTags
        {
            get
            {
                return (bool)GetValue(HasEmptyTagsProperty);
            }
            set
            {
                SetValue(HasEmptyTagsProperty, value);
            }
        }

        public static readonly DependencyProperty HasEmptyTagsProperty = DependencyProperty.Register("HasEmptyTags", typeof(bool), typeof(TabTagNavigator), new UIPropertyMetadata());

        public TagStamper TagStamper
        {
            get
            {
                return (TagStamper)GetValue(TagStamperProperty);
            }
            set
            {
                SetValue(TagStamperProperty, value);
            }
        }

        public static readonly DependencyProperty TagStamperProperty = DependencyProperty.Register("TagStamper", typeof(TagStamper), typeof(TabTagNavigator), new UIPropertyMetadata());
    }
}
