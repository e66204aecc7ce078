using System.Windows.Controls;
using System.Windows;

using Telranix.MediaExpert.Browser.Controls;

namespace BRAVATRO.Shell.Editor.FileOperations.Panes
{
	/// <summary>
	/// Interaction logic for FileOperationImportPane.xaml
	/// </summary>
	///
	public partial class FileOperationImportPane : UserControl
	{
		#region Constructors/destructor

		/// <summary>
		/// Initializes a new instance of the <see cref="FileOperationImportPane"/> class.
		/// </summary>
		public FileOperationImportPane()
		{
			InitializeComponent();
		}

		#endregion Constructors/destructor

		#region Events

		#region WebcamSnapshot
		/// <summary>
		/// Called when the webcam import button is clicked.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void WebcamImport_Click(object sender, RoutedEventArgs e)
		{
			// Checked before touching the DataContext, so the warning appears even when no import
			// view model is attached. An empty moniker list means no video capture device is
			// present.
			if (WebcamCapDevice.DeviceMonikers.Length == 0)
			{
				// Tell user we can't find their webcam
				MessageDialog.Show(Shell.Properties.Resources.NoWebcamFound, Application.Current.MainWindow.Title, 
					MessageBoxButton.OK, MessageBoxImage.Question, MessageBoxResult.OK);
				return;
			}

			// Without a DataContext the click does nothing. A DataContext of another type makes
			// the cast throw.
			if (DataContext != null)
			{
				((FileOperationImport) DataContext).WebcamSnapshot();
			}
		}
		#endregion WebcamSnapshot

		#region ScanImage

		private void ScannerImport_Click(object sender, RoutedEventArgs e)
		{
			// Same guard as the webcam button, but there is no device check here, so scanner
			// availability is left to WiaScannerAcquire.
			if (DataContext != null)
			{
				((FileOperationImport) DataContext).WiaScannerAcquire();
			}
		}
		#endregion // ScanImage

		#endregion // Events
	}
}
