/*
 * A templated WPF control that hosts the media browser. It passes GroupMapping and MediaView to
 * each other, opens modal dialogs for the selected media, and opens double-clicked media in the
 * editor or the viewer. The navigation pane's width and visibility are kept in
 * ShellSettingsService. Each width change restarts a one-second timer, and only the timer's tick
 * saves, so one splitter drag leads to a single save. OnApplyTemplate reads the template parts and
 * restores the stored layout, so ShellSettingsService must be set before the template is applied.
 * Escape or a right click leaves tag stamping mode.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Telranix.MediaExpert.Browser;
using Telranix.MediaExpert.Browser.Controls;
using Telranix.MediaExpert.Browser.Indexing;
using Telranix.MediaExpert.Browser.Organizing;
using BRAVATRO.Shell.Controls;
using Telranix.MediaExpert.Editor;
using BRAVATRO.Shell.Settings;
using Telranix.MediaExpert.Browser.Commands;

namespace BRAVATRO.Shell.Browser
{
	
	public class Browse : Control
	{
		#region Fields (9)

		/// <summary>
		/// Changes are forwarded to MediaView.GroupMapping.
		/// </summary>
		public static readonly DependencyProperty GroupMappingProperty = DependencyProperty.Register(
			"GroupMapping",
			typeof(GroupMapping),
			typeof(Browse),
			new UIPropertyMetadata(HandleGroupMappingChanged));

        /// <summary>
        /// Defaults to 250. Each change goes to HandleSelectedMediaSummaryPaneHeightChanged, which
        /// restarts the save timer.
        /// </summary>
        public static readonly DependencyProperty MediaNavigationPaneWidthProperty = DependencyProperty.Register(
			"MediaNavigationPaneWidth",
			typeof(double),
			typeof(Browse),
			new UIPropertyMetadata(250.0, HandleSelectedMediaSummaryPaneHeightChanged));

		/// <summary>
		/// Changes move the FilterChanged subscription to the new view and give that view to
		/// GroupMapping.
		/// </summary>
		public static readonly DependencyProperty MediaViewProperty = DependencyProperty.Register(
			"MediaView",
			typeof(MediaView),
			typeof(Browse),
			new UIPropertyMetadata(HandleMediaViewChanged));

		/// <summary>
		/// Read without a null check by OnApplyTemplate, the timer tick, double clicks and pane
		/// toggling.
		/// </summary>
		public static readonly DependencyProperty ShellSettingsServiceProperty = DependencyProperty.Register(
			"ShellSettingsService",
			typeof(ShellSettingsService),
			typeof(Browse),
			new UIPropertyMetadata());

		/// <summary>
		/// The preview key and right-click handlers dereference it, so it must be set before any
		/// input arrives.
		/// </summary>
		public static readonly DependencyProperty TagStamperProperty = DependencyProperty.Register(
			"TagStamper",
			typeof(TagStamper),
			typeof(Browse),
			new UIPropertyMetadata());

		/// <summary>
		/// Template part found in OnApplyTemplate; it stays null when the template lacks it, and
		/// every use checks for that.
		/// </summary>
		private FrameworkElement _mediaNavigationPane;

		private GridSplitter _partGridSplitter;

		public SourceNavigator SourceNavigatorOnline;
        
        /// <summary>
        /// One-shot debounce timer: the tick handler stops it before saving.
        /// </summary>
        private readonly DispatcherTimer _timer;
		#endregion Fields

		#region Constructors (1)

		
		static Browse()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(Browse), new FrameworkPropertyMetadata(typeof(Browse)));
		}

		public Browse()
		{
			// Evaluates PersonTagService.Current when the control is constructed.
			GC.KeepAlive(PersonTagService.Current);
			_timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
			_timer.Tick += HandleTimerTick;
			// The tag editor, the move-to-a-new-folder pane and the properties pane are modal dialogs
			// that nothing else opens: they act on the selected media (the properties pane on the first).
			ShowMediaTagEditorCommand = new RelayCommand(o => ModalDialog.ShowModal(new MediaTagEditor
				{
					Medias = MediaView.SelectedItems.ToList(),
					AutoCompleteSource = TryFindResource("AutoCompleteSourceForTag") as AutoCompleteSource
				}), o => MediaView != null && MediaView.SelectedItems.Count > 0);
			ShowMoveToFolderCommand = new RelayCommand(o => ModalDialog.ShowModal(new MediaMoveToFolderOptions { MediaView = MediaView }),
				o => MediaView != null && MediaView.SelectedItems.Count > 0);
			// The CanExecute guard ensures at least one item is selected; only the first selected
			// item is shown.
			ShowMediaPropertiesCommand = new RelayCommand(o => ModalDialog.ShowModal(new MediaProperties { Media = MediaView.SelectedItems[0] }),
				o => MediaView != null && MediaView.SelectedItems.Count > 0);
		}

		#endregion Constructors

		#region Properties (6)

		public GroupMapping GroupMapping
		{
			get { return (GroupMapping)GetValue(GroupMappingProperty); }
			set { SetValue(GroupMappingProperty, value); }
		}

		
		public double MediaNavigationPaneWidth
		{
			get { return (double)GetValue(MediaNavigationPaneWidthProperty); }
			set { SetValue(MediaNavigationPaneWidthProperty, value); }
		}

		public MediaView MediaView
		{
			get { return (MediaView)GetValue(MediaViewProperty); }
			set { SetValue(MediaViewProperty, value); }
		}

		public ShellSettingsService ShellSettingsService
		{
			get { return (ShellSettingsService)GetValue(ShellSettingsServiceProperty); }
			set { SetValue(ShellSettingsServiceProperty, value); }
		}

		public ICommand ShowMediaPropertiesCommand { get; private set; }

		public ICommand ShowMediaTagEditorCommand { get; private set; }

		public ICommand ShowMoveToFolderCommand { get; private set; }

		public TagStamper TagStamper
		{
			get { return (TagStamper)GetValue(TagStamperProperty); }
			set { SetValue(TagStamperProperty, value); }
		}

		#endregion Properties

		#region Methods (14)

		private void HandleMediaViewFilterChanged(object sender, EventArgs e)
		{
			// Turns expand animations off while a filter change lays out, then back on at Loaded
			// priority. If they are already off, it returns, so it never turns on animations that
			// something else turned off.
			if (AnimatedExpandContent.IsAnimationDisabled) return;
			AnimatedExpandContent.IsAnimationDisabled = true;
			Action action = () => AnimatedExpandContent.IsAnimationDisabled = false;
			Dispatcher.BeginInvoke(DispatcherPriority.Loaded, action);
		}

		private void HandlePartGridSplitterMouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			// A double click on the splitter toggles the pane; SetMediaNavigationPaneVisibility
			// saves the change.
			if (_mediaNavigationPane != null)
				SetMediaNavigationPaneVisibility(!(_mediaNavigationPane.Visibility == Visibility.Visible));
		}

		private void HandleTimerTick(object sender, EventArgs e)
		{
			// Stopping first makes the tick fire once per burst of width changes.
			_timer.Stop();
			ShellSettingsService.Settings.MediaNavigationPaneWidth = (decimal)MediaNavigationPaneWidth;
			ShellSettingsService.Save();
		}

		/// <summary>
		/// A double click on a media edits it when the FileDoubleClickToEdit setting is on (or when it is online:
		/// the editor downloads it), else opens the viewer, with the viewer settings, on the local media of the view.
		/// </summary>
		protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			var element = e.OriginalSource as FrameworkElement;
			var data = element == null ? null : element.DataContext;
			// The clicked item's DataContext may be a MediaItem wrapping an ElementInstance, or
			// the instance itself.
			var instance = data is MediaItem ? ((MediaItem)data).ElementInstance : data as ElementInstance;
			// Handled clicks, non-media elements and media whose source is not present are
			// ignored.
			if (e.Handled || instance == null || !instance.MediaSource.IsPresent)
				return;
			e.Handled = true;
			AppSetting settings = ShellSettingsService.Settings;
			if (settings.FileDoubleClickToEdit || instance.MediaSource.Source.IsOnline)
			{
				((ICommand)FindResource("EditProjectItemCommand")).Execute(instance);
				return;
			}
			// The viewer opens the file at the first Filepath entry joined with Filename.
			var viewer = Telranix.MediaExpert.Viewer.ImageViewerFactory.CreateViewer(Path.Combine(instance.Filepath[0], instance.Filename), instance.Id);
			viewer.Config.DisplayImageInfo = settings.ViewerShowImageInfo;
			viewer.Config.IsZoomWithMouseWheel = settings.ViewerMousewheelZoom;
			var photos = new BrowserPhotoService(MediaView);
			viewer.GetGallery().PhotoService = photos;
			photos.IsToolbarPinned = settings.ViewerIsToolbarPinned;
			// The gallery takes items in the order of the default collection view, and only those
			// present and not online.
			foreach (var i in CollectionViewSource.GetDefaultView(MediaView).OfType<ElementInstance>().Where(i => i.MediaSource.IsPresent && !i.MediaSource.Source.IsOnline))
				photos.CachedPhotos.Add(new Telranix.MediaExpert.Viewer.CachedPhoto { Filename = Path.Combine(i.Filepath[0], i.Filename), Id = i.Id, Rating = i.Rating, CanRotate = i.CanRotate });
			// On close, the toolbar pin state is copied back to settings and saved.
			viewer.Closed += (s, a) => { settings.ViewerIsToolbarPinned = photos.IsToolbarPinned; ShellSettingsService.Save(); };
			viewer.Show();
		}

		//Press escape to cancel Stam mode
		protected override void OnPreviewKeyDown(KeyEventArgs e)
		{
			base.OnPreviewKeyDown(e);
			if (e.Key == Key.Escape)
			{
				if (TagStamper.IsActive)
					TagStamper.IsActive = false;
			}
		}

		//Right click to leave stamp mode
		protected override void OnPreviewMouseRightButtonDown(MouseButtonEventArgs e)
		{
			base.OnPreviewMouseRightButtonDown(e);
			if (TagStamper.IsActive)
			{
				TagStamper.IsActive = false;
			}
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			// Each part is optional; a template that lacks one leaves the field null.
			_partGridSplitter = GetTemplateChild("PART_GridSplitter") as GridSplitter;
			_mediaNavigationPane = GetTemplateChild("MediaNavigation") as FrameworkElement;
			SourceNavigatorOnline = GetTemplateChild("PART_SourceNavigatorOnline") as SourceNavigator;
			
			if (_partGridSplitter != null)
				_partGridSplitter.MouseDoubleClick += HandlePartGridSplitterMouseDoubleClick;

			// The list follows the view's current item, which a group's navigation moves to the group's first media.
			var mediaList = GetTemplateChild("MediaList") as ListBox;
			// The scroll handler is added only when MediaView is already set at this point.
			if (mediaList != null && MediaView != null)
				CollectionViewSource.GetDefaultView(MediaView).CurrentChanged += (s, a) =>
				{
					var current = ((ICollectionView)s).CurrentItem;
					if (current != null) mediaList.ScrollIntoView(current);
				};

			AppSetting settings = ShellSettingsService.Settings;
			// On first run there is no stored width, so the current value, 250 by default, is
			// stored and saved.
			if (settings.MediaNavigationPaneWidth == null)
			{
				settings.MediaNavigationPaneWidth = (decimal)MediaNavigationPaneWidth;
				ShellSettingsService.Save();
			}
			// Assigning a different width here also starts the save timer through the width change
			// handler.
			MediaNavigationPaneWidth = (double)settings.MediaNavigationPaneWidth;
			SetMediaNavigationPaneVisibility(settings.IsMediaNavigationPaneVisible);
		}

		private void SetMediaNavigationPaneVisibility(bool value)
		{
			// Settings are saved only when the value differs from the stored one; with no pane
			// nothing is saved.
			if (_mediaNavigationPane != null)
				_mediaNavigationPane.Visibility = value ? Visibility.Visible : Visibility.Collapsed;

			// Hide/show MediaNavigation pane wihtout upddating _settings if _settings have not changed.
			if (_mediaNavigationPane == null || value == ShellSettingsService.Settings.IsMediaNavigationPaneVisible)
				return;

			ShellSettingsService.Settings.IsMediaNavigationPaneVisible = _mediaNavigationPane.Visibility == Visibility.Visible;
			ShellSettingsService.Save();
		}

		private static void HandleGroupMappingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Browse owner = (Browse)d;
			GroupMapping value = (GroupMapping)e.NewValue;
			GroupMapping oldValue = (GroupMapping)e.OldValue;

			// The same reference again changes nothing.
			if (value == oldValue)
				return;

			MediaView mediaView = owner.MediaView;
			if (mediaView != null)
				mediaView.GroupMapping = value;
		}

		private static void HandleSelectedMediaSummaryPaneHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Browse owner = (Browse)d;
			// Stop then Start resets the countdown: with changes at 0.0, 0.4 and 0.8 s, one save
			// runs at about 1.8 s.
			owner._timer.Stop();
			owner._timer.Start();
		}

		private static void HandleMediaViewChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			Browse owner = (Browse)o;
			MediaView oldValue = (MediaView)e.OldValue;
			MediaView value = (MediaView)e.NewValue;

			// The handler is removed from the old view before it is added to the new one, so only
			// one view raises it.
			if (oldValue != null)
			{
				oldValue.FilterChanged -= owner.HandleMediaViewFilterChanged;
			}

			if (value != null)
			{
				value.FilterChanged += owner.HandleMediaViewFilterChanged;
			}

			if (owner.GroupMapping != null)
			{
				owner.GroupMapping.MediaView = value;
			}
		}

		#endregion Methods
    }
}
