/*
 * Edits two folder lists: watched folders, ordered by their Index, and excluded folders. Templates
 * can bind to the exposed RelayCommands. On Loaded the control builds the default collection view
 * of each list. Changes to each view's current item then switch the commands' IsExecutable on or
 * off. The add commands choose folders through a folder browser that is limited to the drive in
 * Root. Moving a folder swaps its Index with its neighbour and re-sorts the view. When either list
 * is replaced after initialization, its view is rebuilt, and a handler makes the first item
 * current again whenever the current item is lost.
 */
namespace BRAVATRO.Shell.Controls
{
    using Telranix.MediaExpert.Browser;
    using Telranix.MediaExpert.Browser.Commands;
    using Microsoft.Win32;
    using BRAVATRO.Shell.Properties;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Forms;
    using System.Windows.Interactivity;

    public class WatchedFoldersSelector : HeaderedContentControl
    {
        public static readonly DependencyProperty ExcludedFoldersProperty = DependencyProperty.Register("ExcludedFolders", typeof(ObservableCollection<ExcludedFolder>), typeof(WatchedFoldersSelector), new UIPropertyMetadata(null, OnExcludedFoldersChanged));
        public static readonly DependencyProperty RootProperty = DependencyProperty.Register("Root", typeof(string), typeof(WatchedFoldersSelector), new UIPropertyMetadata(null));
        public static readonly DependencyProperty ShowExcludedFoldersListProperty = DependencyProperty.Register("ShowExcludedFoldersList", typeof(bool), typeof(WatchedFoldersSelector), new UIPropertyMetadata(true));
        public static readonly DependencyProperty ShowWatchedFoldersListProperty = DependencyProperty.Register("ShowWatchedFoldersList", typeof(bool), typeof(WatchedFoldersSelector), new UIPropertyMetadata(true));
        public static readonly DependencyProperty WatchedFoldersProperty = DependencyProperty.Register("WatchedFolders", typeof(ObservableCollection<PriorityFolder>), typeof(WatchedFoldersSelector), new UIPropertyMetadata(null, OnWatchedFoldersChanged));
        /// <summary>
        /// Both views stay null until HandleLoaded, or until a list is replaced after
        /// initialization. The command handlers read them without a null check, so they depend on
        /// the control having loaded.
        /// </summary>
        private ICollectionView _excludedFoldersView;
        private ICollectionView _watchedFoldersView;

