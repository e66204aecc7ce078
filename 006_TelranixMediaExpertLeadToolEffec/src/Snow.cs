/*
 * Queues six LEADTOOLS commands on the image in a fixed order: solid edge detection, wind streaks,
 * a wave distortion, a Gaussian blur, conversion to grayscale, and finally a duotone mapping.
 * Dimension and Amplitude are dependency properties with defaults 50 and 3. Each is truncated to
 * an int and feeds only the wind and wave steps. CreateParameters builds the duotone's two
 * 256-entry colour gradients and runs before that last command is queued.
 */
using System;
using System.Windows;
using System.Linq.Expressions;
using Telranix.MediaExpert.Editor;
using Telranix.MediaExpert.Editor.Helpers;
using Telranix.MediaExpert.Editor.PropertySystem;
using Leadtools;
using Leadtools.ImageProcessing;
using Leadtools.ImageProcessing.Effects;
using Leadtools.ImageProcessing.Color;
using Leadtools.ImageProcessing.SpecialEffects;
using GDI = Leadtools.Windows.Media;
using Telranix.MediaExpert.LeadToolEffects.Properties;

namespace Telranix.MediaExpert.LeadToolEffects
{
    public sealed class Snow : LeadToolEffect
    {
        #region Circular Dependecy Property
        /// <summary>
        /// Registered with a default of 50.0 and edited through the 1To100IntTemplate;
        /// OnApplyEffect truncates it to the wind command's Dimension, so 50.7 becomes 50.
        /// </summary>
        public static readonly DependencyProperty DimensionProperty =
                               DependencyProperty.Register("Dimension",
                               typeof(double), typeof(Snow), new UIPropertyMetadata(50.0));

        [PropertyEntry(DisplayNameKey = "SnowDimensionDisplayName", TemplateKey = "1To100IntTemplate")]
        public double Dimension
        {
            get { return (double)GetValue(DimensionProperty); }
            set { SetValue(DimensionProperty, value); }
        }

        /// <summary>
        /// Defaults to 3.0 and, unlike Dimension, carries no PropertyEntry attribute; its truncated
        /// value becomes the wave command's Amplitude.
        /// </summary>
        public static readonly DependencyProperty AmplitudeProperty =
                               DependencyProperty.Register("Amplitude",
                               typeof(double), typeof(Snow), new UIPropertyMetadata(3.0));
        public double Amplitude
        {
            get { return (double)GetValue(AmplitudeProperty); }
            set { SetValue(AmplitudeProperty, value); }
        }
        #endregion

        public Snow()
        {
            DisplayInfo.SetDisplayName(this, Resources.SnowDisplayName);            
        }        

        /// <summary>
        /// Fills both rows of gradient, indexed by row and grey level 0 to 255, with colours
        /// converted from HSV where great is the hue, medium the saturation in 0 to 1 and soft the
        /// value, held at 1.
        /// </summary>
        private static void CreateParameters(RasterColor[,] gradient)
        {
            double great = 180;
            double medium;
            double soft;
            string[] leafText = new string[2] { "", "" };
            for (int count = 0; count < 256; count++)
            {                
                //great
                great = 180;
                soft = 1;
                if (count <= 30 || count >= 226)
                {
                    medium = 0;
                }
                else
                {
                    // Saturation rises linearly to 1 at level 128 and falls back symmetrically;
                    // count 79 gives 1 − 49/98 = 0.5, and count 31 gives about 0.01, just above
                    // the zero band.
                    medium = 1 - Math.Abs(128 - count) / 98.0;
                }
                System.Drawing.Color color = GDI.Colors.ConvertHsvToRgb(great, medium, soft);
                gradient[0, count] = new RasterColor(color);
                leafText[0] += (int)(100 * medium) + ",";


                //circle
                great = 240;
                soft = 1;
                // The second row uses hue 240 with a trapezoid of saturation: zero outside 71 to
                // 149, rising over 71 to 100, flat at 1 for 101 to 120, then falling to 150; count
                // 85 gives 15/30 = 0.5.
                if (count <= 70 || count >= 150)
                {
                    medium = 0;
                }
                else if (count > 70 && count <= 100)
                {
                    medium = (count - 70) / 30.0;
                }
                else if (count > 100 && count <= 120)
                {
                    medium = 1;
                }
                else if (count > 120 && count <= 150)
                {
                    medium = (150 - count) / 30.0;
                }
                color = GDI.Colors.ConvertHsvToRgb(great, medium, soft);
                gradient[1, count] = new RasterColor(color);

                leafText[1] += (int)(100 * medium) + ",";
            }
        }

        protected override void OnApplyEffect(LeadToolImage image)
        {
            EdgeDetectEffectCommand command1 = new EdgeDetectEffectCommand
            {
                Level = 50,
                Threshold = 0,
                Type = EdgeDetectEffectCommandType.Solid
            };

            // Angle is in hundredths of a degree, so 27000 is 270°.
            WindCommand command2 = new WindCommand
            {
                Angle = 27000,
                Dimension = (int)Dimension,
                Opacity = 10                
            };            

            WaveCommand command3 = new WaveCommand
            {
                Amplitude = (int)Amplitude,
                WaveLength = 6,
                Angle = 0,               
                HorizontalFactor = 100,
                VerticalFactor = 20,
                FillColor = new RasterColor(0, 0, 0),
                Flags = WaveCommandFlags.None
            };         

            GaussianCommand command6 = new GaussianCommand
            {
                Radius = 20
            };

            // The weights 300, 590 and 110 sum to 1000, giving grey ≈ 0.30 R + 0.59 G + 0.11 B.
            GrayScaleExtendedCommand command4 = new GrayScaleExtendedCommand
            {
                RedFactor = 300,
                GreenFactor = 590,
                BlueFactor = 110
            };

            // Gradient holds one colour per grey level for each of the two tones, as
            // CreateParameters fills it below.
            GrayScaleToMultitoneCommand command5 = new GrayScaleToMultitoneCommand
            {
                Type = GrayScaleToDuotoneCommandMixingType.Replace,
                Tone = GrayScaleToMultitoneCommandToneType.Duotone,
                Distribution = GrayScaleToMultitoneCommandDistributionType.UserDefined,
                Gradient = new RasterColor[2, 256]
            };

            CreateParameters(command5.Gradient);

            // Queue order sets the pipeline: edges are found and smeared by wind and wave before
            // the blur, and grayscale precedes the duotone step, which works from grey levels.
            image.QueueCommand(command1);
            image.QueueCommand(command2);  
            image.QueueCommand(command3);           
            image.QueueCommand(command6);
            image.QueueCommand(command4);            
            image.QueueCommand(command5);            
        }
    }
}
