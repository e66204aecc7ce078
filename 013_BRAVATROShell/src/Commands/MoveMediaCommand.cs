/*
 * Moves the selected media into the folder named by a folder-keyed MediaGroup. If there is no job
 * service, or any online item is missing from its cache, PreProcess is called and nothing moves.
 * Otherwise an item is skipped when it already sits in the destination. The user is asked before
 * an existing file of that name is replaced. Online items are then copied out of the cache, and
 * local ones are moved on disk.
 */
using System.IO;
using System.Linq;
using Telranix.MediaExpert.Browser;
using Telranix.MediaExpert.Browser.Commands;
using Telranix.MediaExpert.Browser.Organizing;
using BRAVATRO.Shell.Browser;
using System;
using BRAVATRO.Shell.Properties;
using System.Windows;

namespace BRAVATRO.Shell.Commands
{
    /// <summary>
    /// This will move the selected items to the target folder
    /// </summary>
    public class MoveMediaCommand : ProjectItemsCommand
    {
        internal override void DoWork(object parameter)
        {
            var mg = parameter as MediaGroup;
            // Any parameter that is not a MediaGroup keyed by a FolderKey, null included, leaves
            // the command doing nothing.
            if (mg == null || !(mg.Key is FolderKey))
                return;

            var selectedItems = MediaView.Current.SelectedItems;
            var toDownload = selectedItems.ToList();

            // One unready online item stops the whole move; with no JobService, every online item
            // counts as unready.
            if (toDownload.Any(item => item.MediaSource.Source.IsOnline && (JobService == null || !JobService.CacheService.Exists(item.Id.ToString()))))
            {
                this.PreProcess();
                return;
            }

            var destination = ((FolderKey)mg.Key).Path;

            foreach(var element in toDownload)
            {
                // Only the first Filepath entry is compared; for example "C:\Photos\" and
                // "c:\photos" match once trailing separators are trimmed and case is ignored, so
                // that item is skipped.
                if(string.Equals(element.Filepath.First().TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar),
                   destination.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar), StringComparison.OrdinalIgnoreCase))
                    continue;

                var targetFilepath = Path.Combine(destination, element.Filename);
                if(File.Exists(targetFilepath))
                {
                    // No is the default button, and answering No skips only this item.
                    if(MessageBoxResult.No == MessageDialog.Show(
                       string.Format(Resources.AlreadyExistsDoYouWantToReplaceIt, targetFilepath),
                       System.Windows.Application.Current.MainWindow.Title, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No))
                            continue;
                }

                if(element.MediaSource.Source.IsOnline) 
                { 
                    // online items MUST be copied since they won't be local.
                    var source = JobService.CacheService.GetFilePath(element);
                    try
                    {
                        // The cached file stays where it is; the overwrite flag lets a replacement
                        // the user approved go through.
                        File.Copy(source, targetFilepath, true);
                    }
                    catch (IOException)
                    {
                    }
                    catch (System.UnauthorizedAccessException)
                    {
                    }
                }
                else 
                {
                    var oldFilepath = Path.Combine(element.Filepath.First(), element.Filename);
                    // try to take an extra step to overwrite the file
                    try
                    {
                        // File.Move throws when the target exists, so an approved replacement has
                        // to be deleted first.
                        if(File.Exists(targetFilepath))
                            File.Delete(targetFilepath);
                        File.Move(oldFilepath, targetFilepath);
                    }
                    catch (IOException)
                    {
                    }
                    catch (System.UnauthorizedAccessException)
                    {
                    }
                }
            }
        }

    }
}
