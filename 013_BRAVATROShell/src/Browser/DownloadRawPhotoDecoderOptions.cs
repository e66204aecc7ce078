/*
 * A modal dialog offering a link to download a raw photo decoder. When it loads, it builds its
 * message, link title and URL from resource strings looked up by the RawFileType's vendor and URL
 * keys. Apply opens the URL through the shell and then closes; Cancel only closes. Closing raises
 * Closed so the host can dismiss the dialog.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;
using Telranix.MediaExpert.Browser.Commands;
using Telranix.MediaExpert.Browser.Organizing;
using Telranix.MediaExpert.Editor.FileTypes;
using Control = System.Windows.Controls.Control;
using BRAVATRO.Shell.Properties;

namespace BRAVATRO.Shell.Browser
{
	public class DownloadRawPhotoDecoderOptions : Control, IModalDialog
	{
		#region Fields (4)

		public static readonly System.Windows.DependencyProperty InformationProperty =
			System.Windows.DependencyProperty.Register("Information",
									typeof(string),
									typeof(DownloadRawPhotoDecoderOptions),
									new System.Windows.UIPropertyMetadata(null));

		public static readonly System.Windows.DependencyProperty LinkTitleProperty =
			System.Windows.DependencyProperty.Register("LinkTitle",
									typeof(string),
									typeof(DownloadRawPhotoDecoderOptions),
									new System.Windows.UIPropertyMetadata(null));

		public static readonly System.Windows.DependencyProperty LinkUrlProperty =
			System.Windows.DependencyProperty.Register("LinkUrl",
									typeof(string),
									typeof(DownloadRawPhotoDecoderOptions),
									new System.Windows.UIPropertyMetadata(null));

		/// <summary>
		/// Backing delegate for Closed; Close copies it to a local before invoking.
		/// </summary>
		private EventHandler _closed;

		#endregion Fields

		#region Constructors (1)

		public DownloadRawPhotoDecoderOptions()
		{
			Loaded += HandleLoaded;
			CancelCommand = new RelayCommand(OnCancelCommand);
			ApplyCommand = new RelayCommand(OnApplyCommand);
			ShowLinkCommand = new RelayCommand(HandleShowLinkCommand);
		}

		static DownloadRawPhotoDecoderOptions()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(DownloadRawPhotoDecoderOptions), new System.Windows.FrameworkPropertyMetadata(typeof(DownloadRawPhotoDecoderOptions)));
		}

		#endregion Constructors

		#region Properties (6)

		public ICommand ApplyCommand { get; private set; }

		public ICommand CancelCommand { get; private set; }

		public string Information
		{
			get { return (string)GetValue(InformationProperty); }
			set { SetValue(InformationProperty, value); }
		}

		// Using a DependencyProperty as the backing store for LinkTitle.This enables animation, styling, binding, etc...

		public string LinkTitle
		{
			get { return (string)GetValue(LinkTitleProperty); }
			set { SetValue(LinkTitleProperty, value); }
		}

		// Using a DependencyProperty as the backing store for LinkUrl.This enables animation, styling, binding, etc...

		public string LinkUrl
		{
			get { return (string)GetValue(LinkUrlProperty); }
			set { SetValue(LinkUrlProperty, value); }
		}

		public MediaView MediaView { get; set; }

		public RelayCommand ShowLinkCommand { get; private set; }

		public RawFileType RawFileType { get; set; }

		#endregion Properties

		#region Events (1)

		// Occurs when user clicked Cancel or Apply.

		public event EventHandler Closed
		{
			add { _closed += value; }
			remove { _closed -= value; }
		}

		#endregion Events

		#region Methods (5)

		private void Close()
		{
			var h = _closed;

			if (h != null)
				h(this, EventArgs.Empty);
		}

		private void HandleLoaded(object sender, System.Windows.RoutedEventArgs e)
		{
			// The text is filled only when MediaView is set, and RawFileType must then be set too.
			// If either key is empty, all three properties stay null.
			if (MediaView == null)
				return;

			string vendor = RawFileType.GetVendor();
			string url = RawFileType.GetDecoderDownloadUrl();

			if (string.IsNullOrEmpty(vendor) || string.IsNullOrEmpty(url))
				return;

			Information = string.Format(BRAVATRO.Shell.Properties.Resources.DownloadInformation, ((App)System.Windows.Application.Current).ApplicationName,
										BRAVATRO.Shell.Properties.Resources.ResourceManager.GetString(vendor));
			LinkTitle = String.Format(BRAVATRO.Shell.Properties.Resources.DownloadRawCodecLink, BRAVATRO.Shell.Properties.Resources.ResourceManager.GetString(vendor));
			// GetDecoderDownloadUrl returns a resource key; the actual URL is looked up from the
			// resources.
			LinkUrl = BRAVATRO.Shell.Properties.Resources.ResourceManager.GetString(url);
		}

		private static void HandleShowLinkCommand(object obj)
		{
			// Opens the command parameter through the shell; null, empty or non-string parameters
			// are ignored.
			string link = obj as string;

			if (!string.IsNullOrEmpty(link))
				Process.Start(link);
		}

		protected void OnApplyCommand(object obj)
		{
			// The dialog closes whether or not there is a URL to open.
			if (!string.IsNullOrEmpty(LinkUrl))
				Process.Start(LinkUrl);
			Close();
		}

		protected void OnCancelCommand(object obj)
		{
			Close();
		}

		#endregion Methods
	}
}
