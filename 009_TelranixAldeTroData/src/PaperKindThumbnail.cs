/*
 * Builds a WPF preview of a paper kind in one orientation. GetVisual reads the template's zones
 * and scales the first zone's trimmed size to fit a 150-unit box. It then picks a ModelPreviewer
 * model: a folded greeting card when there are three zones that all have folds, two blank cards
 * when a second front-and-back zone differs in size, or otherwise one blank card. CreatePage draws
 * each zone's crop-mask clip and dashed fold lines on a canvas, which is inserted at index 1 of a
 * Grid inside that model. The result is wrapped in a Viewbox so it scales to its container.
 */
using System;
using System.Linq;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Telranix.Core;
using Telranix.AldeTro.Data.Papers;
using _3DTools;

namespace Telranix.AldeTro.Data
{
    /// <summary>
    /// Creates thumbnails for papers.
    /// </summary>
    public class PaperKindThumbnail : FileSystemThumbnail
    {
        /// <summary>
        /// Paper kind whose zones are previewed; the public constructor wraps a PaperKind, while
        /// the internal one takes an existing DbPaperKind as is.
        /// </summary>
        DbPaperKind _template;
        /// <summary>
        /// Chooses whether zones are requested in landscape or portrait orientation, and which
        /// greeting-card fold model is used.
        /// </summary>
        bool _landscape;

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public PaperKindThumbnail(PaperKind template, bool landscape)
        {
            _template = new DbPaperKind(template, false);
            _landscape = landscape;
        }

        internal PaperKindThumbnail(DbPaperKind paperKind, bool landscape)
        {
            _template = paperKind;
            _landscape = landscape;
        }

        /// <summary>
        /// Computes and returns the thumbnail.
        /// </summary>
        public override ImageSource GetThumbnail(int longEdge)
        {
            return null;
        }

        /// <summary>
        /// Runs synchronously: the callback is invoked on the calling thread before this method
        /// returns.
        /// </summary>
        public override void GetThumbnailAsync(int longEdge, Action<ImageSource> callback)
        {
            callback(GetThumbnail(longEdge));
        }

        /// <summary>
        /// Builds one page overlay of the given scaled size, where s converts zone units to preview
        /// units.
        /// </summary>
        Canvas CreatePage(DbZone zone, Size size, double s)
        {
            var c = new Canvas() { Width = size.Width, Height = size.Height };
            var mask = PathGeometryHelper.CloneGeometry(zone.CropMask);

            if (mask != null)
            {
                // Translate then Scale appends to the mask's existing transform, so the bleed
                // offset is removed in zone units before scaling, which lines the mask up with the
                // trimmed canvas.
                var mtx = mask.Transform.Value;
                mtx.Translate(-zone.Bleed.Left, -zone.Bleed.Top);
                mtx.Scale(s, s);
                mask.Transform = new MatrixTransform() { Matrix = mtx };
                c.Clip = mask;
            }

            foreach (double v in zone.HorizontalFolds)
            {
                // Fold positions are in untrimmed zone coordinates; for example, a fold at 105
                // with a top bleed of 5 and s = 0.5 lands at y = 50.
                double v2 = v - zone.Bleed.Top;
                var pattern = new DoubleCollection();
                pattern.Add(2);
                pattern.Add(2);
                var l = new Line() { StrokeThickness = 1, Stroke = new SolidColorBrush(Color.FromArgb(192, 0, 128, 0)), StrokeDashArray = pattern };
                l.X1 = 0;
                l.X2 = size.Width - 1;
                l.Y1 = l.Y2 = v2 * s;
                // The half-unit offset centres each 1-unit stroke on a pixel row, and the end at
                // size - 1 keeps the line inside the canvas.
                Canvas.SetLeft(l, 0.5);
                Canvas.SetTop(l, 0.5);
                c.Children.Add(l);
            }

            foreach (double t in zone.VerticalFolds)
            {
                double t2 = t - zone.Bleed.Left;
                var pattern = new DoubleCollection();
                pattern.Add(2);
                pattern.Add(2);
                var l = new Line() { StrokeThickness = 1, Stroke = new SolidColorBrush(Color.FromArgb(192, 0, 128, 0)), StrokeDashArray = pattern };
                l.Y1 = 0;
                l.Y2 = size.Height - 1;
                l.X1 = l.X2 = t2 * s;
                Canvas.SetLeft(l, 0.5);
                Canvas.SetTop(l, 0.5);
                c.Children.Add(l);
            }
            return c;
        }

