/*
 * Opens the publishing pane once an online, present media source is available; when the parameter
 * is a Source, only sources of its DriveType count. If none is found, MediaSourcesSettings is
 * shown for a matching source, and the publishing pane opens only from its Closed handler if a
 * device is then found. A Source, a MediaGroup or no target publishes the selection; a ProjectItem
 * or ProjectItemCollection goes to the targeted constructor.
 */
using System.Linq;
using Telranix.MediaExpert.Browser;
using Telranix.MediaExpert.Browser.Commands;
using Telranix.MediaExpert.Browser.Indexing;
using System.Windows;
using BRAVATRO.Shell.Browser;

namespace BRAVATRO.Shell.Commands
{
    /// <summary>
    /// Queues items to Publish. If you run this command with no targeted item, all selected items are published. 
    /// Otherwise, just the selected item is published.
    /// </summary>
    public class PublishMediaCommand : ProjectItemsCommand
    {
        internal override void DoWork(object parameter)
        {
            var mss = MediaSourcesService.Current;
            if (mss == null)
                return;

            var targetItem = parameter as ProjectItem;
            var targetItems = parameter as ProjectItemCollection;
       
            var source = parameter as Source;
            var mediaGroup = parameter as MediaGroup;
            // Example: a ProjectItem parameter gives false and publishes just that item; null
            // gives true, as does a MediaGroup, which is also set on the pane.
            bool publishSelectedItems = source != null || mediaGroup != null || (targetItem == null && targetItems == null);
            bool deviceFound = source != null ? mss.Sources.Any(s => s.IsOnline && s.MediaSource != null && s.MediaSource.IsPresent && s.DriveType == source.DriveType) :
                                                mss.Sources.Any(s => s.IsOnline && s.MediaSource != null && s.MediaSource.IsPresent);
    
            if (!deviceFound)
            {
                // Without a Source parameter, the source with DriveType 8 is used; FirstOrDefault
                // yields null when none matches.
                var matchingSource = source != null ? mss.Sources.FirstOrDefault(s => s.DriveType == source.DriveType) :
                                                        mss.Sources.FirstOrDefault(s => s.DriveType == 8);
                var ms = new MediaSourcesSettings(matchingSource, false, true);
                // The recheck on close asks only for an online source with a MediaSource, not for
                // IsPresent, and the pane is then built the same way as below.
                ms.Closed += (s, e) =>
                    {
                        deviceFound = source != null ?
                                        mss.Sources.Any(s1 => s1.IsOnline && s1.MediaSource != null && s1.DriveType == source.DriveType) :
                                        mss.Sources.Any(s1 => s1.IsOnline && s1.MediaSource != null);
                        if (!deviceFound)
                            return;

                        var publishPane1 = publishSelectedItems ? new PublishingPane(true) : new PublishingPane(targetItem);

                        if(mediaGroup != null)
                            publishPane1.CurrentMediaGroup = mediaGroup;

                        ModalDialog.ShowModal(publishPane1, true, true);
                    };
                ModalDialog.ShowModal(ms, true, true);
                // Returning here leaves the publishing to the Closed handler.
                return;
            }

            var publishPane = publishSelectedItems ? new PublishingPane(true) : new PublishingPane(targetItem);

            if(mediaGroup != null)
                publishPane.CurrentMediaGroup = mediaGroup;

            ModalDialog.ShowModal(publishPane, true, true);
        }
    }
}
