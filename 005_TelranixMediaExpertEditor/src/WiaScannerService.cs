/*
 * Opens the WIA image-acquisition dialog for a scanner device and decodes the returned file bytes
 * into a BitmapSource. Null is returned when no image file comes back, when the file carries no
 * byte data, or when a COMException occurs. For one specific COM error code, a message titled with
 * the main window's title is also shown through the IMessageDialogService from Helper.GetService.
 */
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;
using Telranix.MediaExpert.Editor.Helpers;
using Telranix.MediaExpert.Editor.Properties;
using WIA;

namespace Telranix.MediaExpert.Editor
{
    /// <summary>
    /// Scans an image from the currently connected WIA-compatible scanner.
    /// </summary>
    public class WiaScannerService
    {
        /// <summary>
        /// Performs the scan.
        /// </summary>
        /// <returns>
        /// The image that has been imported from the scan
        /// </returns>
        public BitmapSource Scan()
        {
            BitmapSource bitmap = null;

            try
            {
                var cmnDialog = new CommonDialog();
                ImageFile imageFile = cmnDialog.ShowAcquireImage(
                    WiaDeviceType.ScannerDeviceType, WiaImageIntent.ColorIntent, WiaImageBias.MaximizeQuality,
                    "{B96B3CAE-0728-11D3-9D7B-0000F81EF32E}", false, true, false);

                // When the dialog yields no image file, null is returned and no message is shown.
                if (imageFile == null)
                {
                    return null;
                }

                Vector imageVector = imageFile.FileData;
                if (imageVector != null)
                {
                    // If BinaryData is not a byte array, the cast gives null and bitmap stays
                    // null.
                    var data = imageVector.BinaryData as byte[];
                    if (data != null)
                    {
                        var stream = new MemoryStream(data);
                        bitmap = BitmapFrame.Create(stream);
                    }
                }
            }
            catch (COMException ex)
            {
                // Only this error code shows the message; any other COMException returns null
                // silently, and other exception types propagate to the caller.
                if (ex.ErrorCode == -2145320939)
                {
                    Helper.GetService<IMessageDialogService>().Show(
                        Resources.NoScannerFoundMsg, System.Windows.Application.Current.MainWindow.Title,
                        System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Question);
                }

                return null;
            }

            return bitmap;
        }
    }
}
