/*
 * Holds the browser's view-selection and search controls and turns their commands into changes on
 * a MediaView. Free-text searches and the search options dialog use the MediaView property, while
 * date grouping uses the MediaView found in the application resources and also saves the choice to
 * the shell settings. When the template is applied, the control looks up its named template parts.
 * When the control is loaded, it calls SetLastSettingsGroupMapping.
 */
using Telranix.MediaExpert.Browser.Commands;
using BRAVATRO.Shell.Commands;
using BRAVATRO.Shell.Properties;
using Telranix.MediaExpert.Browser.Organizing;
using BRAVATRO.Shell.Settings;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telranix.MediaExpert.Browser;

namespace BRAVATRO.Shell.Browser
{
	public partial class MediaViewSelector : Control
	{
		private MediaViewSetter _dateViewSetter;
		private MediaViewSetter _tagViewSetter;
		private RadioButton _dateTakenViewSetter;
		private RadioButton _dateModifiedViewSetter;
		private MediaViewSetter _folderViewSetter;
		private MediaViewSetter _personViewSetter;
		private MediaViewSetter _ratingViewSetter;

		public static readonly DependencyProperty AutoCompleteSourceProperty	= DependencyProperty.Register("AutoCompleteSource", typeof(AutoCompleteSource), typeof(MediaViewSelector), new UIPropertyMetadata());

		public static readonly DependencyProperty FilterSourceProperty				= DependencyProperty.Register("FilterSource", typeof(FilterSource), typeof(MediaViewSelector), new UIPropertyMetadata());
		
		public static readonly DependencyProperty MediaViewProperty		= DependencyProperty.Register("MediaView", typeof(MediaView), typeof(MediaViewSelector), new UIPropertyMetadata());

		public static readonly DependencyProperty ShellSettingsServiceProperty			= DependencyProperty.Register("ShellSettingsService", typeof(ShellSettingsService), typeof(MediaViewSelector), new UIPropertyMetadata());

		static MediaViewSelector()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(MediaViewSelector), new FrameworkPropertyMetadata(typeof(MediaViewSelector)));           
		}

		public MediaViewSelector()
		{
			AddPhotosCommand									= new RelayCommand(HandleAddPhotosCommand);
			SearchTextCommand									= new RelayCommand(HandleSearchTextCommand);
			ShowSearchOptionsCommand							= new RelayCommand(HandleShowSearchOptionsCommand);
			SetDateGroupMappingCommand							= new RelayCommand(HandleSetDateGroupMappingCommand);

			Loaded += HandleLoaded;
		}
		
		private void HandleLoaded(object sender, RoutedEventArgs e)
		{
			SetLastSettingsGroupMapping();
		}

		/// <summary>
		/// Looks up a shared command in the application resources and runs it. If no resource of
		/// that type is found, nothing happens.
		/// </summary>
		private static void HandleAddPhotosCommand(object obj)
		{
			var sMenuItem = Application.Current.TryFindResource("ShowMediaSourcesSettingsDialogCommand") as ShowMediaSourcesSettingsDialogCommand;
			
			if (sMenuItem != null)
				sMenuItem.Execute(null);
		}

		/// <summary>
		/// Whitespace-only or null text produces a null filter. That null is still passed to
		/// ApplySearchFilter, so clearing the search box sends a null filter. Nothing runs without
		/// a MediaView.
		/// </summary>
		private void HandleSearchTextCommand(object obj)
		{
			var text = obj as string;

			if (MediaView == null)
				return;

			SearchFilter filter = null;

			if (!string.IsNullOrWhiteSpace(text))
			{
				var tempFilter = new Filter {Text = text};
				filter = new SearchFilter(tempFilter, FilterSource);
			}

			MediaView.ApplySearchFilter(filter);
		}

		/// <summary>
		/// This handler changes the MediaView stored under the "MediaView" application resource,
		/// not the control's MediaView property. For a date mapping, the date view setter is
		/// updated only when its mapping differs, which avoids setting the same value again. The
		/// mapping's ToString text is stored as LastGroupMapping.
		/// </summary>
		private void HandleSetDateGroupMappingCommand(object obj)
		{
			var groupMapping = (GroupMapping)obj;

			if (groupMapping == null)
				return;

			var mediaView					= (MediaView)Application.Current.FindResource("MediaView");

			if (mediaView == null)
				return;

			mediaView.GroupMapping		= groupMapping;

			if (groupMapping is DateGroupMapping && _dateViewSetter != null && _dateViewSetter.GroupMapping != groupMapping)
				_dateViewSetter.GroupMapping = groupMapping;

			if (ShellSettingsService != null)
			{
				ShellSettingsService.Settings.LastGroupMapping = groupMapping.ToString();
			}
		}

		/// <summary>
		/// Passes the current filter to the options dialog, or a new empty Filter when the view has
		/// none, together with this control's FilterSource.
		/// </summary>
		private void HandleShowSearchOptionsCommand(object obj)
		{
			if (MediaView == null)
				return;

			var searchOptions = new SearchOptions
				{
					Filter						= MediaView.Filter ?? new Telranix.MediaExpert.Browser.Filter(),
					FilterSource				= FilterSource
				};

			ModalDialog.ShowModal(searchOptions, true, true);
		}
		
		/// <summary>
		/// Each part is looked up with an as cast, so a part that is missing or has another type
		/// leaves its field null. The null checks in the handlers cover the case where
		/// _dateViewSetter is missing.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			_dateViewSetter			= GetTemplateChild("PART_DateViewSetter") as MediaViewSetter;

			_tagViewSetter				= GetTemplateChild("PART_TagViewSetter") as MediaViewSetter;

			_folderViewSetter			= GetTemplateChild("PART_FolderViewSetter") as MediaViewSetter;

			_personViewSetter			= GetTemplateChild("PART_PersonViewSetter") as MediaViewSetter;
			
			_ratingViewSetter			= GetTemplateChild("PART_RatingViewSetter") as MediaViewSetter;

			_dateTakenViewSetter			= GetTemplateChild("PART_DateTakenViewSetter") as RadioButton;

			_dateModifiedViewSetter			= GetTemplateChild("PART_DateModifiedViewSetter") as RadioButton;
		}
		
		public RelayCommand AddPhotosCommand { get; private set; }

		public AutoCompleteSource AutoCompleteSource
		{
			get { return (AutoCompleteSource)GetValue(AutoCompleteSourceProperty); }
			set { SetValue(AutoCompleteSourceProperty, value); }
		}

		public FilterSource FilterSource
		{
			get { return (FilterSource)GetValue(FilterSourceProperty); }
			set { SetValue(FilterSourceProperty, value); }
		}

		public MediaView MediaView
		{
			get { return (MediaView)GetValue(MediaViewProperty); }
			set { SetValue(MediaViewProperty, value); }
		}

		public ICommand SearchTextCommand { get; private set; }
		public RelayCommand SetDateGroupMappingCommand { get; set; }

		public ShellSettingsService ShellSettingsService
		{
			get { return (ShellSettingsService)GetValue(ShellSettingsServiceProperty); }
			set { SetValue(ShellSettingsServiceProperty, value); }
		}

		public ICommand ShowSearchOptionsCommand { get; private set; }
	}
}
