using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using BRAVATRO.Shell.Editor.FileOperations.Panes;
using BRAVATRO.Shell.Properties;
using Telranix.MediaExpert.Editor;
using Telranix.MediaExpert.Editor.FileTypes;

namespace BRAVATRO.Shell.Editor.FileOperations
{
    /// <summary>Takes a picture from a scanner or a webcam (its pane) into the editor.</summary>
    public class FileOperationImport : BaseFileOperation
    {
        public FileOperationImport() : base(typeof(FileOperationImportPane), "ImportIcon") { Name = "Import"; }

        public void WiaScannerAcquire() { EditBitmap(new WiaScannerService().Scan()); }

        /// <summary>No video capture library is at hand: the user is told that no webcam answers.</summary>
        public void WebcamSnapshot()
        {
            MessageDialog.Show(Resources.NoWebcamFound, Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
        }

        private static void EditBitmap(BitmapSource bitmap)
        {
            if (bitmap == null) { return; }
            var path = Path.Combine(Path.GetTempPath(), System.Guid.NewGuid().ToString("N") + ".png");
            using (var stream = File.Create(path)) { FileTypesService.Current.GetFileType(typeof(PngFileType)).Save(stream, bitmap); }
            FileOperationsService.Edit(path);
        }
    }
}
