/*
 * Loads an image into the editor or swaps documents. A Document parameter replaces the current
 * document outright. A bitmap, alone or with a screen position, is scaled down to fit the
 * document, resampled and added as a selected element with the pointer tool active. When a
 * position was given, the image is centered on that screen point.
 */
namespace Telranix.MediaExpert.Editor.Commands {
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using Telranix.MediaExpert.Editor.Helpers;

    public sealed class LoadImageCommand : EditorContextCommand {
        protected override bool CanExecuteOverride(object parameter) {
            // Any other parameter disables the command.
            return parameter is BitmapSource || parameter is InsertBitmapWithPosition || parameter is Document;
        }

        protected override void OnExecute(object parameter) {
            var document = parameter as Document;

            if (document != null) {
                // Switching documents records no undo step.
                EditorContext.Document = document;

                return;
            }

            document = EditorContext.Document;

            BitmapSource bitmapSource = parameter as BitmapSource;
            InsertBitmapWithPosition imageWithPosition = parameter as InsertBitmapWithPosition;

            if (imageWithPosition != null) {
                bitmapSource = imageWithPosition.BitmapSource;
            }

            if (bitmapSource == null) {
                return;
            }

            int width = bitmapSource.PixelWidth;
            int height = bitmapSource.PixelHeight;
            var factor = MediaExpert.Editor.Helpers.Helper.ComputeScaleFactor(
                new Size(document.Width, document.Height), new Size(width, height), Stretch.Uniform, StretchDirection.DownOnly);

            // The factor is truncated to whole pixels: 0.25 on a 4003x2001 bitmap gives 1000x500.
            width = (int) (width * factor.Width);
            height = (int) (height * factor.Height);
            // Resample yields null when either side truncates to zero, for example a factor of
            // 0.001 on a 500-pixel side.
            bitmapSource = Resample(bitmapSource, width, height);
            // The undo step is recorded only after a bitmap is found; earlier returns leave no
            // entry.
            CreateUndo(Properties.Resources.LoadImage);

            var designer = DocumentDesigner.Current;
            var element = designer.CreateElement(bitmapSource);

            element.IsSelected = true;

            // The pointer tool is made active before the element is added.
            MediaExpert.Editor.EditorContext.Current.Tool = (Tools.Tool) Application.Current.FindResource("PointerTool");
            designer.AddElement(element, Properties.Resources.ImageDisplayName);

            if (imageWithPosition == null) {
                return;
            }

            // The screen point is converted into the parent's coordinates and then shifted by half
            // the scaled size, centering the image on it: a 200x100 image dropped at (500,300)
            // gets the translation (400,250).
            var output = ((ElementBase) element.LogicalParent).Output;
            var destination = output.PointFromScreen(imageWithPosition.Position);

            destination.X -= width / 2d;
            destination.Y -= height / 2d;
            element.RenderTransform = new TranslateTransform(destination.X, destination.Y);
        }

        private static BitmapSource Resample(BitmapSource bitmap, int pixelWidth, int pixelHeight) {
            if (pixelWidth < 1 || pixelHeight < 1) {
                return null;
            }

            // Resizes by laying the bitmap out in an Image of the target size and rasterizing that
            // at 96 DPI, where one device-independent unit equals one pixel.
            var image = new Image { Source = bitmap, Width = pixelWidth, Height = pixelHeight };
            const int DPI = 96;

            bitmap = image.Rasterize(null, DPI, DPI);

            return bitmap;
        }
    }
}
