/*
 * Publishes photos to an online source picked in a combo box, which the constructor fills with the
 * online sources whose media source is present and accepts uploads. GetFilenames picks the files:
 * one tray item, else CurrentMediaGroup's items, else the browser selection. Publish uploads each
 * file that exists through the chosen source's Save. Each upload reports back on the UI thread,
 * and the pane closes when the last one ends without error.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using Telranix.MediaExpert.Browser;
using Telranix.MediaExpert.Browser.Caching;
using Telranix.MediaExpert.Browser.Indexing;
using Telranix.MediaExpert.Browser.Organizing;
using Telranix.MediaExpert.Editor.FileTypes;

namespace BRAVATRO.Shell.Browser
{
    /// <summary>Publishes photos to an online source that takes uploads (a new file of that source, through
    /// MediaSource.Save): the selected media, a media group (<see cref="CurrentMediaGroup"/>) or one tray item. A trial
    /// counts each publishing.</summary>
    public class PublishingPane : ShellPane
    {
        private readonly ComboBox _sources = new ComboBox { DisplayMemberPath = "Name", MinWidth = 200 };
        private readonly TextBlock _status = new TextBlock { Margin = new System.Windows.Thickness(0, 8, 0, 0), TextWrapping = System.Windows.TextWrapping.Wrap };
        private readonly ProjectItem _projectItem;

        /// <param name="isSelectedItems">Publish the media selected in the browser.</param>
        public PublishingPane(bool isSelectedItems) : this((ProjectItem)null) { IsSelectedItems = isSelectedItems; }

        public PublishingPane(ProjectItem projectItem)
        {
            _projectItem = projectItem;
            _sources.ItemsSource = MediaSourcesService.Current.Sources
                .Where(s => s.IsOnline && s.MediaSource != null && s.MediaSource.IsPresent && s.MediaSource.CanUpload).ToList();
            _sources.SelectedIndex = 0;
            AddText(Properties.Resources.ShareOnline1);
            AddElement(_sources);
            AddElement(_status);
            AddButton(Properties.Resources.Ok, Publish);
            AddButton(Properties.Resources.Cancel, Close);
        }

        public bool IsSelectedItems { get; private set; }

        public MediaGroup CurrentMediaGroup { get; set; }

        private IEnumerable<string> GetFilenames()
        {
            if (_projectItem != null)
            {
                // A tray item is published as one JPEG: its own file when unedited and already
                // JPEG, else a temporary file written from its edits.
                return new[] { _projectItem.GetFullBitmapSourceFilename(FileTypesService.Current.GetFileType(typeof(JpegFileType))) };
            }

            var elements = CurrentMediaGroup != null ? CurrentMediaGroup.GroupItems : MediaView.Current.SelectedItems;
            // Online media use their cached copy and local ones their own path; Publish drops any
            // path that is empty or not on disk.
            return elements.Select(e => e.MediaSource.Source.IsOnline ? JobService.Current.CacheService.GetFilePath(e) : e.ToString());
        }

        private void Publish()
        {
            var source = _sources.SelectedItem as Source;
            // Nothing happens without a chosen source or when the trial check refuses.
            if (source == null || !TrialFeatures.Current.BrowseOnlinePublishing.ApplyOrRegister()) { return; }
            var filenames = GetFilenames().Where(f => !string.IsNullOrEmpty(f) && File.Exists(f)).ToList();
            // With three files, the third callback takes this from 1 to 0 and, if it has no error,
            // closes the pane.
            int left = filenames.Count;
            _status.Text = Properties.Resources.Processing;
            foreach (var filename in filenames)
            {
                var stream = File.OpenRead(filename);
                // The callback runs on the UI thread, so the countdown and status text change one
                // at a time, and the stream is disposed only once its upload has answered.
                source.MediaSource.Save(stream, Path.GetFileName(filename), CancellationToken.None, args => Dispatcher.BeginInvoke(new System.Action(() => {
                    stream.Dispose();
                    if (args.ErrorMessage != null) { _status.Text = args.ErrorMessage; }
                    if (--left == 0 && args.ErrorMessage == null) { Close(); }
                })), null);
            }
        }
    }
}
