using System;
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
using System.Threading;

namespace BRAVATRO.Shell.Commands
{
    /// <summary>
    /// Download (not print) selected items
    /// </summary>
    public class DownloadSelectedItemsCommand : MediasCommand
    {
        public static readonly DependencyProperty JobServiceProperty = DependencyProperty.Register("JobService", typeof(JobService), typeof(DownloadSelectedItemsCommand), new UIPropertyMetadata());
       
        private DownloadUploadNoticePane _noticePane;
        private List<ProjectItem> _itemsToDownload;
        private List<ProjectItem> _downloadedItems;

        /// <summary>
        /// Invoked once for every finished job, including jobs for items outside the pending list.
        /// </summary>
        public Action<ElementInstance> ItemDownloadedAction;
        public Action ItemsDownloadedAction;
        /// <summary>
        /// Taken from the execute parameter; it is signalled either on finish or on cancel so a
        /// waiting caller is released in both cases.
        /// </summary>
        public AutoResetEvent DownloadFinishedEvent;

        /// <summary>
        /// Makes the command unavailable while working
        /// </summary>
        protected override bool CanExecuteOverride(object parameter)
        {
            // Blocks re-entry while a batch is pending; the lists stay null until the first run.
            return _itemsToDownload == null || _itemsToDownload.Count == 0;
        }

        protected override void OnExecute(object parameter)
        {
            // Reset before any early return; if the selection is empty or has no online items, the
            // event is set at once.
            DownloadFinishedEvent = parameter as AutoResetEvent;
            if(DownloadFinishedEvent != null)
                DownloadFinishedEvent.Reset();
            _downloadedItems = new List<ProjectItem>();
            _itemsToDownload = new List<ProjectItem>();
            var selectedItems = MediaView.SelectedItems;
            if (selectedItems == null || !selectedItems.Any())
            {
                if(DownloadFinishedEvent != null)
                    DownloadFinishedEvent.Set();
                return;
            }

            // Only runs when at least one selected item comes from an online source.
            if (selectedItems.Count(item => item.MediaSource.Source.IsOnline) <= 0) 
            {
                if(DownloadFinishedEvent != null)
                    DownloadFinishedEvent.Set();
                return;
            }

            // Like printing, this covers only the project items of the current selection.
            IdentifyElementInstancesToDownload();
            if(_itemsToDownload.Count > 0)
            {
                // otherwise, assume that we will need to do work
                ProcessElementInstancesToDownload();
            }
            else
            {
                // if there aren't any unavailable ones, then everything is downloaded already
                ProcessElementInstancesToFinish();
            }
        }

        private void HandleJobCompleted(object sender, JobCompletedEventArgs e)
        {
            // keep track of finished ones
            var ei = e.Job.ElementInstance;
            var item = ProjectItemCollection.Current.GetProjectItemByElementInstance(ei);
            if (item == null)
                return;
            // Only items still pending count toward progress, so a repeated completion is counted
            // once.
            if (_itemsToDownload.Contains(item))
            {
                _noticePane.Progress +=1;
                _itemsToDownload.Remove(item);
                _downloadedItems.Add(item);
            }

            if(this.ItemDownloadedAction != null)
                this.ItemDownloadedAction(ei);

            // if there are more in flight, or not, keep going
            if (_itemsToDownload.Count > 0)
                return;

            // All handlers come off before finishing, so ProcessElementInstancesToFinish runs once
            // per batch.
            _noticePane.Cancelled -= HandleDownloadPaneCancelled;
            JobService.JobCompleted -= HandleJobCompleted;
            JobService.JobCancelled -= HandleJobCancelled;

            if(_noticePane != null)
                _noticePane.Close();
            
            ProcessElementInstancesToFinish();
        }

        private static void HandleJobCancelled(object sender, JobCancelledEventArgs e)
        {
        }

        /// <summary>
        /// Clearing the pending list re-enables CanExecute and makes IsDownloading false.
        /// </summary>
        private void HandleDownloadPaneCancelled(object sender, EventArgs e)
        {
            // show the other pane, with just the one message.
            foreach (var item in _itemsToDownload)
            {
                item.CancelDownload();
            }
            _itemsToDownload.Clear();
            _noticePane.Cancelled -= HandleDownloadPaneCancelled;
            JobService.JobCompleted -= HandleJobCompleted;
            JobService.JobCancelled -= HandleJobCancelled;
            var nav = new FileRetrieveFromOnlinePane();
            // The second modal pane is shown before the event is set, so a waiting caller resumes
            // only after it closes.
            ModalDialog.ShowModal(nav, true, true);
            if(DownloadFinishedEvent != null)
                DownloadFinishedEvent.Set();
        }

        /// <summary>
        /// which element instances are not present, and so must be downloaded?
        /// </summary>
        private void IdentifyElementInstancesToDownload()
        {
            var pic = ProjectItemCollection.Current;
            var selected = MediaView.SelectedItems;
            foreach(var pi in pic.Where(p => selected.Contains(p.ElementInstance)))
            {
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
            // Handlers are attached after the pane is shown, in the same order as in the print
            // command.
            _noticePane = new DownloadUploadNoticePane { TotalProgress = _itemsToDownload.Count, Message = Resources.LoadingImageInformation };
            _noticePane.Cancelled += HandleDownloadPaneCancelled;
            ModalDialog.ShowModal(_noticePane, true, false);
            // start download process
            JobService.JobCompleted += HandleJobCompleted;
            JobService.JobCancelled += HandleJobCancelled;
            foreach(var item in _itemsToDownload)
            {
                item.Download();
            }
        }

        /// <summary>
        /// tell the consumer that it is finished
        /// </summary>
        private void ProcessElementInstancesToFinish()
        {
            // Also reached with nothing to download, so callers get the callback in that case too.
            if(this.ItemsDownloadedAction != null)
                this.ItemsDownloadedAction();
            if(this.DownloadFinishedEvent != null)
                this.DownloadFinishedEvent.Set();
        }

        /// <summary>
        /// Handle UI state changes when downloading media
        /// </summary>
        public bool IsDownloading
        {
            // False both before the first run and after a batch finishes or is cancelled.
            get { return _itemsToDownload != null && _itemsToDownload.Count > 0; }
        }

        /// <summary>
        /// Cache Service
        /// </summary>
        public JobService JobService
        {
            get { return (JobService)GetValue(JobServiceProperty); }
            set { SetValue(JobServiceProperty, value); }
        }
        
    }
}
