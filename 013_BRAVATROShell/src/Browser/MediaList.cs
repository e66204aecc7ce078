/*
 * A templated control that hosts the tiled media view, a toolbar and a collapsible selected-media
 * properties pane, and keeps the pane's height and visibility in the shell settings service. On
 * load it reads the stored height, seeding it from the current value if none is stored, and the
 * stored visibility. Later height changes restart a one-second timer, so the height is saved only
 * once changes pause. Template parts found in OnApplyTemplate drive the splitter double-click
 * toggle, the tag stamper adorner's mouse tracking and Ctrl+wheel zoom. The static BuildDataFunc
 * and BuildFileDropDataFunc build drag payloads from the current selection plus the dragged item.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telranix.MediaExpert.Browser;
using Telranix.MediaExpert.Browser.Commands;
using Telranix.MediaExpert.Browser.Controls;
using Telranix.MediaExpert.Browser.Helpers;
using Telranix.MediaExpert.Browser.Indexing;
using Telranix.MediaExpert.Browser.Organizing;
using BRAVATRO.Shell.Settings;
using System.Windows.Threading;
using System.Windows.Input;


namespace BRAVATRO.Shell.Browser
{
    public class MediaList : Control
    {
        private GridSplitter _partGridSplitter;
        private GroupedTiledMediaView _partGroupedTiledMediaView;
        private MediaListToolBar _partMediaListToolBar;
        private MediaPropertiesEditor _selectedMediaProperties;
        /// <summary>
        /// Created in HandleLoaded and shared by the height-changed callback, which restarts it,
        /// and the tick handler, which stops it and saves.
        /// </summary>
        private DispatcherTimer _timer;

        /// <summary>
        /// Drag payload: the elements selected in MediaView.Current, plus the element behind the
        /// dragged item, as an array.
        /// </summary>
        public static Func<object, object> BuildDataFunc = (o) => {
            var elements = GetSelectedElements(o);
            return elements.ToArray();
        };

        /// <summary>
        /// File-drop payload: full paths of the selected and dragged elements whose source is not
        /// online, built from the first Filepath entry and the file name; returns null rather than
        /// an empty array when no element qualifies.
        /// </summary>
        public static Func<object, object> BuildFileDropDataFunc = (o) => {
            var elements = GetSelectedElements(o);

            var data = elements.Where(e => !e.MediaSource.Source.IsOnline).Select(e => Path.Combine(e.Filepath[0], e.Filename)).ToArray();
            if (data.Count() > 0)
            {
                return data;
            }

            return null;
        };

        public static readonly DependencyProperty GroupMappingProperty = 
            DependencyProperty.Register("GroupMapping", typeof(GroupMapping), typeof(MediaList), new UIPropertyMetadata());
        
        public static readonly DependencyProperty MediaViewProperty = 
            DependencyProperty.Register("MediaView", typeof(MediaView), typeof(MediaList), new UIPropertyMetadata());

        /// <summary>
        /// Defaults to 105; each change to it goes through
        /// HandleSelectedMediaSummaryPaneHeightChanged, which restarts the save timer.
        /// </summary>
        public static readonly DependencyProperty SelectedMediaSummaryPaneHeightProperty = 
            DependencyProperty.Register("SelectedMediaSummaryPaneHeight", typeof (double), typeof (MediaList), 
            new UIPropertyMetadata(105.0, HandleSelectedMediaSummaryPaneHeightChanged));

        public static readonly DependencyProperty SettingsProperty = 
            DependencyProperty.Register("Settings", typeof(AppSetting), typeof(MediaList), new UIPropertyMetadata());

        public static readonly DependencyProperty ShellSettingsServiceProperty = 
            DependencyProperty.Register("ShellSettingsService", typeof (ShellSettingsService), typeof (MediaList), 
            new UIPropertyMetadata());

        public static readonly DependencyProperty ShowHideSelectedMediaPropertiesPaneCommandProperty = 
            DependencyProperty.Register("ShowHideSelectedMediaPropertiesPaneCommand", typeof (ICommand), typeof (MediaList), 
            new UIPropertyMetadata());
        
        public static readonly DependencyProperty TagStamperProperty = 
            DependencyProperty.Register("TagStamper", typeof(TagStamper), typeof(MediaList), new UIPropertyMetadata());

        public GroupMapping GroupMapping
        {
            get { return (GroupMapping)GetValue(GroupMappingProperty); }
            set { SetValue(GroupMappingProperty, value); }
        }

        public MediaView MediaView
        {
            get { return (MediaView)GetValue(MediaViewProperty); }
            set { SetValue(MediaViewProperty, value); }
        }

        public double SelectedMediaSummaryPaneHeight
        {
            get { return (double)GetValue(SelectedMediaSummaryPaneHeightProperty); }
            set { SetValue(SelectedMediaSummaryPaneHeightProperty, value); }
        }

        public AppSetting Settings
        {
            get { return (AppSetting)GetValue(SettingsProperty); }
            set { SetValue(SettingsProperty, value); }
        }

        public ShellSettingsService ShellSettingsService
        {
            get { return (ShellSettingsService)GetValue(ShellSettingsServiceProperty); }
            set { SetValue(ShellSettingsServiceProperty, value); }
        }

        public ICommand ShowHideSelectedMediaPropertiesPaneCommand
        {
            get { return (ICommand)GetValue(ShowHideSelectedMediaPropertiesPaneCommandProperty); }
            set { SetValue(ShowHideSelectedMediaPropertiesPaneCommandProperty, value); }
        }

        public TagStamper TagStamper
        {
            get { return (TagStamper)GetValue(TagStamperProperty); }
            set { SetValue(TagStamperProperty, value); }
        }

        /// <summary>
        /// Makes WPF look up the default style keyed by MediaList; OnApplyTemplate pulls its PART_
        /// elements from that template and tolerates any that are missing.
        /// </summary>
        static MediaList()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MediaList), new FrameworkPropertyMetadata(typeof(MediaList)));
        }

        public MediaList()
        {
            // In the designer no command is created and no Loaded handler is attached, so none of
            // the settings-driven setup runs.
            if (Helper.IsInDesignMode)
            {
                return;
            }
            ShowHideSelectedMediaPropertiesPaneCommand = new RelayCommand(HandleShowHideSelectedMediaPropertiesPaneCommand);

            Loaded += HandleLoaded;
        }

        /// <summary>
        /// Copies the selection into a new list and adds the dragged item's element only when no
        /// listed element equals it under ==, so the element is not listed twice. A
        /// non-FrameworkElement argument, or a DataContext that is not a MediaItem, leaves just the
        /// selection.
        /// </summary>
        private static List<ElementInstance> GetSelectedElements(object obj)
        {
            var elements = MediaView.Current.SelectedItems.ToList();

            var mediaItem = obj as FrameworkElement;
            if (mediaItem != null)
            {
                var datacontext = ((FrameworkElement)mediaItem).DataContext;
                var item = datacontext as MediaItem;
                var element = item != null ? item.ElementInstance : null;
                if (element != null && !elements.Any(elementInstance => elementInstance == element))
                {
                    elements.Add(element);
                }
            }
            return elements;
        }

        private void HandleLoaded(object sender, EventArgs e)
        {
            // The timer is created before the service check, so after load the height-changed
            // callback finds it even when no settings service is set.
            _timer = new DispatcherTimer
                {
                    Interval = TimeSpan.FromSeconds(1)
                };

            _timer.Tick += HandleTimerTick;
            if (ShellSettingsService == null)
            {
                return;
            }
            var settings = ShellSettingsService.Settings;
            // With no stored height, the current value (by default 105) is written and saved.
            // After that the stored decimal becomes the pane height; when it differs from the
            // current height, the change callback restarts the timer and the same value is saved
            // again a second later.
            if (settings.SelectedMediaSummaryPaneHeight == null)
            {
                settings.SelectedMediaSummaryPaneHeight = (decimal)SelectedMediaSummaryPaneHeight;

                ShellSettingsService.Save();
            }

            SelectedMediaSummaryPaneHeight = (double)settings.SelectedMediaSummaryPaneHeight;

            // Applied after the height. This call writes the visibility back and saves it, and
            // does nothing if the properties editor part was not found.
            SetSelectedMediaSummaryPaneVisibility(settings.IsSelectedMediaSummaryPaneVisible);

            Settings = settings;
        }

        /// <summary>
        /// The tag stamper adorner is shown only while the pointer is over the tiled view and
        /// stamping is active. HandleMouseLeave hides it again.
        /// </summary>
        private void HandleMouseEnter(object sender, MouseEventArgs e)
        {
            if (TagStamper != null && TagStamper.IsActive && TagStamper.TagStamperAdorner != null)
            {
                TagStamper.TagStamperAdorner.Visibility = Visibility.Visible;
            }
        }

        private void HandleMouseLeave(object sender, MouseEventArgs e)
        {
            if (TagStamper != null && TagStamper.IsActive && TagStamper.TagStamperAdorner != null)
            {
                TagStamper.TagStamperAdorner.Visibility = Visibility.Hidden;
            }
        }

        private void HandleMouseMove(object sender, MouseEventArgs e)
        {
            if (TagStamper != null && TagStamper.IsActive && TagStamper.TagStamperAdorner != null)
            {
                // SetPosition receives coordinates relative to the main window, not relative to
                // this control.
                var position = e.GetPosition(Application.Current.MainWindow);
                TagStamper.TagStamperAdorner.SetPosition(position.X, position.Y);
            }
        }

        private void HandlePartGridSplitterMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Goes through the command, so a double-click on the splitter toggles the pane the
            // same way the bound command does.
            ShowHideSelectedMediaPropertiesPaneCommand.Execute(null);
        }

        private void HandleShowHideSelectedMediaPropertiesPaneCommand(object obj)
        {
            if (_selectedMediaProperties != null)
            {
                // A Visible pane becomes Collapsed, and a Collapsed or Hidden one becomes Visible;
                // before the template supplies the editor this does nothing.
                SetSelectedMediaSummaryPaneVisibility(!(_selectedMediaProperties.Visibility == Visibility.Visible));
            }
        }

        private static void HandleSelectedMediaSummaryPaneHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (Helper.IsInDesignMode)
            {
                return;
            }
            var mediaList = (MediaList)d;
            // Stop followed by Start resets the one-second interval, so while the splitter is
            // dragged only the last height is saved, one second after the changes stop.
            mediaList._timer.Stop();
            mediaList._timer.Start();
        }

        private void HandleTimerTick(object sender, EventArgs e)
        {
            // Stopped first so that each burst of changes produces one save instead of a save
            // every second.
            _timer.Stop();
            if (ShellSettingsService == null)
            {
                return;
            }
            ShellSettingsService.Settings.SelectedMediaSummaryPaneHeight = (decimal)SelectedMediaSummaryPaneHeight;
            ShellSettingsService.Save();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _selectedMediaProperties = GetTemplateChild("PART_SelectedMediaProperties") as MediaPropertiesEditor;
            _partMediaListToolBar = GetTemplateChild("PART_MediaListToolBar") as MediaListToolBar;
            _partGridSplitter = GetTemplateChild("PART_SelectedMediaPropertiesGridSplitter") as GridSplitter;

            _partGroupedTiledMediaView = GetTemplateChild("PART_GroupedTiledView") as GroupedTiledMediaView;
            if (_partGridSplitter != null)
            {
                _partGridSplitter.MouseDoubleClick += HandlePartGridSplitterMouseDoubleClick;
            }

            if (_partGroupedTiledMediaView != null)
            {
                _partGroupedTiledMediaView.MouseEnter += HandleMouseEnter;

                _partGroupedTiledMediaView.MouseLeave += HandleMouseLeave;

                _partGroupedTiledMediaView.MouseMove += HandleMouseMove;
            }
        }

        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            base.OnPreviewMouseWheel(e);
            // Zoom applies only while either Ctrl key is held; the base handler has already run by
            // this point.
            if (!Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl))
            {
                return;
            }
            if (_partMediaListToolBar == null)
            {
                return;
            }
            // Scale moves in steps of 25. Starting from a multiple of 25 it stays between 100 and
            // 350: 325 rises to 350 and stops there, and 125 falls to 100 and stops there.
            if (e.Delta > 0 && _partMediaListToolBar.MediaScale < 350)
            {
                _partMediaListToolBar.MediaScale += 25;
            }
            else if (e.Delta < 0 && _partMediaListToolBar.MediaScale > 100)
            {
                _partMediaListToolBar.MediaScale -= 25;
            }
        }

        private void SetSelectedMediaSummaryPaneVisibility(bool value)
        {
            if (_selectedMediaProperties == null)
            {
                return;
            }
            // Collapsed rather than Hidden, so the pane gives up its layout space. The stored flag
            // is then taken from the resulting visibility and saved at once.
            _selectedMediaProperties.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            if (ShellSettingsService == null)
            {
                return;
            }

            ShellSettingsService.Settings.IsSelectedMediaSummaryPaneVisible = (_selectedMediaProperties.Visibility == Visibility.Visible);
            ShellSettingsService.Save();
        }
    }
}
