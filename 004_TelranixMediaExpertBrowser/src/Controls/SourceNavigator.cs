/*
 * Builds a navigator tree of media sources and their nested folders, showing either online or
 * local sources depending on IsOnline. The constructor subscribes to the media sources service for
 * source arrival and removal, has Helper attach GroupMapping to the "FolderGroupMapping" resource,
 * and snapshots the sources to show. Setting a GroupMapping creates a fresh root collection behind
 * a custom-sorted view and listens to its media groups. Added or removed groups then split each
 * folder key's path into segments and create or prune folder items level by level.
 * ResetSourceWithFolders rebuilds the whole tree from the source snapshot and all current groups,
 * and runs from EndInit and whenever IsOnline changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Interactivity;
using Telranix.MediaExpert.Browser.Helpers;
using Telranix.MediaExpert.Browser.Indexing;
using Telranix.MediaExpert.Browser.Organizing;
using Telranix.MediaExpert.Browser.Properties;

namespace Telranix.MediaExpert.Browser.Controls
{
    using Indexing;
    using Helpers;

    public class SourceNavigator : GroupMappedNavigator, IComparer, ISupportInitialize
    {
        #region Fields

        /// <summary>
        /// Snapshot view of the sources matching the current IsOnline mode, rebuilt by
        /// PrepareTargetedSources; it is not updated as the service's sources change later.
        /// </summary>
        private ListCollectionView _servicedSources;
        /// <summary>
        /// Root items, one per source, behind the Items view. A new instance is created each time a
        /// non-null GroupMapping is applied, so the tree exists only after that.
        /// </summary>
        private ObservableCollection<SourceNavigatorRootItem> _sourcesWithFoldersNode;

        #endregion

        #region Construction

        public SourceNavigator()
        {
            var source = MediaSourcesService.Current;

            source.SourceArrived += HandleSourceArrived;
            source.SourceRemoved += HandleSourceRemoved;

            Helper.SetResourceReference(this, GroupMappingProperty, "FolderGroupMapping");
            // Filling the snapshot here keeps _servicedSources non-null, which
            // ResetSourceWithFolders needs before it rebuilds anything.
            PrepareTargetedSources();
        }
       
        #endregion

        #region Implementation of ISupportInitialize

        public void BeginInit()
        {
        }

        public void EndInit()
        {
            // The rebuild waits until initialization ends, so it uses the final IsOnline and
            // IsBrowsingMode values rather than the defaults.
            ResetSourceWithFolders();
        }

        #endregion

        #region Properties

        #region CurrentMediaGroup

        /// <summary>
        /// Setting this property moves the folder selection in the tree to the folder matching the
        /// group's path.
        /// </summary>
        public static readonly DependencyProperty CurrentMediaGroupProperty =
            DependencyProperty.Register("CurrentMediaGroup", typeof(MediaGroup),
                                        typeof(SourceNavigator), new UIPropertyMetadata(HandleCurrentMediaGroupChanged));

        public MediaGroup CurrentMediaGroup
        {
            get  
           { 
                return (MediaGroup) GetValue(CurrentMediaGroupProperty); 
           }
            set { SetValue(CurrentMediaGroupProperty, value); }
        }

        #endregion

        #region CurrentSource

        public static readonly DependencyProperty CurrentSourceProperty =
            DependencyProperty.Register("CurrentSource", typeof(Source), typeof(SourceNavigator), new UIPropertyMetadata());

        public Source CurrentSource
        {
            get { return (Source) GetValue(CurrentSourceProperty); }
            set { SetValue(CurrentSourceProperty, value); }
        }

        #endregion

        #region IsBrowsingModeProperty

        public static readonly DependencyProperty IsBrowsingModeProperty =
            DependencyProperty.Register(
                "IsBrowsingMode", typeof(bool), typeof(SourceNavigator), new UIPropertyMetadata());

        public bool IsBrowsingMode
        {
            get { return (bool)GetValue(IsBrowsingModeProperty); }
            set { SetValue(IsBrowsingModeProperty, value); }
        }
        #endregion

        #region IsOnlineProperty

        /// <summary>
        /// Defaults to true, so the navigator shows online sources unless told otherwise. A change
        /// re-filters the sources and rebuilds the tree.
        /// </summary>
        public static readonly DependencyProperty IsOnlineProperty =
            DependencyProperty.Register(
                "IsOnline", typeof(bool), typeof(SourceNavigator), new UIPropertyMetadata(true, HandleIsOnlineChanged));

        public bool IsOnline
        {
            get { return (bool)(GetValue(IsOnlineProperty)); }
            set { SetValue(IsOnlineProperty, value); }
        }

        #endregion

        #endregion

        #region HandleXYZ


        #region HandleCurrentMediaGroupChanged

        private static void HandleCurrentMediaGroupChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SourceNavigator navigator = (SourceNavigator)d;
            MediaGroup mediaGroup = (MediaGroup)e.NewValue;
            // Clearing the current group leaves the existing selection untouched.
            if (mediaGroup == null)
                return;

            FolderKey groupKey = (FolderKey)mediaGroup.Key;
            Source sourceFromMediaItem = groupKey.MediaSource.Source;

            var rootItem = navigator._sourcesWithFoldersNode.FirstOrDefault(swf => swf.Source == sourceFromMediaItem);
            if (rootItem == null)
                return;

            var folderlist = rootItem.Folders;
            // First clears any existing selection, checking the top level and then the levels
            // below it.
            var test = folderlist.FirstOrDefault(fe => fe.IsSelected);
            if (test == null)
            {
                // The list is replaced on each pass, so step i takes the i-th folder of the list
                // reached so far and searches its children. With i = 0 the first top-level
                // folder's children are searched, and with i = 1 the second of those children's
                // children.
                for (int i = 0; i < folderlist.Count; i++)
                {
                    var foldeur = folderlist[i];
                    folderlist = foldeur.InternalFolders;
                    test = folderlist.FirstOrDefault(fe => fe.IsSelected);
                    if (test != null)
                    {
                        test.IsSelected = false;
                        break;
                    }
                }
            }
            else
                test.IsSelected = false;

            if (rootItem.Folders == null)
                return;

            folderlist = rootItem.Folders;
            var selectedFolder = folderlist.FirstOrDefault(fe => fe.InternalAttachedPaths.Contains(groupKey.Path));
            var pathToCompare = groupKey.Path;
            // Online folder full paths are built with a leading backslash. For example, group path
            // "Album\Sub" produces the folder full path "\Album\Sub", which is what this prefix
            // matches.
            if (sourceFromMediaItem.IsOnline)
                pathToCompare = '\\' + groupKey.Path;
            // Descends through folders whose attached paths include the group path until one's
            // full path equals the target. If no level has such a folder, nothing is selected.
            while (selectedFolder != null)
            {
                if (selectedFolder.InternalFullPath == pathToCompare)
                {
                    selectedFolder.IsSelected = true;   
                    break;
                }
                folderlist = selectedFolder.InternalFolders;
                selectedFolder = folderlist.FirstOrDefault(fe => fe.InternalAttachedPaths.Contains(groupKey.Path));
            }
        }

        #endregion

        #region HandleIsOnlineChanged

        private static void HandleIsOnlineChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var navigator = (SourceNavigator)d;

            navigator.PrepareTargetedSources();
            navigator.ResetSourceWithFolders();
        }

        #endregion
        #endregion

        #region Methods

        #region AddXYZ

        #region AddFolderGroup

        private void AddFolderGroup(MediaGroup mediaGroup)
        {
            var groupKey = (FolderKey)mediaGroup.Key;
            var sourceFromMediaItem = groupKey.MediaSource.Source;
            var mediaSource = groupKey.MediaSource;

            // Groups from sources of the other online mode are ignored, so one navigator never
            // mixes online and local folders.
            if (IsOnline != sourceFromMediaItem.IsOnline)
                return;

            if (IsBrowsingMode && IsOnline && sourceFromMediaItem.MediaSource is FacebookMediaSource && groupKey.FriendlyPath.Contains("Cover Photos"))
                return;

            // A null composition means the path has too few segments (online) or is null (local),
            // and the group is not shown.
            IEnumerable<string> pathComposition = sourceFromMediaItem.IsOnline ? GetOnlinePathComposition(groupKey.Path) : GetPathComposition(groupKey.Path);
            if (pathComposition == null)
                return;

            if (IsBrowsingMode && sourceFromMediaItem.IsOnline && sourceFromMediaItem.Name == Resources.Flickr)
            {
                var rootPath = pathComposition.FirstOrDefault();
                if (rootPath != null && rootPath == Resources.Contacts)
                    return;
            }

            // AddSource can still return null for an absent online source in browsing mode. The
            // group is then dropped.
            var rootItem = _sourcesWithFoldersNode.FirstOrDefault(swf => swf.Source == sourceFromMediaItem) ?? AddSource(sourceFromMediaItem);
            if (rootItem == null)
                return;

            var currentFolders = rootItem.Folders;
            SourceNavigatorFolderItem currentFolder;
            var currentFullPath = default(string);

            foreach (var folder in pathComposition)
            {
                // Empty segments come from leading, doubled or trailing backslashes, and from an
                // empty path that splits into one empty string.
                if (string.IsNullOrEmpty(folder))
                    continue;

                // In online mode the first segment only seeds the full path and gets no folder
                // node. "Album\Sub" yields full path "\Album" here, then a "Sub" folder with full
                // path "\Album\Sub".
                if (IsOnline && currentFullPath == null)
                {
                    currentFullPath += @"\" + folder;
                    continue;
                }
                currentFullPath += @"\" + folder;
                // Folders are matched by name within one level, so groups sharing a prefix reuse
                // the same folder items instead of creating duplicates.
                currentFolder = currentFolders.FirstOrDefault(fe => fe.FolderName == folder);
                if (currentFolder == null)
                {
                    currentFolder = new SourceNavigatorFolderItem(this, folder, GroupMapping, sourceFromMediaItem, currentFullPath, groupKey.Path);
                    currentFolders.Add(currentFolder);
                }
                else
                {
                    // A reused folder records this group's path as well. RemoveFolderGroup relies
                    // on these attached paths to know when no group still uses the folder.
                    currentFolder.InternalAttachedPaths.Add(groupKey.Path);
                }
                // Rebound on every pass, so reused folders also follow the navigator's
                // IsPublishingMode.
                var editModebinding = new Binding(NavigatorItem.IsPublishingModeProperty.Name) { Source = this };
                BindingOperations.SetBinding(currentFolder, NavigatorItem.IsPublishingModeProperty, editModebinding);
                currentFolder.IsDeleteSupportMode = rootItem.IsDeleteSupportMode;
                currentFolders = currentFolder.InternalFolders;
            }

            // For an online source in publishing mode, the group whose path equals the source's
            // AddedFolder becomes the current group. Clearing AddedFolder stops later groups from
            // taking the selection again.
            if (IsPublishingMode && mediaSource.Source.IsOnline)
            {
                var onlineSource = mediaSource as BaseOnlineMediaSource;
                if (onlineSource == null || string.IsNullOrEmpty(onlineSource.AddedFolder) ||
                    onlineSource.AddedFolder != groupKey.Path)
                    return;

                onlineSource.AddedFolder = null;
                CurrentMediaGroup = mediaGroup;
                if (CurrentMediaGroup.IsFolderGroupMapping)
                    CurrentMediaGroup.GroupMapping.IsSelected = true;

            }
        }

        #endregion

        #region AddSource

        private SourceNavigatorRootItem AddSource(Source source)
        {
            MediaSource mediaSource = source.MediaSource;
            // In browsing mode an online source gets no root unless its media source exists and is
            // present.
            if (IsBrowsingMode && source.IsOnline)
            {
                if (mediaSource == null || !mediaSource.IsPresent)
                    return null;
            }

            // Returns the existing root for an already listed source, so calling this repeatedly
            // is harmless.
            SourceNavigatorRootItem rootItem =
                _sourcesWithFoldersNode.FirstOrDefault(swf => swf.Source == source);
            if (rootItem != null)
                return rootItem;

            // Delete and create support come from the media source's capabilities, and both are
            // false when the source has no media source.
            rootItem = new SourceNavigatorRootItem(this, source, GroupMapping, source.Name)
                           {
                               IsDeleteSupportMode = source.MediaSource != null && source.MediaSource.CanDeleteFolder,
                               IsEditableMode = source.MediaSource != null && source.MediaSource.CanCreateFolder
                           };

            _sourcesWithFoldersNode.Add(rootItem);

            return rootItem;
        }

        #endregion

        #endregion

        #region Compare

        int IComparer.Compare(object x, object y)
        {
            var item1 = (SourceNavigatorRootItem)x;
            var item2 = (SourceNavigatorRootItem)y;

            // Local sources always sort before online ones, and online sources are ordered by
            // DriveType difference regardless of sort direction.
            if (item1.Source.IsOnline)
            {
                if (item2.Source.IsOnline == false)
                    return 1;
                else
                    return item1.Source.DriveType - item2.Source.DriveType;
            }
            if (item2.Source.IsOnline == true)
                return -1;

            // Local roots compare by value, ignoring case, and the result is multiplied by the
            // mapping's multiplicator. "photos" versus "Music" is positive, so a negative
            // multiplicator reverses that order.
            int result = StringComparer.OrdinalIgnoreCase.Compare(item1.Value, item2.Value) * GroupMapping.SortDirectionMultiplicator;
            return result;
        }
        #endregion

        #region GetXYZ

        #region GetOnlinePathComposition

        private static IEnumerable<string> GetOnlinePathComposition(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                // Only paths with at least two non-empty segments qualify, because AddFolderGroup
                // turns the first online segment into a prefix only. "Album" returns null, while
                // "Album\Sub" returns two segments.
                string[] pathResult = path.Split(new[] { @"\" }, StringSplitOptions.RemoveEmptyEntries);
                if (pathResult.Count() > 1)
                    return pathResult;
            }

            return null;
        }
        #endregion

        #region GetPathComposition

        private static IEnumerable<string> GetPathComposition(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                // The drive or share root is removed before splitting, so "C:\Photos\2010" becomes
                // "Photos\2010" and splits into "Photos" and "2010". Replace removes every
                // occurrence of the root string, not only the leading one.
                string root = Path.GetPathRoot(path);

                if (!string.IsNullOrEmpty(root))
                    path = path.Replace(root, string.Empty);
            }
            return path != null ? path.Split('\\') : null;
        }
        #endregion

        #endregion

        #region HandleXYZ

        #region HandleMediaGroupsCollectionChanged

        private void HandleMediaGroupsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                // Groups are applied one at a time in the order the event lists them.
                case NotifyCollectionChangedAction.Add:
                    foreach (MediaGroup mediaGroup in e.NewItems)
                        AddFolderGroup(mediaGroup);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (MediaGroup mediaGroup in e.OldItems)
                        RemoveFolderGroup(mediaGroup);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    ResetSourceWithFolders();
                    break;
                // Replaced or moved groups leave the tree as it is. Only a Reset rebuilds it.
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                    break;
            }
        }
        #endregion

        #region HandleSortDirectionChanged

        private void HandleSortDirectionChanged(object sender, SortDirectionEventArgs e)
        {
            // Assigning CustomSort again makes the view re-sort, so Compare picks up the new sort
            // direction.
            Items.CustomSort = this;
        }

        #endregion

        #region HandleSourceArrived

        private void HandleSourceArrived(object sender, SourceManipulationEventArgs e)
        {
            // Arrivals only matter for local navigators. Online roots come from the snapshot and
            // from AddFolderGroup.
            if(IsOnline) return;

            // Sources that arrive inactive get no root until a later rebuild.
            if(e.Source.IsActive == false) return;
            AddSource(e.Source);
        }

        #endregion

        #region HandleSourceRemoved

        private void HandleSourceRemoved(object sender, SourceManipulationEventArgs e)
        {
            if (IsOnline) return;

            RemoveSource(e.Source);
        }

        #endregion

        #endregion

        #region OnXYZ

        #region OnGroupMappingChanged

        protected override void OnGroupMappingChanged(GroupMapping oldValue, GroupMapping newValue)
        {
            if (oldValue != null)
            {
                // Unsubscribing from the old mapping stops its groups from still changing this
                // tree.
                oldValue.MediaGroups.CollectionChanged -= HandleMediaGroupsCollectionChanged;
                oldValue.SortDirectionChanged -= HandleSortDirectionChanged;
            }
            if (newValue != null)
            {
                // The tree starts empty for a new mapping. It is refilled by later group events or
                // by ResetSourceWithFolders, not here.
                _sourcesWithFoldersNode = new ObservableCollection<SourceNavigatorRootItem>();
                Items = new ListCollectionView(_sourcesWithFoldersNode) { CustomSort = this };
                newValue.MediaGroups.CollectionChanged += HandleMediaGroupsCollectionChanged;
                newValue.SortDirectionChanged += HandleSortDirectionChanged;
            }
            else
                Items = null;
        }
        #endregion

        #endregion

        #region PrepareTargetedSources

        private void PrepareTargetedSources()
        {
            var sourcesService = MediaSourcesService.Current;

            // Online mode takes every online source. Local mode takes only offline sources whose
            // media source exists and has started.
            List<Source> sources = IsOnline
                                           ? sourcesService.Sources.Where(s => s.IsOnline).ToList()
                                           : sourcesService.Sources.Where(
                                               s => !s.IsOnline && s.MediaSource != null && s.MediaSource.IsStarted).
                                                 ToList();
            _servicedSources = new ListCollectionView(sources);
        }

        #endregion

        #region RemoveXYZ

        #region RemoveFolderGroup

        private void RemoveFolderGroup(MediaGroup mediaGroup)
        {
            var groupKey = (FolderKey)mediaGroup.Key;
            var sourceFromMediaItem = groupKey.MediaSource.Source;
            if (IsOnline != sourceFromMediaItem.IsOnline)
                return;

            SourceNavigatorRootItem rootItem = _sourcesWithFoldersNode.FirstOrDefault(swf => swf.Source == sourceFromMediaItem);
            if (rootItem == null)
                return;
            ObservableCollection<SourceNavigatorFolderItem> rootFolders = rootItem.Folders;
            // Walks down the branch holding this group's path, removing the path at each level. If
            // folder X holds two group paths and its child Y only this one, X survives and Y is
            // removed.
            SourceNavigatorFolderItem currentFolder = rootFolders.FirstOrDefault(fe => fe.InternalAttachedPaths.Contains(groupKey.Path));
            while (currentFolder != null)
            {
                currentFolder.InternalAttachedPaths.Remove(groupKey.Path);
                if (currentFolder.InternalAttachedPaths.Count == 0)
                {
                    // Removing a folder also drops all folders below it, so the walk stops here.
                    rootFolders.Remove(currentFolder);
                    currentFolder = null;
                }
                else
                {
                    rootFolders = currentFolder.InternalFolders;
                    currentFolder = rootFolders.FirstOrDefault(fe => fe.InternalAttachedPaths.Contains(groupKey.Path));
                }
            }
        }
        #endregion

        #region RemoveSource

        private void RemoveSource(Source source)
        {
            SourceNavigatorRootItem rootItem = _sourcesWithFoldersNode.FirstOrDefault(swf => swf.Source == source);
            // When no root matches, the collection's Remove gets null and the collection stays
            // unchanged.
            _sourcesWithFoldersNode.Remove(rootItem);
        }
        #endregion

        #endregion

        #region ResetSourceWithFolders

        private void ResetSourceWithFolders()
        {
            _sourcesWithFoldersNode.Clear();
            if (_servicedSources == null)
                return;
            // The source snapshot is refreshed before rebuilding, so a changed IsOnline or a newly
            // started local source is taken into account.
            PrepareTargetedSources();

            foreach (Source src in _servicedSources)
            {
                // Roots are added for all serviced sources first, so sources with no folder groups
                // still appear.
                AddSource(src);
            }
            if (GroupMapping == null)
                return;

            GroupMapping.MediaGroupCollection groups = GroupMapping.MediaGroups;
            // Replays every current group, so the rebuilt tree matches what the incremental add
            // events would have produced.
            foreach (MediaGroup mediaGroup in groups)
            {
                AddFolderGroup(mediaGroup);
            }
        }

        #endregion
        #endregion
    }
}
