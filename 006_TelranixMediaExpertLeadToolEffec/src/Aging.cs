/*
 * Gives an image an old-photograph look by queuing a fixed chain of steps in order: a color
 * conversion chosen by era type, an intensity change driven by fade details, added dust and pits,
 * and a Gaussian blur. The sepia variant reads three gray factors from instance fields.
 * HandleSepiaColorChanged derives those factors from the sepia color by remapping its hue and
 * saturation, rebuilding an RGB color and measuring each channel against its luminance.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;
using Telranix.MediaExpert.Editor;
using Telranix.MediaExpert.Editor.Controls;
using Telranix.MediaExpert.Editor.Helpers;
using Telranix.MediaExpert.Editor.PropertySystem;
using Telranix.MediaExpert.LeadToolEffects.Properties;
using Leadtools.ImageProcessing.Color;
using Leadtools.ImageProcessing.Effects;
using Leadtools.ImageProcessing.SpecialEffects;
using Colors = Leadtools.Windows.Media.Colors;

namespace Telranix.MediaExpert.LeadToolEffects
{
    [PropertyEditor("EffectEditorWpf.popup.xml", "Aging.popup.xml")]
    [PropertyEditorTranslation(typeof(Resources), typeof(PropertyEditorResourcesKeys))]
    [AxDisplayName(Category = "Effect", ResourceKey = "AgingDisplayName")]
    [DisplayName("Aging")]
    public sealed class Aging : LeadToolEffect
    {
        public Aging()
        {
            DisplayInfo.SetDisplayName(this, Resources.AgingDisplayName);
            // Passes the current SepiaColor as the new value; the handler reads only NewValue, so
            // the null old value has no effect.
            HandleSepiaColorChanged(this, new DependencyPropertyChangedEventArgs(SepiaColorProperty, null, SepiaColor));
        }

        protected override void OnApplyEffect(LeadToolImage image)
        {
            // EraType is a double truncated to int: 0 tints gray toward the sepia color, 1 makes
            // plain grayscale, and 2 rebalances channels by RedTint. Any other value, such as 3 or
            // -1, skips the color step and only the later steps run.
            switch ((int)EraType)
            {
                // The weights 300, 590 and 110 match the 0.3, 0.59 and 0.11 luminance weights in
                // HandleSepiaColorChanged, scaled by 1000. The initializer runs after the
                // constructor, so the computed gray factors replace the last three constructor
                // arguments.
                case 0:
                    // Gray factors come from SepiaColor through HandleSepiaColorChanged. The
                    // constructor computes them for the default color.
                    ConvertToColoredGrayCommand command = new ConvertToColoredGrayCommand(300, 590, 110, 132, -12, -296)
                    {
                        RedGrayFactor = _sepiaRedGrayFactor,
                        GreenGrayFactor = _sepiaGreenGrayFactor,
                        BlueGrayFactor = _sepiaBlueGrayFactor
                    };

                    image.QueueCommand(command);
                    break;
                case 1:
                    GrayScaleExtendedCommand gsCommand = new GrayScaleExtendedCommand(300, 590, 110);
                    image.QueueCommand(gsCommand);
                    break;
                case 2:
                    // Red keeps factor 1.0, while green and blue are each scaled by RedTint/100 in
                    // their own channel. With the default of 80 both become 0.8, so red dominates.
                    BalanceColorsCommand balaCommand = new BalanceColorsCommand
                    {
                        RedFactor = new BalanceColorCommandFactor(1.0,0,0),
                        GreenFactor = new BalanceColorCommandFactor(0, RedTint / 100.0, 0),
                        BlueFactor = new BalanceColorCommandFactor(0, 0, RedTint / 100.0),
                    };
                    image.QueueCommand(balaCommand);
                    break;
            }

            // Runs for every era type, including unmatched ones; FadeDetails is truncated to int
            // and passed as the third argument with the first two at 0.
            ContrastBrightnessIntensityCommand contrastCommand = 
                new ContrastBrightnessIntensityCommand(0, 0, (int)FadeDetails);
            image.QueueCommand(contrastCommand);

            // Dust is split in two: dust density takes up to 3 and anything above 3 becomes pit
            // density. The default of 2 gives dust 2 and pits 0; a value of 5 gives dust 3 and
            // pits 2.
            AgingCommand agingCommand = new AgingCommand()
            {
                PitsDensity = (int)Math.Max(0, Dust - 3),
                DustDensity = (int) Math.Min(3, Dust),
                Flags =
                    AgingCommandFlags.AddDust |
                    AgingCommandFlags.AddPits |
                    AgingCommandFlags.SelectAddedPits,
                MaximumPitSize = 5
            };
            image.QueueCommand(agingCommand);

            // A fixed blur of 3 runs last, softening the added dust and pits along with the image.
            GaussianCommand gaussianCommand = new GaussianCommand(3);
            image.QueueCommand(gaussianCommand);
           
        }

        public static readonly DependencyProperty DustProperty =
                DependencyProperty.Register("Dust", typeof(double), typeof(Aging),
                        new UIPropertyMetadata((double)2));

        public static readonly DependencyProperty EraTypeProperty =
                DependencyProperty.Register("EraType", typeof(double), typeof(Aging),
                        new UIPropertyMetadata((double)0));

        public static readonly DependencyProperty FadeDetailsProperty =
                DependencyProperty.Register("FadeDetails", typeof(double), typeof(Aging),
                        new UIPropertyMetadata((double)0));

        public static readonly DependencyProperty RedTintProperty =
                DependencyProperty.Register("RedTint", typeof(double), typeof(Aging),
                        new UIPropertyMetadata(80.0));

        /// <summary>
        /// The callback runs only when the color changes, so the constructor computes the gray factors for the default.
        /// </summary>
        public static readonly DependencyProperty SepiaColorProperty =
                DependencyProperty.Register("SepiaColor", typeof(System.Windows.Media.Color), typeof(Aging), 
                new UIPropertyMetadata(System.Windows.Media.Color.FromArgb(255, 208, 187, 147), HandleSepiaColorChanged));

        /// <summary>
        /// Gray factors already scaled by 1000 for the colored-gray command; only
        /// HandleSepiaColorChanged writes them and only OnApplyEffect reads them.
        /// </summary>
        private int _sepiaRedGrayFactor;
        private int _sepiaGreenGrayFactor;
        private int _sepiaBlueGrayFactor;

        public double Dust
        {
            get { return (double)GetValue(DustProperty); }
            set { SetValue(DustProperty, value); }
        }

        [PropertyEntry(DisplayNameKey = "EraTypeDisplayName", TemplateKey = "EraTypeTemplate")]
        public double EraType
        {
            get { return (double)GetValue(EraTypeProperty); }
            set { SetValue(EraTypeProperty, value); }
        }

        [PropertyEntry(DisplayNameKey = "FadeDetailsDisplayName", TemplateKey = "1000To1000IntTemplate")]
        public double FadeDetails
        {
            get { return (double)GetValue(FadeDetailsProperty); }
            set { SetValue(FadeDetailsProperty, value); }
        }

        public double RedTint
        {
            get { return (double)GetValue(RedTintProperty); }
            set { SetValue(RedTintProperty, value); }
        }

        [PropertyEntry(DisplayNameKey = "SepiaColorDisplayName", TemplateKey = "SepiaColorTemplate")]
        public System.Windows.Media.Color SepiaColor
        {
            get
            {
                return (System.Windows.Media.Color)GetValue(SepiaColorProperty);
            }
            set { SetValue(SepiaColorProperty, value); }
        }

        [SuppressMessage("Microsoft.Usage", "CA2208:InstantiateArgumentExceptionsCorrectly")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "public method.")]
        private static void HandleSepiaColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Debug.Assert(d is Aging);
            Aging effect = (Aging)d;

            // Retrieve color and convert to HSB.
            System.Windows.Media.Color color = (System.Windows.Media.Color)e.NewValue;
            ScRgbColor scRgbColor = new ScRgbColor(color);
            HsbColor hsbColor = new HsbColor(scRgbColor);
            
            // Hue becomes 25 + 29 × hue. Saturation is mapped linearly, so 0 gives 0.08 and 1
            // gives 0.68. Brightness is then fixed at 0.83, so the chosen color's brightness has
            // no effect on the factors.
            double hue = hsbColor.Hue;
            double saturation = hsbColor.Saturation;

            // Fix limits
            hue = 25 + (29.0 * (hue));
            saturation = 0.08 + ((0.68 - 0.08) * saturation);

            System.Drawing.Color convertedColor = Colors.ConvertHsvToRgb(hue, saturation, 0.83f);
            
            // Compute percentage of luminance.
            double gray = ((0.3 * convertedColor.R) + (0.59 * convertedColor.G) + (0.11 * convertedColor.B));
            // Each factor is the channel's offset from the weighted luminance, relative to it. For
            // example, R=200, G=150, B=100 gives gray 159.5, so red is about 0.254, green about
            // -0.060 and blue about -0.373.
            double grayFactorRed = ((convertedColor.R) - gray) / gray;
            double grayFactorGreen = ((convertedColor.G) - gray) / gray;
            double grayFactorBlue = ((convertedColor.B) - gray) / gray;

            // Leadtools gray factors are integers scaled by 1000.
            effect._sepiaRedGrayFactor = (int) (grayFactorRed * 1000.0);
            // The example factors become 253, -59 and -373, because the int cast truncates toward
            // zero.
            effect._sepiaGreenGrayFactor = (int) (grayFactorGreen * 1000.0);
            effect._sepiaBlueGrayFactor = (int) (grayFactorBlue * 1000.0);
        }
    }
}
