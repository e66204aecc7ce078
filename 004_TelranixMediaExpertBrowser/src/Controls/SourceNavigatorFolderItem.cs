/*
 * Represents one folder node in a navigator tree and ties it to the media group whose folder key
 * matches the node's path. A node gets its path, owning source and first attached group path from
 * its creator. It keeps child nodes in InternalFolders, which are shown through a view sorted by
 * this class's own Compare. CurrentMediaGroup and the navigate handler both build a key of the
 * form "(source id)\path" for each group and take the first group that matches the node, either
 * exactly or as a descendant. That group then drives navigation and the tagging, rating and date
 * stamping of the folder's items. The explorer and remove commands turn the node path back into a
 * disk folder and act only when the source's media is present and the folder exists.
 */
namespace Telranix.MediaExpert.Browser.Controls
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Input;

    using Telranix.MediaExpert.Browser.Commands;
    using Telranix.MediaExpert.Browser.Helpers;
    using Telranix.MediaExpert.Browser.Indexing;
    using Telranix.MediaExpert.Browser.Organizing;
    using Telranix.MediaExpert.Browser.Properties;

    /// <summary>
    /// Acts as its own comparer for the child view, so children are ordered by full path ignoring
    /// case, in the direction the group mapping sets.
    /// </summary>
    public sealed class SourceNavigatorFolderItem : NavigatorItem, IComparer
    {
        public static readonly DependencyProperty FolderNameProperty =
            DependencyProperty.Register("FolderName", typeof(string), typeof(SourceNavigatorFolderItem), new UIPropertyMetadata());

        public static readonly DependencyProperty MediaCountVisibilityProperty =
            DependencyProperty.Register("MediaCountVisibility", typeof(bool), typeof(SourceNavigatorFolderItem), new UIPropertyMetadata(true));

        public static readonly DependencyProperty NavigateCommandProperty =
            DependencyProperty.Register("NavigateCommand", typeof(ICommand), typeof(SourceNavigatorFolderItem), new UIPropertyMetadata());

        public static readonly DependencyProperty OpenInWindowsExplorerCommandProperty =
            DependencyProperty.Register("OpenInWindowsExplorerCommand", typeof(ICommand), typeof(SourceNavigatorFolderItem), new UIPropertyMetadata());

        public static readonly DependencyProperty RemoveFolderCommandProperty =
            DependencyProperty.Register("RemoveFolderCommand", typeof(ICommand), typeof(SourceNavigatorFolderItem), new UIPropertyMetadata());

        public static readonly DependencyProperty ApplyTagCommandProperty =
            DependencyProperty.Register("ApplyTagCommand", typeof(ICommand), typeof(SourceNavigatorFolderItem), new UIPropertyMetadata());

        public static readonly DependencyProperty ApplyGroupCommandProperty =
            DependencyProperty.Register("ApplyGroupCommand", typeof(ICommand), typeof(SourceNavigatorFolderItem), new UIPropertyMetadata());

        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(SourceNavigatorFolderItem), new UIPropertyMetadata(false));

        public static readonly DependencyProperty IsDeleteSupportModeProperty =
            DependencyProperty.Register("IsDeleteSupportMode", typeof(bool), typeof(SourceNavigatorFolderItem), new UIPropertyMetadata(false));

        public static readonly DependencyProperty SourceProperty =
           DependencyProperty.Register("Source", typeof(Source), typeof(SourceNavigatorFolderItem), new UIPropertyMetadata());

        /// <summary>
        /// Mapping whose MediaGroups are scanned to find this node's group; it also supplies the
        /// sort direction multiplier used by Compare.
        /// </summary>
        private readonly GroupMapping _groupMapping;

        /// <summary>
        /// Tree owner. When it is a SourceNavigator, group keys are matched by their raw Path and
        /// the navigator's browsing mode applies; under any other owner they are matched by
        /// FriendlyPath.
        /// </summary>
        private readonly NavigatorItem _rootNode;

        /// <summary>
        /// Group folder paths that reach this node; the library item adds a path when another group
        /// passes through the same node and removes the node once the set is empty.
        /// </summary>
        internal HashSet<string> InternalAttachedPaths;

        internal ObservableCollection<SourceNavigatorFolderItem> InternalFolders;

        /// <summary>
        /// Node path used in the match key; the library item builds it as a leading backslash plus
        /// segments, for example \Library\Photos.
        /// </summary>
        internal string InternalFullPath;

        /// <summary>
        /// attachedPath seeds InternalAttachedPaths, and each command property is bound to this
        /// node's own handler.
        /// </summary>
        internal SourceNavigatorFolderItem(NavigatorItem rootNode, string folderName, GroupMapping groupMapping, Source source, string fullPath, string attachedPath)
        {
            this._rootNode = rootNode;
            this._groupMapping = groupMapping;
            this.Source = source;

            this.InternalFullPath = fullPath;
            this.InternalAttachedPaths = new HashSet<string> { attachedPath };

            this.InternalFolders = new ObservableCollection<SourceNavigatorFolderItem>();
            // Children are exposed only through this view, which uses Compare for ordering.
            this.Items = new ListCollectionView(this.InternalFolders) { CustomSort = this };

            this.FolderName = folderName;

            this.NavigateCommand = new RelayCommand(this.HandleNavigateCommand);

            this.OpenInWindowsExplorerCommand = new RelayCommand(this.HandleOpenInWindowsExplorerCommand);

            this.RemoveFolderCommand = new RelayCommand(this.HandleRemoveFolderCommand);

            this.ApplyTagCommand = new RelayCommand(this.HandleApplyTagCommand);

            this.ApplyGroupCommand = new RelayCommand(this.HandleApplyGroupCommand);
        }

        /// <summary>
        /// Searches the mapping's groups for the one that belongs to this folder; the first match
        /// in MediaGroups order wins, and the result is null when none match.
        /// </summary>
        public MediaGroup CurrentMediaGroup
        {
            get
            {
                // The key for this node; for example, a Source.Id of S and a path of \Photos give
                // (S)\Photos.
                string normalizedKey = string.Format("({0}){1}", this.Source.Id, InternalFullPath);

                MediaGroup result = null;

                foreach (MediaGroup group in this._groupMapping.MediaGroups)
                {
                    var folderKey = (FolderKey)group.Key;
                    // Groups from a different media source can never match this node.
                    if (folderKey.MediaSource != this.Source.MediaSource)
                    {
                        continue;
                    }

                    string folderItemKey;

                    if (this._rootNode is SourceNavigator)
                    {
                        folderItemKey = folderKey.Path;
                    }
                    else
                    {
                        // Under other owners this branch comes to FriendlyPath without its
                        // trailing backslash, whichever side of the comparison is chosen.
                        string root = folderKey.Path;
                        string friendlyRoot = folderKey.FriendlyPath.TrimEnd('\\');
                        folderItemKey = root == friendlyRoot ? root : friendlyRoot;
                    }

                    if (!string.IsNullOrEmpty(folderItemKey))
                    {
                        // Removes the drive root so group keys line up with node paths, which
                        // carry none; for example, C:\Photos\2019 becomes Photos\2019.
                        string root = Path.GetPathRoot(folderItemKey);
                        if (!string.IsNullOrEmpty(root))
                        {
                            folderItemKey = folderItemKey.Replace(root, string.Empty);
                        }
                    }

                    // Group key in the same shape as normalizedKey; in the example above it is
                    // (S)\Photos\2019.
                    string ni = string.Format("({0})\\{1}", group.MediaSource.Source.Id, folderItemKey);

                    if (this._rootNode is SourceNavigator)
                    {
                        var navigator = this._rootNode as SourceNavigator;
                        // In browsing mode only the group for exactly this folder counts, and
                        // MediaCountVisibility is left as it was.
                        if (navigator.IsBrowsingMode)
                        {
                            if (ni != normalizedKey)
                            {
                                continue;
                            }
                        }
                        else
                        {
                            // The prefix test needs a backslash after the key, so "(S)\Photo" does
                            // not match "(S)\Photos".
                            if (ni != normalizedKey && !ni.StartsWith(normalizedKey.TrimEnd('\\') + "\\"))
                            {
                                continue;
                            }

                            // The count is shown only when the chosen group is this folder itself;
                            // a descendant match such as (S)\Photos\2019 hides it. Reading this
                            // property therefore changes MediaCountVisibility as a side effect.
                            this.MediaCountVisibility = ni == normalizedKey;
                        }
                    }
                    else
                    {
                        // Owners other than SourceNavigator always accept either an exact match or
                        // a descendant match.
                        if (ni != normalizedKey && !ni.StartsWith(normalizedKey.TrimEnd('\\') + "\\"))
                        {
                            continue;
                        }

                        this.MediaCountVisibility = ni == normalizedKey;
                    }

                    result = group;
                    break;
                }

                return result;
            }
        }

        /// <summary>
        /// Element instances of the current group, or null when no group matches; every read
        /// repeats the CurrentMediaGroup search.
        /// </summary>
        public IEnumerable<ElementInstance> FolderItems
        {
            get
            {
                MediaGroup mediaGroup = this.CurrentMediaGroup;
                return mediaGroup != null ? this._groupMapping.GetElementInstances(mediaGroup) : null;
            }
        }

        /// <summary>
        /// Orders children by full path ignoring case; multiplying by the mapping's multiplier
        /// flips the order for the other direction. Both arguments must be
        /// SourceNavigatorFolderItem or the casts throw.
        /// </summary>
        public int Compare(object x, object y)
        {
            var item = (SourceNavigatorFolderItem)x;
            var otherItem = (SourceNavigatorFolderItem)y;

            return StringComparer.OrdinalIgnoreCase.Compare(item.InternalFullPath, otherItem.InternalFullPath) * this._groupMapping.SortDirectionMultiplicator;
        }

        /// <summary>
        /// Repeats the CurrentMediaGroup search without touching MediaCountVisibility, then hands
        /// the group found to the navigator or runs the group's NavigateCommand.
        /// </summary>
        private void HandleNavigateCommand(object obj)
        {
            string normalizedKey = string.Format("({0}){1}", this.Source.Id, InternalFullPath);

            MediaGroup mediaGroup = null;

            foreach (MediaGroup group in this._groupMapping.MediaGroups)
            {
                var folderKey = (FolderKey)group.Key;
                if (folderKey.MediaSource != this.Source.MediaSource)
                {
                    continue;
                }

                string folderItemKey;

                if (this._rootNode is SourceNavigator)
                {
                    folderItemKey = folderKey.Path;
                }
                else
                {
                    string root = folderKey.Path;
                    string friendlyRoot = folderKey.FriendlyPath.TrimEnd('\\');
                    folderItemKey = root == friendlyRoot ? root : friendlyRoot;
                }

                if (!string.IsNullOrEmpty(folderItemKey))
                {
                    string root = Path.GetPathRoot(folderItemKey);
                    if (!string.IsNullOrEmpty(root))
                    {
                        folderItemKey = folderItemKey.Replace(root, string.Empty);
                    }
                }

                string ni = string.Format("({0})\\{1}", group.MediaSource.Source.Id, folderItemKey);

                if (this._rootNode is SourceNavigator)
                {
                    var navigator = this._rootNode as SourceNavigator;
                    if (navigator.IsBrowsingMode)
                    {
                        if (ni != normalizedKey)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        if (ni != normalizedKey && !ni.StartsWith(normalizedKey.TrimEnd('\\') + "\\"))
                        {
                            continue;
                        }
                    }
                }
                else
                {
                    if (ni != normalizedKey && !ni.StartsWith(normalizedKey.TrimEnd('\\') + "\\"))
                    {
                        continue;
                    }
                }

                mediaGroup = group;
                break;
            }

            // Under a SourceNavigator the navigator's current group is set even when it is null,
            // so a folder with no group clears the selection; the group's own navigation runs only
            // outside browsing mode.
            if (this._rootNode is SourceNavigator)
            {
                var navigator = this._rootNode as SourceNavigator;
                navigator.CurrentMediaGroup = mediaGroup;
                if (mediaGroup == null)
                {
                    return;
                }

                if (!navigator.IsBrowsingMode)
                {
                    mediaGroup.NavigateCommand.Execute(null);
                }
            }
            else
            {
                // Under other owners a found group is navigated to directly, and nothing happens
                // when no group matches.
                if (mediaGroup == null)
                {
                    return;
                }

                mediaGroup.NavigateCommand.Execute(null);
            }
        }

        private void HandleOpenInWindowsExplorerCommand(object obj)
        {
            Source source = this.Source;
            MediaSource mediaSource = source.MediaSource;
            // Does nothing when the source has no media or its media is not present.
            if (mediaSource == null || !mediaSource.IsPresent)
            {
                return;
            }

            string folder;

            // Under a SourceNavigator the disk path is the source name followed by the node path;
            // otherwise the node path is passed through ConvertFolderFromSpecialFolder.
            if (this._rootNode is SourceNavigator)
            {
                folder = source.Name + InternalFullPath;
            }
            else
            {
                folder = DirectoriesValidator.ConvertFolderFromSpecialFolder(InternalFullPath);
            }

            if (string.IsNullOrEmpty(folder))
            {
                return;
            }

            // GetFullPath resolves a relative result against the current directory; a folder that
            // does not exist is ignored rather than passed to Explorer.
            if (!Directory.Exists(Path.GetFullPath(folder)))
            {
                return;
            }

            Process.Start("explorer.exe", Path.GetFullPath(folder));
        }

        /// <summary>
        /// After the user confirms, takes a folder out of the source's indexing. The shown code
        /// deletes nothing on disk; it edits the source's priority and excluded folder lists and
        /// then restarts the source.
        /// </summary>
        private void HandleRemoveFolderCommand(object obj)
        {
            string path;

            Source source = this.Source;
            MediaSource mediaSource = source.MediaSource;
            if (mediaSource == null || !mediaSource.IsPresent)
            {
                return;
            }

            // The folder path is resolved the same way as for the explorer command, then made
            // absolute before the existence check and the list matching.
            if (this._rootNode is SourceNavigator)
            {
                path = source.Name + InternalFullPath;
            }
            else
            {
                path = DirectoriesValidator.ConvertFolderFromSpecialFolder(InternalFullPath);
            }

            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            path = Path.GetFullPath(path);

            if (!Directory.Exists(path))
            {
                return;
            }

            string message = string.Format(Resources.AreYouSureYouWantDeleteTheFolder, path);
            // Only a No answer cancels; any other dialog result continues.
            if (Helper.GetService<IMessageDialogService>().Show(message, Application.Current.MainWindow.Title, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.OK) == MessageBoxResult.No)
            {
                return;
            }
            
            // The service is looked up as an application resource, and without it nothing changes.
            var mediaSourcesService = Application.Current.TryFindResource("MediaSourcesService") as MediaSourcesService;
            if (mediaSourcesService == null)
            {
                return;
            }

            mediaSource = this.Source.MediaSource;
            if (mediaSource == null)
            {
                return;
            }

            // If the folder is itself a priority folder, matched by exact path string, it is
            // dropped from the list and from the database. Any other folder is added as a new
            // excluded folder with a fresh Guid.
            var priorityFolder = source.ObservablePriorityFolders.FirstOrDefault(f => f.Path == path);
            if (priorityFolder != null)
            {
                source.ObservablePriorityFolders.Remove(priorityFolder);
                mediaSourcesService.Database.DeleteObject(priorityFolder);
            }
            else
            {
                source.ExcludedFolders.Add(new ExcludedFolder { Id = Guid.NewGuid(), Path = path });
            }

            // The source is stopped if it is running, saved with its display flag set, and started
            // again so the new folder lists take effect.
            if (mediaSource.IsStarted)
            {
                mediaSourcesService.StopSource(mediaSource, false);
            }

            source.IsDisplayMediaActive = true;
            mediaSourcesService.Save();

            mediaSourcesService.StartSource(this.Source);
        }

        /// <summary>
        /// Handles a drop on this folder by applying the dragged keyword to every item of the
        /// folder's current group.
        /// </summary>
        private void HandleApplyTagCommand(object obj)
        {
            var dragEventArgs = obj as DragEventArgs;
            if (dragEventArgs == null)
            {
                return;
            }

            IDataObject data = dragEventArgs.Data;
            if (data == null)
            {
                return;
            }

            string[] formats = data.GetFormats(false);
            // Only the first format is examined, because the loop always ends after one pass. The
            // tag stays null when that data is not a MediaGroup or its key is not a KeywordTag.
            foreach (string format in formats)
            {
                KeywordTag keywordTag = null;
                var mediaGroup = data.GetData(format) as MediaGroup;
                if (mediaGroup != null)
                {
                    keywordTag = mediaGroup.Key as KeywordTag;
                }

                // Holding Alt during the drop sets the append flag passed to ApplyKeyword.
                bool append = (dragEventArgs.KeyStates & DragDropKeyStates.AltKey) != 0;

                Helper.ApplyKeyword(this.FolderItems, keywordTag, append);

                break;
            }
        }

        /// <summary>
        /// Applies a dropped group's value to this folder's items according to the kind of mapping
        /// the group came from: keyword tag, integer rating, or date taken.
        /// </summary>
        private void HandleApplyGroupCommand(object obj)
        {
            var dragEventArgs = obj as DragEventArgs;
            if (dragEventArgs == null)
            {
                return;
            }

            IDataObject data = dragEventArgs.Data;
            if (data == null)
            {
                return;
            }

            string[] formats = data.GetFormats(false);
            // Formats are scanned until one yields a MediaGroup, and that format ends the loop
            // even when its mapping is none of the three kinds handled here.
            foreach (string format in formats)
            {
                var mediaGroup = data.GetData(format) as MediaGroup;
                if (mediaGroup != null)
                {
                    if (mediaGroup.GroupMapping is KeywordGroupMapping)
                    {
                        Helper.ApplyKeyword(
                            this.FolderItems,
                            mediaGroup.Key as KeywordTag,
                            (dragEventArgs.KeyStates & DragDropKeyStates.AltKey) != 0);
                    }
                    else if (mediaGroup.GroupMapping is RatingGroupMapping)
                    {
                        Helper.ApplyRating(this.FolderItems, (int)mediaGroup.Key);
                    }
                    else if (mediaGroup.GroupMapping is DateGroupMapping)
                    {
                        // The key is unboxed as DateTime before being widened to a nullable, so
                        // the key must be a boxed DateTime.
                        Helper.ApplyDateTaken(this.FolderItems, (DateTime?)(DateTime)mediaGroup.Key);
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Reassigning CustomSort makes the view sort again, for example after the sort direction
        /// changes; the call recurses so every descendant is resorted too.
        /// </summary>
        internal void Sort()
        {
            this.Items.CustomSort = this;

            foreach (SourceNavigatorFolderItem item in this.InternalFolders)
            {
                item.Sort();
            }
        }

        public string FolderName
        {
            get
            {
                return (string)GetValue(FolderNameProperty);
            }
            set
            {
                SetValue(FolderNameProperty, value);
            }
        }

        public ICommand NavigateCommand
        {
            get
            {
                return (ICommand)GetValue(NavigateCommandProperty);
            }
            set
            {
                SetValue(NavigateCommandProperty, value);
            }
        }

        public bool MediaCountVisibility
        {
            get
            {
                return (bool)GetValue(MediaCountVisibilityProperty);
            }
            set
            {
                SetValue(MediaCountVisibilityProperty, value);
            }
        }

        public ICommand OpenInWindowsExplorerCommand
        {
            get
            {
                return (ICommand)GetValue(OpenInWindowsExplorerCommandProperty);
            }
            set
            {
                SetValue(OpenInWindowsExplorerCommandProperty, value);
            }
        }

        public ICommand RemoveFolderCommand
        {
            get
            {
                return (ICommand)GetValue(RemoveFolderCommandProperty);
            }
            set
            {
                SetValue(RemoveFolderCommandProperty, value);
            }
        }

        public ICommand ApplyTagCommand
        {
            get
            {
                return (ICommand)GetValue(ApplyTagCommandProperty);
            }
            set
            {
                SetValue(ApplyTagCommandProperty, value);
            }
        }

        public ICommand ApplyGroupCommand
        {
            get
            {
                return (ICommand)GetValue(ApplyGroupCommandProperty);
            }
            set
            {
                SetValue(ApplyGroupCommandProperty, value);
            }
        }

        public bool IsSelected
        {
            get
            {
                return (bool)GetValue(IsSelectedProperty);
            }
            set
            {
                SetValue(IsSelectedProperty, value);
            }
        }

        public bool IsDeleteSupportMode
        {
            get
            {
                return (bool)GetValue(IsDeleteSupportModeProperty);
            }
            set
            {
                SetValue(IsDeleteSupportModeProperty, value);
            }
        }

        public Source Source
        {
            get
            {
                return (Source)GetValue(SourceProperty);
            }
            set
            {
                SetValue(SourceProperty, value);
            }
        }
    }
}