        public Visual GetVisual()
        {

            int s = 0;

            // Requires at least one zone, since the first is read unconditionally and serves as
            // the main page.
            var zs = _template.GetZones(_landscape ? PaperOrientation.Landscape : PaperOrientation.Portrait, false);
            var z0 = zs[0];

            Size size = z0.Size;

            size.Width -= z0.Bleed.Left + z0.Bleed.Right;
            size.Height -= z0.Bleed.Top + z0.Bleed.Bottom;

            // Fits the trimmed page into 150 units on its longer side; for example, 300x200 gives
            // factors 0.5 and 0.75, so zF = 0.5 and the result is 150x100.
            double Zoom = 150 / size.Width;
            double Zoom2 = 150 / size.Height;
            double zF = Math.Min(Zoom, Zoom2);

            size.Width *= zF;
            size.Height *= zF;

            bool IsGreetingCard = zs.Count == 3 && zs[1].HasFolds && zs[0].HasFolds && zs[2].HasFolds;

            if (IsGreetingCard)
            {
                if (_landscape)
                {
                    var backGroundCanvas0Bis = new Viewbox();
                    var backGroundCanvas0 = ModelPreviewer.GetTopFoldedGreetingCard(PreviewSide.Front, size, null,-8,-5,6, -45, 0.3);
                    backGroundCanvas0Bis.Child = backGroundCanvas0;
                    (backGroundCanvas0.Children[3] as Grid).Children.Insert(1, CreatePage(z0, size, zF));
                    return backGroundCanvas0Bis;
                }
                else
                {
                    var backGroundCanvas0Bis2 = new Viewbox();

                    var backGroundCanvas0 = ModelPreviewer.GetSideFoldedGreetingCard(PreviewSide.Front, size, null,-8,-24, -45, 0.8, 0.3);
                    backGroundCanvas0Bis2.Child = backGroundCanvas0;
                        (backGroundCanvas0.Children[2] as Grid).Children.Insert(1, CreatePage(z0, size, zF));
                    return backGroundCanvas0Bis2;
                }

            }
            else
            {
                Panel parent = null;
                DbZone z1 = null;
                // Looks for the first zone other than the main one whose side is FrontAndBack, and
                // only when there is more than one zone.
                if (zs.Count > 1)
                    foreach (var z in zs)
                        if (z != z0 && z.Side == Telranix.AldeTro.Data.Papers.PaperSide.FrontAndBack)
                        {
                            z1 = z;
                            break;
                        }

                System.Windows.Media.ImageSource image = null;

                // Zones of nearly equal size fall through to the single-card preview.
                if (z1 != null && !z0.Size.IsClose(z1.Size))
                {
                    size = z0.Size;
                    Size w = z1.Size;
                    size.Width -= z0.Bleed.Left + z0.Bleed.Right;
                    size.Height -= z0.Bleed.Top + z0.Bleed.Bottom;
                    w.Width -= z1.Bleed.Left + z1.Bleed.Right;
                    w.Height -= z1.Bleed.Top + z1.Bleed.Bottom;

                    // Both cards share one factor: it is bounded by the wider card and by the two
                    // heights summed. For example, 100x100 and 200x50 give min(150/200, 150/150) =
                    // 0.75.
                    zF = 150 / Math.Max(size.Width, w.Width);
                    zF = Math.Min(zF, 150 / (size.Height + w.Height));
                    size.Width *= zF;
                    size.Height *= zF;
                    w.Width *= zF;
                    w.Height *= zF;

                    parent = ModelPreviewer.GetBlankCards(size, z0.CropMask, w, z1.CropMask, image, image, -8, -45, 0.3);
                    (parent.Children[1] as Grid).Children.Insert(1, CreatePage(z0, size, zF));
                    (parent.Children[3] as Grid).Children.Insert(1, CreatePage(z1, w, zF));
                }
                else
                {
                    parent = ModelPreviewer.GetBlankCard((s == 0) ? PreviewSide.Front : PreviewSide.Back, size, null, z0.CropMask, -8, -45, 0.3);
                    (parent.Children[1] as Grid).Children.Insert(1, CreatePage(z0, size, zF));
                }

                return new Viewbox()
                {
                    Child = parent,
                };
            }
        }
    }
}
