/*
 * Bundles one photo's file name, preview image and parsed metadata for printing.
 */
using System.Windows.Media.Imaging;

namespace Telranix.MediaExpert.Print
{
    public class PrintingPhoto
    {
        public BitmapSource Thumbnail { get; set; }
        public string Filename { get; set; }
        public Metadata Meta { get; set; }
    }
}
