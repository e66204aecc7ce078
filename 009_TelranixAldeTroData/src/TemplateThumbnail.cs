/*
 * Builds small preview visuals and images for a print template. GetVisual reads the template's
 * paper zones for its orientation and chooses one of three layouts: a folded greeting card, a
 * front and reverse card of different sizes, or a single blank card. Each layout is scaled to fit
 * within 150 units. The thumbnail image comes synchronously from RetrieveImage, but the
 * single-card layout paints with _imageBrush, which starts empty and is filled by Load on the UI
 * thread. All instances share one static AsyncLoader, and GetVisual queues each instance on it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Telranix.Core;
using Telranix.Core.Helpers;
using Telranix.AldeTro.Core;
using Telranix.AldeTro.Data.Papers;
using System.IO.Packaging;
using System.Windows.Threading;

namespace Telranix.AldeTro.Data
{
    public class TemplateThumbnail : FileSystemThumbnail, IDataLoader
    {
        /// <summary>
        /// Location of the template's preview image; Load and GetThumbnail both resolve the image
        /// from it.
        /// </summary>
        private Uri _uri;
        private DbTemplate _template;
        /// <summary>
        /// Shared by every instance, so work queued from any thumbnail goes to the same loader.
        /// </summary>
        private static AsyncLoader s_loader = new AsyncLoader();

        public static AsyncLoader AsyncLoader
        {
            get
            {
                return s_loader;
            }
        }

        /// <summary>
        /// Handed to GetBlankCard before it has an image; Load sets its ImageSource afterwards.
        /// </summary>
        private ImageBrush _imageBrush = new ImageBrush();

        public TemplateThumbnail(Template template, Uri uri)
        {
            _template = new DbTemplate(template, true);
            _uri = uri;
        }

        internal TemplateThumbnail(DbTemplate template, Uri uri)
        {
            _template = template;
            _uri = uri;
        }

        /// <summary>
        /// The result does not depend on longEdge; it is whatever RetrieveImage returns for _uri.
        /// </summary>
        public override ImageSource GetThumbnail(int longEdge)
        {
            return RetrieveImage(_uri);
        }

        /// <summary>
        /// Runs synchronously, so the callback fires on the calling thread before this method
        /// returns.
        /// </summary>
        public override void GetThumbnailAsync(int longEdge, Action<ImageSource> callback)
        {
            callback(GetThumbnail(longEdge));
        }

        public Visual GetVisual()
        {
            Viewbox content = new Viewbox();

            int group = 0;
            var zones = _template.PaperKind.GetZones(_template.IsLandscape ? PaperOrientation.Landscape : PaperOrientation.Portrait, false);

            // group stays 0, so the first zone is always the primary page and the later Front/Back
            // choice always picks Front.
            DbZone zone = zones[group];
            // A greeting card means exactly three zones, each of which has folds.
            bool isGreetingCard = zones.Count == 3 && zones[1].HasFolds && zones[0].HasFolds && zones[2].HasFolds;

            // figure out zoom level
            Size clientSize = zone.Size;
            clientSize.Width -= (zone.Bleed.Left + zone.Bleed.Right);
            clientSize.Height -= (zone.Bleed.Top + zone.Bleed.Bottom);

            double xZoomLevel = 150.0 / clientSize.Width;
            double yZoomLevel = 150.0 / clientSize.Height;
            // Bleed is removed first so that only the trimmed area is fitted. Example: a 600x400
            // zone with 10 of bleed on each side gives 580x380; 150/580 ≈ 0.259 and 150/380 ≈
            // 0.395, so the smaller factor wins and the result is about 150x98.
            double zoomLevel = Math.Min(xZoomLevel, yZoomLevel);

            clientSize.Width *= zoomLevel;
            clientSize.Height *= zoomLevel;

            if (isGreetingCard)
            {
                ImageSource image = GetThumbnail(240);

                if (_template.IsLandscape)
                {
                    // Landscape cards use the top-folded preview and portrait cards the
                    // side-folded one; the numeric arguments are passed unchanged to
                    // ModelPreviewer.
                    Canvas page1 = ModelPreviewer.GetTopFoldedGreetingCard(PreviewSide.Front, clientSize, image,
                        -8.0, -5, 6.0, -45, 0.3);
                    content.Child = page1;
                }
                else
                {
                    Canvas page1 = ModelPreviewer.GetSideFoldedGreetingCard(PreviewSide.Front, clientSize, image,
                        -8.0, -24, -45, 0.8, 0.3);
                    content.Child = page1;
                }
            }
            else
            {
                Panel page = null;

                // Eventually we might find a reverse page to display
                DbZone reverseZone = null;

                if (zones.Count > 1)
                {
                    // Takes the first reverse-side zone other than the primary one; the Count
                    // check skips single-zone templates.
                    foreach (DbZone z in zones)
                    {
                        if (z != zone && z.Side == ZoneSide.Reverse)
                        {
                            reverseZone = z;
                            break;
                        }
                    }
                }

                // Display 2 zones or 1 zone?
                if (reverseZone != null && !reverseZone.Size.IsClose(zone.Size))
                {
                    ImageSource reverseImage = GetThumbnail(240);

                    clientSize = zone.Size;
                    Size reverseClientSize = reverseZone.Size;

                    clientSize.Width -= (zone.Bleed.Left + zone.Bleed.Right);
                    clientSize.Height -= (zone.Bleed.Top + zone.Bleed.Bottom);
                    reverseClientSize.Width -= (reverseZone.Bleed.Left + reverseZone.Bleed.Right);
                    reverseClientSize.Height -= (reverseZone.Bleed.Top + reverseZone.Bleed.Bottom);

                    // Width must fit the wider of the two cards, while height must fit both
                    // heights added together. Example: a 300x200 front and a 200x100 reverse with
                    // no bleed give 150/300 = 0.5 both ways, so the cards become 150x100 and
                    // 100x50.
                    xZoomLevel = 150.0 / Math.Max(clientSize.Width,
                        reverseClientSize.Width);
                    yZoomLevel = 150.0 / (clientSize.Height + reverseClientSize.Height);
                    zoomLevel = Math.Min(xZoomLevel, yZoomLevel);

                    clientSize.Width *= zoomLevel;
                    clientSize.Height *= zoomLevel;
                    reverseClientSize.Width *= zoomLevel;
                    reverseClientSize.Height *= zoomLevel;

                    page = ModelPreviewer.GetBlankCards(
                        clientSize, zone.CropMask, reverseClientSize, reverseZone.CropMask, 
                        reverseImage, null, -8.0, -45, 0.3);
                }
                else
                {
                    // This path paints with _imageBrush rather than an ImageSource, so the card
                    // shows the image only once Load has run.
                    page = ModelPreviewer.GetBlankCard(group == 0 ? PreviewSide.Front : PreviewSide.Back,
                        clientSize, _imageBrush, zone.CropMask, -8.0, -45, 0.3);
                }

                content.Child = page;
            }

            // Queued after the visual is built; the brush inside the visual is filled when Load
            // runs.
            s_loader.AddWorkItem(this);
            return content;
        }

        /// <summary>
        /// Builds a canvas of the scaled size. It clips the canvas to the zone's crop mask and
        /// draws dashed fold lines, all in bleed-free coordinates scaled by scaleFactor.
        /// </summary>
        private Canvas CreatePage(DbZone zone, Size size, double scaleFactor)
        {
            Canvas canvas = new Canvas() { Width = size.Width, Height = size.Height };

            Geometry geometry = PathGeometryHelper.CloneGeometry(zone.CropMask);

            if (geometry != null)
            {
                // We also have to zoom in the geometry data
                Matrix transform = geometry.Transform.Value;
                // Matrix.Translate and Scale each append, so points are first shifted to remove
                // the bleed and then scaled, which matches how the fold positions below are
                // computed.
                transform.Translate(-zone.Bleed.Left, -zone.Bleed.Top);
                transform.Scale(scaleFactor, scaleFactor);
                geometry.Transform = new MatrixTransform() { Matrix = transform };

                // Let's clip
                canvas.Clip = geometry;
            }

            // Fold positions are measured in the zone's full coordinates including bleed, so the
            // top bleed is subtracted before scaling; vertical folds below do the same with the
            // left bleed.
            foreach (double doubleValue in zone.HorizontalFolds)
            {
                double actualPosition = doubleValue;
                double position = actualPosition - zone.Bleed.Top;

                DoubleCollection dashArray = new DoubleCollection();

                dashArray.Add(2);
                dashArray.Add(2);

                Line line = new Line()
                {
                    StrokeThickness = 1,
                    Stroke = new SolidColorBrush(Color.FromArgb(192, 0, 128, 0)),
                    StrokeDashArray = dashArray
                };

                line.X1 = 0;
                line.X2 = size.Width - 1;
                line.Y1 = line.Y2 = position * scaleFactor;

                // The half-unit offset centres the 1-unit stroke on whole pixels instead of
                // letting it straddle two.
                Canvas.SetLeft(line, 0.5);
                Canvas.SetTop(line, 0.5);
                canvas.Children.Add(line);
            }

            foreach (double doubleValue in zone.VerticalFolds)
            {
                double actualPosition = doubleValue;
                double position = actualPosition - zone.Bleed.Left;

                DoubleCollection dashArray = new DoubleCollection();

                dashArray.Add(2);
                dashArray.Add(2);

                Line line = new Line()
                {
                    StrokeThickness = 1,
                    Stroke = new SolidColorBrush(Color.FromArgb(192, 0, 128, 0)),
                    StrokeDashArray = dashArray
                };

                line.Y1 = 0;
                line.Y2 = size.Height - 1;
                line.X1 = line.X2 = position * scaleFactor;

                Canvas.SetLeft(line, 0.5);
                Canvas.SetTop(line, 0.5);
                canvas.Children.Add(line);
            }

            return canvas;
        }

        private delegate void NoArgumentDelegate();

        public void Load(object o)
        {
            byte[] bytes = null;

            try
            {
                // Removing the content host prefix, as RetrieveImage does, turns the URI into the
                // entry path inside the data archive. Any failure here leaves bytes null, and the
                // code then falls back to other sources.
                string path = _uri.ToString().Replace(UriRoot, "");
                bytes = ZipHelper.GetInstance(ZipHelper.DataFileName).GetBytes(path);
            }
            catch (Exception) { }

            // ImageBrush is a DispatcherObject created on the UI thread, so its ImageSource must
            // be set there. Invoke blocks the caller until the assignment is done.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new NoArgumentDelegate(delegate
            {
                // Sources are tried in order: the packed archive, then the AldeTro/Data folder
                // under the application base directory, then the original URI itself.
                if (bytes != null)
                {
                    _imageBrush.ImageSource = (BitmapImage)BitmapHelper.GetImageFromBytes(bytes);
                }
                else
                {
                    String localUri = _uri.ToString().Replace(UriRoot, "");
                    String localPath = AppDomain.CurrentDomain.BaseDirectory + "AldeTro/Data/" + localUri;

                    if (File.Exists(localPath))
                    {
                        // Loads from the file found under the application's base folder when the
                        // archive had no entry for this path.
                        Uri uri = new Uri(localPath, UriKind.RelativeOrAbsolute);
                        _imageBrush.ImageSource = new BitmapImage(uri);
                    }
                    else
                    {
                        // Last resort: the original URI, unchanged.
                        _imageBrush.ImageSource = new BitmapImage(_uri);
                    }
                }
            }));
        }
    }
}
