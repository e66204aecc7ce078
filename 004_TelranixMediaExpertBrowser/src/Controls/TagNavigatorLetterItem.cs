/*
 * A letter node in the tag tree. TagNavigator fills and prunes InternalTags. The node's view sorts
 * those word items by passing their media groups to the navigator's GroupMapping.Compare. Its
 * navigate command goes to the first word in that sorted order.
 */
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

using Telranix.MediaExpert.Browser.Commands;

namespace Telranix.MediaExpert.Browser.Controls
{
    public class TagNavigatorLetterItem : NavigatorItem, IComparer
    {
        /// <summary>
        /// Owned and changed by TagNavigator; the view re-sorts as entries are added or removed.
        /// </summary>
        internal readonly ObservableCollection<TagNavigatorWordItem> InternalTags;

        public TagNavigatorLetterItem(TagNavigator tagNavigator, string letterKey)
        {
            InternalTags = new ObservableCollection<TagNavigatorWordItem>();

            Items = new ListCollectionView(InternalTags) {CustomSort = this};

            LetterKey = letterKey;
            NavigateCommand = new RelayCommand(HandleNavigateCommand);
            TagNavigator = tagNavigator;
        }

        public string LetterKey { get; private set; }
        public ICommand NavigateCommand { get; private set; }
        public TagNavigator TagNavigator { get; private set; }

        #region IComparer Members

        int IComparer.Compare(object x, object y)
        {
            var xWordItem = (TagNavigatorWordItem) x;
            // Null entries are passed on as null groups, so the mapping's Compare decides where
            // they go.
            var mediaGroupX = xWordItem == null ? null : xWordItem.MediaGroup;

            var yWordItem = (TagNavigatorWordItem) y;
            var mediaGroupY = yWordItem == null ? null : yWordItem.MediaGroup;

            return TagNavigator.GroupMapping.Compare(mediaGroupX, mediaGroupY);
        }

        #endregion

        private void HandleNavigateCommand(object obj)
        {
            var collectionView = Items;

            // An empty or missing view makes navigation do nothing.
            if (collectionView == null || collectionView.Count <= 0)
            {
                return;
            }

            // Index 0 of the sorted view, not of InternalTags, so the target follows the mapping's
            // sort direction.
            var wordItem = (TagNavigatorWordItem) collectionView.GetItemAt(0);
            var group = wordItem.MediaGroup;

            group.NavigateCommand.Execute(obj);
        }
    }
}
