/*
 * Pairs a bitmap with the point where it should be placed, as one value.
 */
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.MediaExpert.Editor.Commands
{
    public class InsertBitmapWithPosition
    {
        public BitmapSource BitmapSource { get; set; }
        public Point Position { get; set; }
    }
}
