/*
 * Prints the selected media. A selection with no online item is printed at once from the element
 * instances themselves. If any item is online, the selection is matched to project items: those
 * already downloaded go straight to the print list, and the rest are downloaded behind a modal
 * progress pane. HandleJobCompleted moves each finished item across until none are left, then
 * prints from the cache. The two item lists and the pane are per-run state that OnExecute
 * recreates, and the job handler is removed when the run completes or is cancelled.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Telranix.MediaExpert.Browser;
using Telranix.MediaExpert.Browser.Caching;
using Telranix.MediaExpert.Browser.Commands;
using Telranix.MediaExpert.Browser.Indexing;
using Telranix.MediaExpert.Browser.Organizing;
using Telranix.MediaExpert.Editor.FileTypes;
using Telranix.MediaExpert.Print;
using BRAVATRO.Shell.Browser;
using BRAVATRO.Shell.Properties;
using System.Collections.Generic;
using System.Windows.Forms;

using Cursor = System.Windows.Forms.Cursor;

namespace BRAVATRO.Shell.Commands
{
    /// <summary>
    /// Print selected items
    /// </summary>
    public class PrintMediaCommand : MediasCommand
    {
        public static readonly DependencyProperty FileTypesServiceProperty = DependencyProperty.Register("FileTypesService", typeof(FileTypesService), typeof(PrintMediaCommand), new UIPropertyMetadata());
       
        /// <summary>
        /// Progress pane of the current download; it is created only when something must be
        /// downloaded.
        /// </summary>
        private DownloadUploadNoticePane _noticePane;
        /// <summary>
        /// Shared by the handlers of one run: pending items leave _itemsToDownload and join
        /// _downloadedItems as their jobs complete.
        /// </summary>
        private List<ProjectItem> _itemsToDownload;
        private List<ProjectItem> _downloadedItems;

        public static readonly DependencyProperty JobServiceProperty = DependencyProperty.Register("JobService", typeof(JobService), typeof(PrintMediaCommand), new UIPropertyMetadata());

        public FileTypesService FileTypesService
        {
            get { return (FileTypesService)GetValue(FileTypesServiceProperty); }
            set { SetValue(FileTypesServiceProperty, value); }
        }

        public JobService JobService
        {
            get { return (JobService)GetValue(JobServiceProperty); }
            set { SetValue(JobServiceProperty, value); }
        }

        protected override bool CanExecuteOverride(object parameter)
        {
            var selectedItem = MediaView.SelectedItems.FirstOrDefault();
            // One selected item whose MediaSource is present is enough; with three selected and
            // one present, this is true.
            var allItemPresent = MediaView.SelectedItems.Any(e => e.MediaSource.IsPresent) && selectedItem != null;
            return base.CanExecuteOverride(parameter) && allItemPresent;
        }

        protected override void OnExecute(object parameter)
        {
            // Both lists are recreated before any early return, so items from a previous run never
            // carry over.
            _downloadedItems = new List<ProjectItem>();
            _itemsToDownload = new List<ProjectItem>();
            var selectedItems = MediaView.SelectedItems;
            if (selectedItems == null)
                return;
            if (!selectedItems.Any())
                return;

            // If CheckRawCodec reports true for any selected item, the whole print is abandoned,
            // before the cursor changes.
            if (selectedItems.Any(ei => RawCodecChecker.CheckRawCodec(ei,null,true)))
                return;
           
            Cursor.Current = Cursors.WaitCursor;
            // if this is not an online source, print directly
            if(selectedItems.Count(item=> item.MediaSource.Source.IsOnline) == 0)
            {
                // On the local branch, each PrintingPhoto uses the element's ToString as its file
                // name and falls back to the thumbnail database when the element carries no
                // thumbnail.
                var pitems = new List<PrintingPhoto>();
                foreach (var element in selectedItems)
                {
                    var pitem = new PrintingPhoto
                    {
                        Filename = (element).ToString(),
                        Thumbnail = element.Thumbnail ?? element.MediaSource.ThumbnailDatabase.LoadThumbnail(element),
                        Meta = new Metadata
                        {
                            ApplicationName = element.ApplicationName,
                            CameraManufacturer = element.CameraManufacturer,
                            CameraModel = element.CameraModel,
                            Comment = element.Comment,
                            Copyright = element.Copyright,
                            DateTaken = element.DateTaken,
                            Keywords = element.Keywords == null ? null : new ReadOnlyCollection<string>(element.Keywords.Select(k => k.Word).ToArray()),
                            Rating = element.Rating,
                            Subject = element.Subject,
                            Title = element.Title
                        }
                    };
                    pitems.Add(pitem);
                }
                new ImagePrinter().PrintImages(pitems.ToArray());
            }
            else // otherwise wait for the batch to download
            {
                // Sorting covers only the project items of the current selection, so nothing outside
                // the selection is fetched or printed.
                IdentifyElementInstancesToDownload();
                // Zero pending means every matched item was already in the cache, so printing
                // starts without a pane or a job subscription.
                if(_itemsToDownload.Count > 0)
                {
                    // otherwise, assume that we will need to do work
                    ProcessElementInstancesToDownload();
                }
                else
                {
                    // if there aren't any unavailable ones, then everything is downloaded already
                    ProcessElementInstancesToPrint();
                }
            }
            // Reached on both branches, so the wait cursor set above is reset when OnExecute
            // returns.
            Cursor.Current = Cursors.Default;
        }

        private void HandleCancelled(object sender, EventArgs e)
        {
            // Unsubscribing first keeps completions of the cancelled jobs from reaching
            // HandleJobCompleted and starting a print; _itemsToDownload is not cleared here.
            _noticePane.Cancelled -= HandleCancelled;
            JobService.JobCompleted -= HandleJobCompleted;
            foreach(var item in _itemsToDownload)
                item.CancelDownload();
        }

        /// <summary>
        /// Worked example: with three pending items, each completion raises Progress by one and
        /// moves its item to _downloadedItems. The third empties the list, so the handler
        /// unsubscribes, closes the pane and prints every downloaded item, including those cached
        /// from the start.
        /// </summary>
        private void HandleJobCompleted(object sender, JobCompletedEventArgs e)
        {
            // keep track of finished ones
            var ei = e.Job.ElementInstance;
            var item = ProjectItemCollection.Current.GetProjectItemByElementInstance(ei);
            // Jobs for element instances with no project item are ignored and do not count toward
            // progress.
            if (item == null)
                return;
            // The Contains check keeps a repeated completion from raising Progress twice or adding
            // a duplicate.
            if (_itemsToDownload.Contains(item))
            {
                _noticePane.Progress +=1;
                _itemsToDownload.Remove(item);
                _downloadedItems.Add(item);
            }
            // if there are more in flight, or not, keep going
            if (_itemsToDownload.Count > 0)
                return;

            // Unsubscribed before printing, so later job completions cannot trigger another print
            // of this batch.
            JobService.JobCompleted -= HandleJobCompleted;
            if(_noticePane != null)
                _noticePane.Close();
            
            ProcessElementInstancesToPrint();
        }

        // which element instances are in the publish selection, but are not downloaded? 
        // These will be dowloaded into the cache prior to print
        private void IdentifyElementInstancesToDownload()
        {
            var pic = ProjectItemCollection.Current;
            var selected = MediaView.SelectedItems;
            // Only project items whose element instance is in the selection are sorted; selected
            // media with no project item are left out of this branch's print entirely.
            foreach(var pi in pic.Where(p => selected.Contains(p.ElementInstance)))
            {
                // IsDownloaded decides the list, so cached items are printed without a new job.
                if(pi.IsDownloaded)
                    _downloadedItems.Add(pi);
                else
                    _itemsToDownload.Add(pi);    
            }        
        }

        /// <summary>
        /// This will popup a a modal window that handles the download
        /// </summary>
        private void ProcessElementInstancesToDownload()
        {
            // TotalProgress is the pending count, matching the one-per-completion Progress steps
            // in HandleJobCompleted.
            _noticePane = new DownloadUploadNoticePane { Message = "Loading images information for printing", TotalProgress = _itemsToDownload.Count() };
            _noticePane.Cancelled += HandleCancelled;
            ModalDialog.ShowModal(_noticePane, true, false);
            // start download process
            JobService.JobCompleted += HandleJobCompleted;
            // JobCompleted is already subscribed at this point, so a download that finishes
            // quickly is still counted.
            foreach (var item in _itemsToDownload)
            {
                item.Download();
            }
        }

        private void ProcessElementInstancesToPrint()
        {
            // Unlike the local branch, the file name is the cache path from
            // JobService.CacheService, and DateTakenUtc is also filled in; the sequence is only
            // enumerated by the ToArray below.
            var pitems = _downloadedItems.Select(item => new PrintingPhoto
            {
                Filename = JobService.CacheService.GetFilePath(item.ElementInstance),
                Thumbnail = item.Thumbnail,
                Meta = new Metadata
                {

                    ApplicationName = item.ElementInstance.ApplicationName,
                    CameraManufacturer = item.ElementInstance.CameraManufacturer,
                    CameraModel = item.ElementInstance.CameraModel,
                    Comment = item.ElementInstance.Comment,
                    Copyright = item.ElementInstance.Copyright,
                    DateTaken = item.ElementInstance.DateTaken,
                    DateTakenUtc = item.ElementInstance.DateTaken.ToUniversalTime(),
                    Keywords = item.ElementInstance.Keywords == null ? null : new ReadOnlyCollection<string>(item.ElementInstance.Keywords.Select(k => k.Word).ToArray()),
                    Rating = item.ElementInstance.Rating,
                    Subject = item.ElementInstance.Subject,
                    Title = item.ElementInstance.Title
                }
            });
            // send to the printer
            new ImagePrinter().PrintImages(pitems.ToArray());
        }
        
    }
}
