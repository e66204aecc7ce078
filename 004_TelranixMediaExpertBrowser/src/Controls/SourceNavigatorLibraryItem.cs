/*
 * Builds a tree of user special folders from the FolderGroupMapping resource, with one
 * SourceNavigatorFolderItem for each path segment. When the group mapping changes, the item moves
 * its event handlers to the new mapping and rebuilds the tree. After that, group additions,
 * removals and resets keep the tree in step. Groups whose path is not a user special folder are
 * skipped, and top-level folders are sorted by name in the mapping's sort direction.
 */
namespace Telranix.MediaExpert.Browser.Controls
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.IO;
    using System.Linq;
    using System.Windows.Data;

    using Telranix.MediaExpert.Browser.Helpers;
    using Telranix.MediaExpert.Browser.Indexing;
    using Telranix.MediaExpert.Browser.Organizing;

    public class SourceNavigatorLibraryItem : GroupMappedNavigator, IComparer
    {
        /// <summary>
        /// Top-level folder nodes; deeper nodes live in each node's InternalFolders.
        /// </summary>
        private readonly ObservableCollection<SourceNavigatorFolderItem> _userFolders;

        public SourceNavigatorLibraryItem()
        {
            this._userFolders = new ObservableCollection<SourceNavigatorFolderItem>();
            // Because this is a resource reference, GroupMapping follows the FolderGroupMapping
            // resource rather than being set once.
            this.SetResourceReference(GroupMappingProperty, "FolderGroupMapping");
            Items = new ListCollectionView(this._userFolders) { CustomSort = this };
        }

        /// <summary>
        /// Walks the group's friendly path one segment at a time, reusing a node with the same
        /// FolderName at each level or creating one. For D:\Library\Photos it yields nodes \Library
        /// and \Library\Photos, and each records the group's Path as attached.
        /// </summary>
        private void AddUserFolderGroup(MediaGroup mediaGroup)
        {
            var groupKey = (FolderKey)mediaGroup.Key;
            MediaSource mediaSource = groupKey.MediaSource;
            Source source = mediaSource.Source;
            // A trailing backslash is appended before asking whether the path is a user special
            // folder.
            if (DirectoriesValidator.GetUserSpecialFolder(groupKey.Path + '\\') == null)
            {
                //It isn't a user folder
                return;
            }

            ObservableCollection<SourceNavigatorFolderItem> folders = this._userFolders;
            SourceNavigatorFolderItem parent;
            string folderPath = null;
            foreach (string folder in GetPathComposition(groupKey.FriendlyPath))
            {
                // Empty segments, such as the one after a trailing backslash, are skipped.
                if (string.IsNullOrEmpty(folder))
                {
                    continue;
                }

                folderPath = folderPath + '\\' + folder;

                // Sibling nodes are matched by name using ordinal, case-sensitive string equality.
                parent = folders.FirstOrDefault(fe => fe.FolderName == folder);

                if (parent == null)
                {
                    parent = new SourceNavigatorFolderItem(this, folder, this.GroupMapping, source, folderPath, groupKey.Path);
                    folders.Add(parent);
                }
                else
                {
                    parent.InternalAttachedPaths.Add(groupKey.Path);
                }

                folders = parent.InternalFolders;
            }
        }

        /// <summary>
        /// Top-level nodes sort by folder name ignoring case, scaled by the mapping's sort
        /// direction multiplier.
        /// </summary>
        int IComparer.Compare(object x, object y)
        {
            var item = (SourceNavigatorFolderItem)x;
            var otherItem = (SourceNavigatorFolderItem)y;

            return StringComparer.OrdinalIgnoreCase.Compare(item.FolderName, otherItem.FolderName) * this.GroupMapping.SortDirectionMultiplicator;
        }

        /// <summary>
        /// Strips the drive root and splits the rest on backslashes, so "D:\Library\Photos" gives
        /// "Library" and "Photos"; a null path gives null.
        /// </summary>
        private static IEnumerable<string> GetPathComposition(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                string root = Path.GetPathRoot(path);
                if (!string.IsNullOrEmpty(root))
                {
                    path = path.Replace(root, string.Empty);
                }
            }

                return path == null ? null : path.Split('\\');
        }

        private void HandleMediaGroupsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    for (int i = 0; i < e.NewItems.Count; i++)
                    {
                        this.AddUserFolderGroup((MediaGroup)e.NewItems[i]);
                    }

                    break;
                case NotifyCollectionChangedAction.Remove:
                    // Removed groups are processed from the last to the first.
                    for (int i = e.OldItems.Count - 1; i > -1; i--)
                    {
                        this.RemoveUserFolderGroup((MediaGroup)e.OldItems[i]);
                    }

                    break;
                case NotifyCollectionChangedAction.Reset:
                    this.ResetUserFolders();
                    break;
            }
        }

        /// <summary>
        /// Reassigning CustomSort resorts the top-level nodes in the new direction.
        /// </summary>
        private void HandleSortDirectionChanged(object sender, SortDirectionEventArgs e)
        {
            Items.CustomSort = this;
        }

        /// <summary>
        /// Moves both subscriptions from the old mapping to the new one before rebuilding, so only
        /// the current mapping's events reach this item.
        /// </summary>
        protected override void OnGroupMappingChanged(GroupMapping oldValue, GroupMapping newValue)
        {
            if (oldValue != null)
            {
                oldValue.MediaGroups.CollectionChanged -= this.HandleMediaGroupsCollectionChanged;
                oldValue.SortDirectionChanged -= this.HandleSortDirectionChanged;
            }

            if (newValue != null)
            {
                newValue.MediaGroups.CollectionChanged += this.HandleMediaGroupsCollectionChanged;
                newValue.SortDirectionChanged += this.HandleSortDirectionChanged;
            }

            this.ResetUserFolders();
        }

        /// <summary>
        /// Follows the chain of nodes that list the group's path, removing the path at each level.
        /// The first node left with no paths is removed from its parent collection together with
        /// its subtree, which ends the walk.
        /// </summary>
        private void RemoveUserFolderGroup(MediaGroup mediaGroup)
        {
            var groupKey = (FolderKey)mediaGroup.Key;
            ObservableCollection<SourceNavigatorFolderItem> folders = this._userFolders;
            SourceNavigatorFolderItem userDirectoryItem = folders.FirstOrDefault(fe => fe.InternalAttachedPaths.Contains(groupKey.Path));
            while (userDirectoryItem != null)
            {
                userDirectoryItem.InternalAttachedPaths.Remove(groupKey.Path);
                if (userDirectoryItem.InternalAttachedPaths.Count != 0)
                {
                    folders = userDirectoryItem.InternalFolders;
                    userDirectoryItem = folders.FirstOrDefault(fe => fe.InternalAttachedPaths.Contains(groupKey.Path));
                }
                else
                {
                    folders.Remove(userDirectoryItem);
                    userDirectoryItem = null;
                }
            }
        }

        /// <summary>
        /// Clears the tree and re-adds every group of the current mapping; when there is no mapping
        /// the tree stays empty.
        /// </summary>
        private void ResetUserFolders()
        {
            this._userFolders.Clear();

            if (this.GroupMapping == null)
            {
                return;
            }

            GroupMapping.MediaGroupCollection mediaGroups = this.GroupMapping.MediaGroups;
            foreach (MediaGroup mediaGroup in mediaGroups)
            {
                this.AddUserFolderGroup(mediaGroup);
            }
        }
    }
}
