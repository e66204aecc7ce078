/*
 * Represents one source at the top of a SourceNavigator, holding the folder nodes beneath it and
 * the commands to navigate, refresh the source or open it in Explorer. Navigation picks the first
 * media group whose folder key belongs to this source and passes it to the navigator, which also
 * records this source as current. Child folders are sorted by name in the mapping's direction, and
 * Sort pushes that ordering down through the whole subtree.
 */
namespace Telranix.MediaExpert.Browser.Controls
{
    using System;
    using System.Collections;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Input;

    using Telranix.MediaExpert.Browser.Commands;
    using Telranix.MediaExpert.Browser.Helpers;
    using Telranix.MediaExpert.Browser.Indexing;
    using Telranix.MediaExpert.Browser.Organizing;

    using Guid = System.Guid;

    public sealed class SourceNavigatorRootItem : NavigatorItem, IComparer
    {
        #region Dependency Properties

        public static readonly DependencyProperty NavigateCommandProperty =
            DependencyProperty.Register("NavigateCommand", typeof(ICommand), typeof(SourceNavigatorRootItem), new UIPropertyMetadata());

        public static readonly DependencyProperty OpenInWindowsExplorerCommandProperty =
            DependencyProperty.Register("OpenInWindowsExplorerCommand", typeof(ICommand), typeof(SourceNavigatorRootItem), new UIPropertyMetadata());

        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(Source), typeof(SourceNavigatorRootItem), new UIPropertyMetadata());

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(string), typeof(SourceNavigatorRootItem), new UIPropertyMetadata());

        public static readonly DependencyProperty IsEditableModeProperty =
            DependencyProperty.Register("IsEditableMode", typeof(bool), typeof(SourceNavigatorRootItem), new UIPropertyMetadata(false));

        public static readonly DependencyProperty IsDeleteSupportModeProperty =
            DependencyProperty.Register("IsDeleteSupportMode", typeof(bool), typeof(SourceNavigatorRootItem), new UIPropertyMetadata(false));

        #endregion

        /// <summary>
        /// Mapping searched when navigating, and read for the sort direction.
        /// </summary>
        private readonly GroupMapping _groupMapping;

        /// <summary>
        /// Child folder nodes; Items is a view over them.
        /// </summary>
        internal readonly ObservableCollection<SourceNavigatorFolderItem> Folders;

        public SourceNavigatorRootItem(SourceNavigator sourceNavigator, Source source, GroupMapping groupMapping, string value)
        {
            this.SourceNavigator = sourceNavigator;
            this._groupMapping = groupMapping;
            this.Source = source;
            this.Value = value;

            this.Folders = new ObservableCollection<SourceNavigatorFolderItem>();
            this.Items = new ListCollectionView(this.Folders);

            // Sort runs while Folders is still empty, so at this point it only installs this item
            // as the view's comparer for later additions.
            this.Sort();

            this.NavigateCommand = new RelayCommand(this.HandleNavigateCommand);

            this.OpenInWindowsExplorerCommand = new RelayCommand(this.HandleOpenInWindowsExplorerCommand);

            this.ForceRefreshCommand = new RelayCommand(this.HandleForceRefreshCommand);
        }

        public RelayCommand ForceRefreshCommand { get; private set; }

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

        /// <summary>
        /// Owning navigator; its modes steer navigation, and it receives the current group and
        /// source.
        /// </summary>
        public SourceNavigator SourceNavigator { get; private set; }

        public string Value
        {
            get
            {
                return (string)GetValue(ValueProperty);
            }
            set
            {
                SetValue(ValueProperty, value);
            }
        }

        public bool IsEditableMode
        {
            get
            {
                return (bool)GetValue(IsEditableModeProperty);
            }
            set
            {
                SetValue(IsEditableModeProperty, value);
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

        /// <summary>
        /// Orders children by folder name ignoring case, scaled by the mapping's sort direction
        /// multiplier; any item that is not a folder node makes the casts throw.
        /// </summary>
        public int Compare(object x, object y)
        {
            var item = (SourceNavigatorFolderItem)x;
            var otherItem = (SourceNavigatorFolderItem)y;

            return StringComparer.OrdinalIgnoreCase.Compare(item.FolderName, otherItem.FolderName) * this._groupMapping.SortDirectionMultiplicator;
        }

        /// <summary>
        /// Restarts the source's media by stopping and then starting it; media that is missing or
        /// not present is ignored.
        /// </summary>
        private void HandleForceRefreshCommand(object obj)
        {
            Source source = this.Source;
            MediaSource mediaSource = source.MediaSource;
            if (mediaSource == null || !mediaSource.IsPresent)
            {
                return;
            }

            mediaSource.Stop();
            mediaSource.Start();
        }

        private void HandleNavigateCommand(object obj)
        {
            // In browsing mode, unless the navigator is publishing or the drive is a network
            // drive, selecting the source only clears the navigator's current group and leaves
            // CurrentSource unchanged.
            if (this.SourceNavigator.IsBrowsingMode && !this.SourceNavigator.IsPublishingMode && this.Source.DriveType != DriveTypes.Network)
            {
                this.SourceNavigator.CurrentMediaGroup = null;
                return;
            }

            Guid sourceId = this.Source.Id;

            MediaGroup mediaGroup = null;
            foreach (MediaGroup group in this._groupMapping.MediaGroups)
            {
                // A group belongs to this source when its folder key's media source has the same
                // Source Id.
                Guid groupKeySourceId = ((FolderKey)group.Key).MediaSource.Source.Id;
                if (groupKeySourceId != sourceId)
                {
                    continue;
                }

                mediaGroup = group;
                break;
            }

            // Group and source are recorded even when no group is found, so the current group may
            // become null.
            this.SourceNavigator.CurrentMediaGroup = mediaGroup;
            this.SourceNavigator.CurrentSource = this.Source;
            if (mediaGroup == null)
            {
                return;
            }

            // The group's own navigation runs only outside browsing mode; a network drive or
            // publishing in browsing mode gets the selection without it.
            if (!this.SourceNavigator.IsBrowsingMode)
            {
                mediaGroup.NavigateCommand.Execute(null);
            }
        }

        private void HandleOpenInWindowsExplorerCommand(object obj)
        {
            Source source = this.Source;
            MediaSource mediaSource = source.MediaSource;
            if (mediaSource == null || !mediaSource.IsPresent)
            {
                return;
            }

            // Explorer receives the source name alone as its argument, whereas folder nodes append
            // their own path to it.
            Process.Start("explorer.exe", source.Name);
        }

        /// <summary>
        /// Reinstalls the comparer so the view sorts again, then recurses through every child
        /// folder so the whole subtree is resorted.
        /// </summary>
        internal void Sort()
        {
            this.Items.CustomSort = this;

            foreach (SourceNavigatorFolderItem item in this.Folders)
            {
                item.Sort();
            }
        }
    }
}
