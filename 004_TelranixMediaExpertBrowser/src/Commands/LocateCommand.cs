/*
 * Opens the location of the selected media. Flickr media are located one at a time. Other media
 * are located once per group that shares a first Filepath entry, with a confirmation when more
 * than five groups would be opened.
 */
using System;
using System.Linq;
using System.Windows;

using Telranix.MediaExpert.Browser.Helpers;
using Telranix.MediaExpert.Browser.Indexing;
using Telranix.MediaExpert.Browser.Properties;


namespace Telranix.MediaExpert.Browser.Commands
{
    public class LocateCommand : MediasCommand
    {
        #region Protected Methods

        protected override bool CanExecuteOverride(object parameter)
        {
            if (MediaView == null)
                return false;

            var selectedMedias = MediaView.SelectedItems;        
            // Enabled only when each selected media's source supports locating and is present; the
            // base check adds the requirement that the selection is not empty.
            var enable = selectedMedias.All(e => e.MediaSource.CanLocate && e.MediaSource.IsPresent);
            
            return base.CanExecuteOverride(parameter) && enable;
        }

        protected override void OnExecute(object parameter)
        {
            var selectedMedias = MediaView.SelectedItems;        

            //Flickr medias are located one by one, the others once per group
            var flickrMedias = selectedMedias.Where(elementInstance => elementInstance.MediaSource is FlickrMediaSource).ToList<ElementInstance>();
            // Non-Flickr media are kept unless their source is a FileMediaSource with an empty
            // Root; sources of any other type always pass.
            var otherMedias = selectedMedias.Where(e => !(e.MediaSource is FlickrMediaSource)).Where(k =>
                                                                                                  {
                                                                                                      var k2 = k.MediaSource as FileMediaSource; 
                                                                                                      return k2 == null || !string.IsNullOrEmpty(k2.Root);
                                                                                                  }); 

            // Grouped by the first Filepath entry, ignoring case, so media sharing it produce one
            // LocateMedia call; for example, twelve media in three groups cause three calls and no
            // prompt.
            var mediasLocated = otherMedias.GroupBy(k => k.Filepath[0],StringComparer.OrdinalIgnoreCase).ToList();
            var folderCount = mediasLocated.Count;

            // Only grouped media are counted, so Flickr media never trigger this prompt; seven
            // groups show the message with 7, and only Cancel stops the operation.
            if (folderCount > 5)
            {
                var msg = string.Format(Resources.AreYouSureYouWantOpenThoseFolders, folderCount);
                var result = Helper.GetService<IMessageDialogService>().Show(msg, Application.Current.MainWindow.Title, MessageBoxButton.OKCancel,
                               MessageBoxImage.Exclamation, MessageBoxResult.OK);

                if (result == MessageBoxResult.Cancel)
                    return;
            }
            
            foreach (var locatedMedia in mediasLocated)
            {
                // The first media of each group stands for the whole group.
                var aMedia = locatedMedia.First();
                aMedia.MediaSource.LocateMedia(aMedia);
            }

            foreach (var flickrMedia in flickrMedias)
            {
                flickrMedia.MediaSource.LocateMedia(flickrMedia);
            }
        }

        #endregion
    }
}
