using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telranix.MediaExpert.Browser;
using Telranix.MediaExpert.Browser.Indexing;

namespace BRAVATRO.Shell.Browser
{
    /// <summary>The media sources settings: the sources on the left, the settings pane of the chosen one (file, Facebook,
    /// Flickr or Picasa, by drive type) on the right; applying or cancelling that pane closes the dialog.</summary>
    public class MediaSourcesSettings : ShellPane
    {
        private readonly ContentControl _paneHost = new ContentControl { MinWidth = 360, MinHeight = 240 };

        /// <param name="source">The source shown first; the first one when null.</param>
        /// <param name="isFirstStart">Whether the program is being set up for the first time.</param>
        /// <param name="isOnlineOnly">Only the online sources (publishing needs one).</param>
        public MediaSourcesSettings(Source source, bool isFirstStart, bool isOnlineOnly)
        {
            IsFirstStart = isFirstStart;
            var service = MediaSourcesService.Current;
            var items = service.Sources.Where(s => !isOnlineOnly || s.IsOnline).Select(s => new SourceSettingItem(s, CreatePane(s, service))).ToList();
            var list = new ListBox { ItemsSource = items, DisplayMemberPath = "Source.Name", MinWidth = 160 };
            list.SelectionChanged += (s, e) => {
                var item = list.SelectedItem as SourceSettingItem;
                _paneHost.Content = item == null ? null : item.SourceSettingPane;
            };
            var grid = new DockPanel();
            DockPanel.SetDock(list, Dock.Left);
            grid.Children.Add(list);
            grid.Children.Add(_paneHost);
            AddElement(grid);
            ((FrameworkElement)Content).MaxWidth = double.PositiveInfinity; // the source list and a 560-wide pane, past the small panes' 480
            AddButton(Properties.Resources.Cancel, Close);
            list.SelectedItem = items.FirstOrDefault(i => i.Source == source) ?? items.FirstOrDefault();
        }

        public bool IsFirstStart { get; private set; }

        private BaseMediaSourceSettingPane CreatePane(Source source, MediaSourcesService service)
        {
            BaseMediaSourceSettingPane pane;
            switch (source.DriveType)
            {
                case 8: pane = new FacebookMediaSourceSettings(); break;
                case 9: pane = new FlickrMediaSourceSettings(); break;
                case 10: pane = new PicasaMediaSourceSettings(); break;
                default: pane = new FileMediaSourceSettings(); break;
            }

            pane.IsEmbedded = true;
            pane.MediaSourcesService = service;
            pane.Source = source;
            ((IModalDialog)pane).Closed += (s, e) => Close();
            return pane;
        }
    }
}