        static WatchedFoldersSelector()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(WatchedFoldersSelector), new FrameworkPropertyMetadata(typeof(WatchedFoldersSelector)));
        }

        public WatchedFoldersSelector()
        {
            // Inside the constructor IsInitialized is still false, so the change callbacks return
            // early and the views are not built here.
            WatchedFolders = new ObservableCollection<PriorityFolder>();
            ExcludedFolders = new ObservableCollection<ExcludedFolder>();
            AddExcludedFolderCommand = new RelayCommand(HandleAddExcludedFolderCommand);
            AddPriorityFolderCommand = new RelayCommand(HandleAddPriorityFolderCommand);
            MovePriorityFolderDownCommand = new RelayCommand(HandleMovePriorityFolderDownCommand);
            MovePriorityFolderUpCommand = new RelayCommand(HandleMovePriorityFolderUpCommand);
            RemoveExcludedFolderCommand = new RelayCommand(HandleRemoveExcludedFolderCommand);
            RemovePriorityFolderCommand = new RelayCommand(HandleRemovePriorityFolderCommand);
            Loaded += HandleLoaded;
        }

        public RelayCommand AddExcludedFolderCommand { get; private set; }
        public RelayCommand AddPriorityFolderCommand { get; private set; }

        public ObservableCollection<ExcludedFolder> ExcludedFolders
        {
            get { return (ObservableCollection<ExcludedFolder>)GetValue(ExcludedFoldersProperty); }
            set { SetValue(ExcludedFoldersProperty, value); }
        }

        public RelayCommand MovePriorityFolderDownCommand { get; private set; }
        public RelayCommand MovePriorityFolderUpCommand { get; private set; }
        public RelayCommand RemoveExcludedFolderCommand { get; private set; }
        public RelayCommand RemovePriorityFolderCommand { get; private set; }

        public string Root
        {
            get { return (string)GetValue(RootProperty); }
            set { SetValue(RootProperty, value); }
        }

        public bool ShowExcludedFoldersList
        {
            get { return (bool)GetValue(ShowExcludedFoldersListProperty); }
            set { SetValue(ShowExcludedFoldersListProperty, value); }
        }

        public bool ShowWatchedFoldersList
        {
            get { return (bool)GetValue(ShowWatchedFoldersListProperty); }
            set { SetValue(ShowWatchedFoldersListProperty, value); }
        }

        public ObservableCollection<PriorityFolder> WatchedFolders
        {
            get { return (ObservableCollection<PriorityFolder>)GetValue(WatchedFoldersProperty); }
            set { SetValue(WatchedFoldersProperty, value); }
        }

        private void CreateExcludedFoldersView()
        {
            // The default view is shared by every binding that uses the collection's default view.
            // Its current item is the selection these commands act on.
            _excludedFoldersView = CollectionViewSource.GetDefaultView(ExcludedFolders);
            _excludedFoldersView.CurrentChanged += HandleExcludedFoldersViewCurrentChanged;
            // Making the first item current raises CurrentChanged, which sets the initial
            // IsExecutable of the remove command.
            _excludedFoldersView.MoveCurrentToFirst();
        }

        protected void CreateWatchedFolderView()
        {
            _watchedFoldersView = CollectionViewSource.GetDefaultView(WatchedFolders);
            // Sorting by Index makes the view positions follow the priority order. The move
            // commands and the position checks depend on this.
            _watchedFoldersView.SortDescriptions.Add(new SortDescription("Index", ListSortDirection.Ascending));
            _watchedFoldersView.CurrentChanged += HandleWatchedFoldersViewCurrentChanged;
            _watchedFoldersView.MoveCurrentToFirst();
        }

        /// <summary>
        /// Returns null when the dialog is cancelled or when the chosen folder lies outside root.
        /// Root has to be in the form Path.GetPathRoot returns, such as "D:\\", because the
        /// comparison is exact and case-sensitive. "D:" would never match.
        /// </summary>
        public static DirectoryInfo GetDirectoryFromDialog(string root, string targetFolder = null)
        {
            var folderBrowserDialog = new FolderBrowserDialog
            {
                ShowNewFolderButton = true
            };

            if (!string.IsNullOrEmpty(targetFolder))
            {
                folderBrowserDialog.SelectedPath = targetFolder;
            }

            if (folderBrowserDialog.ShowDialog() != DialogResult.OK)
            {
                return null;
            }

            string selectedPath = folderBrowserDialog.SelectedPath;

            if (!String.IsNullOrEmpty(root))
            {
                string driveLetter = Path.GetPathRoot(selectedPath);

                if (driveLetter != root)
                {
                    MessageDialog.Show(string.Format(BRAVATRO.Shell.Properties.Resources.SelectedFolderNotUnderSelectSource, selectedPath, root), System.Windows.Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                    return null;
                }
            }

            var result = new DirectoryInfo(selectedPath);
            return result;
        }

        private void HandleAddExcludedFolderCommand(object obj)
        {
            ExcludedFolder currentItem = (ExcludedFolder)_excludedFoldersView.CurrentItem;
            // The dialog opens at the current excluded folder, or at Root when there is none.
            string selectedPath = currentItem != null ? currentItem.Path : Root;
            DirectoryInfo currentDirectory = GetDirectoryFromDialog(Root, selectedPath);
            if (currentDirectory == null)
            {
                return;
            }

            // This rejects a folder that sits inside one already excluded. For example, with
            // "D:\\A" excluded, picking "D:\\A\\B" is refused. Adding the trailing backslash stops
            // "D:\\AB" from counting as a child of "D:\\A".
            if (ExcludedFolders.Where(folder => currentDirectory.FullName.StartsWith(folder.Path + '\\')).Count() > 0)
            {
                MessageDialog.Show(string.Format(BRAVATRO.Shell.Properties.Resources.SelectedFolderAlreadyExcludedParentFolder, currentDirectory.FullName), System.Windows.Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                return;
            }
            // Excluded folders inside the new one are removed, because the new entry covers them.
            // The list is copied with ToList first, since removing items while enumerating the
            // collection would throw.
            IList<ExcludedFolder> excludedFolders = ExcludedFolders.Where(folder => folder.Path.StartsWith(currentDirectory.FullName + '\\')).ToList();
            foreach (ExcludedFolder excludedFolder in excludedFolders)
            {
                ExcludedFolders.Remove(excludedFolder);
            }
            ExcludedFolders.Add(new ExcludedFolder
            {
                Id = Guid.NewGuid(),
                Path = currentDirectory.FullName
            });
        }

        private void HandleAddPriorityFolderCommand(object obj)
        {
            PriorityFolder currentItem = (PriorityFolder)_watchedFoldersView.CurrentItem;
            string selectedPath = currentItem != null ? currentItem.Path : Root;
            DirectoryInfo currentDirectory = GetDirectoryFromDialog(Root, selectedPath);
            if (currentDirectory == null)
            {
                return;
            }
            // Picking a folder that is already watched, with the exact same path, does nothing and
            // shows no message.
            PriorityFolder existingFolder = WatchedFolders.FirstOrDefault(f => f.Path == currentDirectory.FullName);
            if (existingFolder != null)
            {
                return;
            }
            WatchedFolders.Add(new PriorityFolder
            {
                Id = Guid.NewGuid(),
                Index = WatchedFolders.Select(f => f.Index).DefaultIfEmpty(0).Max() + 1,
                Path = currentDirectory.FullName
            });
        }

        private void HandleExcludedFoldersViewCurrentChanged(object sender, EventArgs e)
        {
            RemoveExcludedFolderCommand.IsExecutable = _excludedFoldersView.CurrentItem != null;
        }

        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            // The watched view is built first, then the excluded one. Each call raises
            // CurrentChanged and so sets its commands' enabled state.
            CreateWatchedFolderView();
            CreateExcludedFoldersView();
        }

        private void HandleMovePriorityFolderDownCommand(object obj)
        {
            PriorityFolder priorityFolderDown = (PriorityFolder)_watchedFoldersView.CurrentItem;
            if (priorityFolderDown == null)
            {
                return;
            }

            // MoveCurrentToNext returns false when it steps past the last item. The down command
            // is already disabled at the last position, so this check is only a fallback.
            if (!_watchedFoldersView.MoveCurrentToNext())
            {
                return;
            }
            var priorityFolderUp = (PriorityFolder)_watchedFoldersView.CurrentItem;
            int index = priorityFolderDown.Index;
            // Only the Index values are swapped. For example, if A (2) is current and B (5) is
            // next, A becomes 5 and B becomes 2.
            priorityFolderDown.Index = priorityFolderUp.Index;
            priorityFolderUp.Index = index;
            // Changing Index does not re-sort the view by itself, so Refresh re-applies the sort.
            // The moved folder is then made current again so it stays selected.
            _watchedFoldersView.Refresh();
            _watchedFoldersView.MoveCurrentTo(priorityFolderDown);
        }


        private void HandleMovePriorityFolderUpCommand(object obj)
        {
            PriorityFolder priorityFolderUp = (PriorityFolder)_watchedFoldersView.CurrentItem;
            if (priorityFolderUp == null)
            {
                return;
            }

            // MoveCurrentToPrevious returns false at the first item. The up command is disabled
            // there anyway.
            if (!_watchedFoldersView.MoveCurrentToPrevious())
            {
                return;
            }
            var priorityFolderDown = (PriorityFolder)_watchedFoldersView.CurrentItem;
            int index = priorityFolderDown.Index;
            priorityFolderDown.Index = priorityFolderUp.Index;
            // The swap mirrors the down command: the current folder takes its predecessor's Index,
            // the predecessor takes the current one's, and after the refresh the moved folder is
            // reselected.
            priorityFolderUp.Index = index;
            _watchedFoldersView.Refresh();
            _watchedFoldersView.MoveCurrentTo(priorityFolderUp);
        }

        private void HandleRemoveExcludedFolderCommand(object obj)
        {
            // The folder to remove comes from the command parameter, not from the current item. A
            // null parameter does nothing, and a parameter of another type makes the cast throw.
            var folder = (ExcludedFolder)obj;
            if (folder == null)
            {
                return;
            }
            ExcludedFolders.Remove(folder);
        }

        private void HandleRemovePriorityFolderCommand(object obj)
        {
            var folder = (PriorityFolder)obj;

            if (folder == null)
            {
                return;
            }
            WatchedFolders.Remove(folder);
        }

        private void HandleWatchedFoldersViewCurrentChanged(object sender, EventArgs e)
        {
            // The cast relies on WPF giving an ObservableCollection a ListCollectionView as its
            // default view. With Count 3, position 0 enables down only and position 2 enables up
            // only. Position -1, meaning no current item, disables both.
            MovePriorityFolderDownCommand.IsExecutable = (_watchedFoldersView.CurrentPosition > -1) && (_watchedFoldersView.CurrentPosition < ((ListCollectionView)_watchedFoldersView).Count - 1);
            MovePriorityFolderUpCommand.IsExecutable = (_watchedFoldersView.CurrentPosition > 0) && (_watchedFoldersView.CurrentPosition < ((ListCollectionView)_watchedFoldersView).Count);
            RemovePriorityFolderCommand.IsExecutable = _watchedFoldersView.CurrentItem != null;
        }

        public void MoveWatchedFoldersPositionToFirst()
        {
            // Before loading there is no view, so the call does nothing.
            if (_watchedFoldersView == null)
            {
                return;
            }

            _watchedFoldersView.MoveCurrentToFirst();
        }

        private static void OnExcludedFoldersChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WatchedFoldersSelector selector = (WatchedFoldersSelector)d;
            // Values set before initialization, including the constructor's, are handled later by
            // HandleLoaded.
            if (!selector.IsInitialized)
            {
                return;
            }

            // A null new value leaves the existing view in place.
            if (e.NewValue is ObservableCollection<ExcludedFolder> excludedFolders)
            {
                selector.CreateExcludedFoldersView();
                excludedFolders.CollectionChanged += (o, args) =>
                {
                    // When the current item is lost, for example because it was removed or because
                    // items were added to an empty list, the first remaining item becomes current.
                    // This keeps a selection for the commands to act on.
                    if (selector._excludedFoldersView.CurrentPosition == -1 && !selector._excludedFoldersView.IsEmpty)
                    {
                        selector._excludedFoldersView.MoveCurrentToFirst();
                    }
                };
            }
        }

        private static void OnWatchedFoldersChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WatchedFoldersSelector selector = (WatchedFoldersSelector)d;
            if (!selector.IsInitialized)
            {
                return;
            }

            if (e.NewValue is ObservableCollection<PriorityFolder> watchedFolders)
            {
                selector.CreateWatchedFolderView();
                watchedFolders.CollectionChanged += (o, args) =>
                {
                    // This follows the same rule as the excluded list: after a change that leaves
                    // no current item, the first watched folder in sorted order becomes current.
                    if (selector._watchedFoldersView.CurrentPosition == -1 && !selector._watchedFoldersView.IsEmpty)
                    {
                        selector._watchedFoldersView.MoveCurrentToFirst();
                    }
                };
            }
        }
    }
}
