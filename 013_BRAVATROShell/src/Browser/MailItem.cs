/*
 * Holds one item to send: its element, its file paths and a thumbnail, which is built from the
 * full bitmap file when none was assigned.
 */
using System.Windows.Media.Imaging;
using Telranix.MediaExpert.Browser;
using System.Windows;
using Telranix.MediaExpert.Browser.Helpers;

using Telranix.MediaExpert.Editor;

namespace BRAVATRO.Shell.Browser
{
    public class MailItem
    {
        private BitmapSource _thumbnail;

        public ElementInstance ElementInstance { get; set; }

        public string Filename { get; set; }

        public string FullBitmapSourceFilename { get; set; }

        public BitmapSource Thumbnail
        {
            get
            {
                // The built thumbnail isn't stored, so each read makes a new one, or returns null
                // when there is no file name.
                return _thumbnail ?? (string.IsNullOrEmpty(FullBitmapSourceFilename) ? null : BitmapSourceHelper.CreateThumbnail(BitmapSourceHelper.GetBitmapSource(FullBitmapSourceFilename)));
            }
            set { _thumbnail = value; }
        }
    }
}
