/*
 * A Leadtools cubism image effect: it copies its dependency properties into a CubismCommand and
 * queues that command on the image. OnPrepareInput may shrink the input toward 512 by 512 and
 * stores the factor in _scale. OnPrepareResult reads that factor and scales the result back by its
 * inverse, so both must run on the same instance in that order. PropertyEntry attributes expose
 * each setting to an editor with a display name key and a template key.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telranix.MediaExpert.Editor;
using Telranix.MediaExpert.Editor.Helpers;
using Telranix.MediaExpert.Editor.PropertySystem;
using Telranix.MediaExpert.LeadToolEffects.Properties;
using Leadtools.ImageProcessing.Effects;

namespace Telranix.MediaExpert.LeadToolEffects
{
    public sealed class Cubism : LeadToolEffect
    {
        public Cubism()
        {
            // The display name is taken from resources.
            DisplayInfo.SetDisplayName(this, Resources.CubismDisplayName);
        }

        protected override void OnApplyEffect(LeadToolImage image)
        {
            // The double settings are truncated by the int casts, so a Length of 100.7 is sent as
            // 100. Fill is always set, and one orientation flag and one shape flag are added next.
            var command = new CubismCommand
                          {
                              Length = (int) Length,
                              Space = (int) Space,
                              Brightness = (int) Brightness,
                              Angle = (int) Angle,
                              Flags = CubismCommandFlags.Fill
                          };

            // Only 0 means a new color per row. Any other value selects per column.
            if (Orientation == 0)
            {
                command.Flags |= CubismCommandFlags.NewColorPerRow;
            }
            else
            {
                command.Flags |= CubismCommandFlags.NewColorPerColumn;
            }

            // Only 0 means triangles. Any other value selects hexagons.
            if (Shape == 0)
            {
                command.Flags |= CubismCommandFlags.Triangles;
            }
            else
            {
                command.Flags |= CubismCommandFlags.Hexagons;
            }

            // The command is queued here, not executed.
            image.QueueCommand(command);
        }

        protected override BitmapSource OnPrepareInput(BitmapSource bitmapSource)
        {
            // Asks for the factor fitting the bitmap into 512 by 512 with Uniform stretch and
            // DownOnly direction. When both factors are 1 the input passes through untransformed.
            _scale = Helper.ComputeScaleFactor(new Size(512, 512), new Size(bitmapSource.PixelWidth, bitmapSource.PixelHeight), Stretch.Uniform, StretchDirection.DownOnly);
            if (_scale.Height != 1 || _scale.Width != 1)
            {
                bitmapSource = BitmapFrame.Create(bitmapSource);
                bitmapSource = new TransformedBitmap(bitmapSource, new ScaleTransform(_scale.Width, _scale.Height));
                // Freezing makes the bitmap read-only and usable from other threads.
                bitmapSource.Freeze();
            }
            return bitmapSource;
        }

        protected override BitmapSource OnPrepareResult(BitmapSource result)
        {
            if (_scale.Height != 1 || _scale.Width != 1)
            {
                // Inverse factors undo the shrink, so a factor of 0.5 becomes 2. The size is
                // restored up to pixel rounding.
                result = new TransformedBitmap(result, new ScaleTransform(1 / _scale.Width, 1 / _scale.Height));
                result.Freeze();
            }
            return result;
        }

        /// <summary>
        /// Written by OnPrepareInput and read by OnPrepareResult.
        /// </summary>
        private Size _scale;

        [PropertyEntry(DisplayNameKey = "Angle", TemplateKey = "InvertedAngleTemplate")]
        public double Angle
        {
            get { return (double) GetValue(AngleProperty); }
            set { SetValue(AngleProperty, value); }
        }

        [PropertyEntry(DisplayNameKey = "Brightness",TemplateKey = "-1000To1000IntTemplate")]
        public double Brightness
        {
            get { return (double) GetValue(BrightnessProperty); }
            set { SetValue(BrightnessProperty, value); }
        }

        [PropertyEntry(DisplayNameKey = "CubismLengthDisplayName", TemplateKey = "1To500IntTemplate")]
        public double Length
        {
            get { return (double) GetValue(LengthProperty); }
            set { SetValue(LengthProperty, value); }
        }

        /// <summary>
        /// Stored as double but only compared with 0.
        /// </summary>
        [PropertyEntry(DisplayNameKey = "Orientation",TemplateKey = "CubismOrientationTemplate")]
        public double Orientation
        {
            get { return (double) GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        [PropertyEntry(DisplayNameKey = "Shape", TemplateKey = "ShapesTemplate")]
        public double Shape
        {
            get { return (double) GetValue(ShapeProperty); }
            set { SetValue(ShapeProperty, value); }
        }

        [PropertyEntry(DisplayNameKey = "CubismSpacingDisplayName", TemplateKey = "1To200IntTemplate")]
        public double Space
        {
            get { return (double) GetValue(SpaceProperty); }
            set { SetValue(SpaceProperty, value); }
        }

        /// <summary>
        /// Defaults are Angle 0, Brightness 0, Length 100, Orientation 0 (per row), Shape 0
        /// (triangles) and Space 40.
        /// </summary>
        public static readonly DependencyProperty AngleProperty = DependencyProperty.Register("Angle", typeof(double), typeof(Cubism), new UIPropertyMetadata(0.0));
        public static readonly DependencyProperty BrightnessProperty = DependencyProperty.Register("Brightness", typeof(double), typeof(Cubism), new UIPropertyMetadata(0.0));
        public static readonly DependencyProperty LengthProperty = DependencyProperty.Register("Length", typeof(double), typeof(Cubism), new UIPropertyMetadata(100.0));
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(double), typeof(Cubism), new UIPropertyMetadata(0.0));
        public static readonly DependencyProperty ShapeProperty = DependencyProperty.Register("Shape", typeof(double), typeof(Cubism), new UIPropertyMetadata(0.0));
        public static readonly DependencyProperty SpaceProperty = DependencyProperty.Register("Space", typeof(double), typeof(Cubism), new UIPropertyMetadata(40.0));
    }
}
