namespace Telranix.MediaExpert.LeadToolEffects {
    #region USINGS

    using System.Drawing;
    using System.Windows;
    using Telranix.MediaExpert.Editor;
    using Telranix.MediaExpert.Editor.Controls;
    using Telranix.MediaExpert.Editor.Helpers;
    using Telranix.MediaExpert.Editor.PropertySystem;
    using Telranix.MediaExpert.LeadToolEffects.Properties;
    using Leadtools;
    using Leadtools.ImageProcessing;
    using Leadtools.ImageProcessing.Color;
    using Leadtools.ImageProcessing.Effects;
    using Leadtools.ImageProcessing.SpecialEffects;
    using Colors = Leadtools.Windows.Media.Colors;

    #endregion

    /// <summary>
    ///   A lead tool effect for media expert which apply a fire graphical style onto assets
    /// </summary>
    public sealed class Fire : LeadToolEffect {
        #region STATIC VARIABLES

        /// <summary>
        ///   Identifies the <see cref="Amplitude" /> dependency property
        /// </summary>
        public static readonly DependencyProperty AmplitudeProperty =
            DependencyProperty.Register("Amplitude",
                                        typeof (double),
                                        typeof (Fire),
                                        new UIPropertyMetadata(2.0));

        /// <summary>
        ///   Identifies the <see cref="Dimension" /> dependency property
        /// </summary>
        public static readonly DependencyProperty DimensionProperty =
            DependencyProperty.Register("Dimension",
                                        typeof (double),
                                        typeof (Fire),
                                        new UIPropertyMetadata(50.0));

        #endregion

        #region CTORS

        /// <summary>
        ///   Instanciates a new <see cref="Fire" /> object
        /// </summary>
        public Fire() {
            DisplayInfo.SetDisplayName(this, Resources.FireDisplayName);
        }

        /// <summary>
        ///   Initializes the gradient to use for the graphical rendering of the fire effect
        /// </summary>
        /// <param name="gradient">the color map</param>
        private static void CreateParameters(RasterColor[,] gradient) {
            // Fills one row of 256 gray levels for each of the three tones, so the array must be
            // at least [3, 256]. Column i is the color given to gray level i.
            for (int i = 0; i < 256; i++) {
                // Row 0 has zero saturation, so the hue is ignored and only the value counts. This
                // gives a gray ramp from black that reaches full white at level 70; for example, i
                // = 35 gives V = 0.5.
                double H = 210;
                double S = 0;
                double V;
                if (i > 70) {
                    V = 1;
                } else {
                    V = i/(double) 70;
                }

                Color c = Colors.ConvertHsvToRgb(H, S, V);
                gradient[0, i] = new RasterColor(c);

                // Row 1 is red at full value. Its saturation falls from 1 at level 0 to 0 at level
                // 150 and stays 0 above that, so red fades to white; for example, i = 75 gives S =
                // 0.5.
                H = 0;
                V = 1;
                if (i >= 150) {
                    S = 0;
                } else {
                    S = (150 - i)/(double) 150;
                }

                c = Colors.ConvertHsvToRgb(H, S, V);
                gradient[1, i] = new RasterColor(c);

                // Row 2 is yellow at full value. Dividing by 256 keeps saturation above zero even
                // at level 255, where S = 1/256; i = 128 gives S = 0.5.
                H = 60;
                V = 1;
                S = 1 - (i/(double) 256);

                c = Colors.ConvertHsvToRgb(H, S, V);
                gradient[2, i] = new RasterColor(c);
            }
        }

        #endregion

        #region METHODS

        /// <summary>
        ///   Applies the effect to a specific image.
        /// </summary>
        /// <param name="image">The image.</param>
        /// <remarks>
        ///   The results when applying an image effect are lazy.
        ///   To apply an effect, queue it to the images you want to apply the effect to using <seealso cref="LeadToolImage.QueueCommand" />.
        /// </remarks>
        protected override void OnApplyEffect(LeadToolImage image) {
            // Create the Edge Detection command that we want to run.
            var edgeDetectEffectCommand =
                new EdgeDetectEffectCommand {
                    Level = 50,
                    Threshold = 0,
                    Type = EdgeDetectEffectCommandType.Convolution
                };

            // Create the Wind command that we want to run.
            var windCommand =
                new WindCommand {
                    Angle = 90*100,
                    Dimension = (int) Dimension,
                    Opacity = 10
                };

            // Create the Wave command that we want to run.
            var waveCommand =
                new WaveCommand {
                    Amplitude = (int) Amplitude,
                    WaveLength = 6,
                    Angle = 0,
                    HorizontalFactor = 100,
                    VerticalFactor = 20,
                    FillColor = new RasterColor(0, 0, 0),
                    Flags = WaveCommandFlags.None
                };

            // Create the Gaussian Blur command that we want to run.
            var gaussianCommand =
                new GaussianCommand {
                    Radius = 20
                };


            // Create the Gray Scale command that we want to run.
            var grayScaleCommand =
                new GrayScaleExtendedCommand {
                    RedFactor = 300, // 0 .. 10,000 
                    GreenFactor = 590, // 0 .. 10,000 
                    BlueFactor = 110 // 0 .. 10,000 
                };

            // Create the Gray Scale To DuoTone command that we want to run.
            var grayScaleToMultitoneCommand =
                new GrayScaleToMultitoneCommand {
                    Type = GrayScaleToDuotoneCommandMixingType.Add,
                    Tone = GrayScaleToMultitoneCommandToneType
                                                                                .Gradient,
                    Distribution = GrayScaleToMultitoneCommandDistributionType.Cubic,
                    Gradient = new RasterColor[3, 256]
                };

            // The gradient was allocated empty above. It has to hold all three tone rows before
            // the multitone step runs.
            CreateParameters(grayScaleToMultitoneCommand.Gradient);

            Element element = DecoratedElement as Element;
            // Noise is added only for a text effect whose element wraps an OutlineText. It is
            // queued ahead of every other step, so it runs on the untouched picture.
            if (IsTextEffect && element != null && element.Child is OutlineText) {
                var noise = new AddNoiseCommand(200, RasterColorChannel.AllChannels);
                image.QueueCommand(noise);
            }

            // The order builds the flame. Edges are found, pushed upward by the wind (90 degrees,
            // given in hundredths), waved, blurred, reduced to gray and then mapped through the
            // gradient. The gray step must come before the multitone step.
            image.QueueCommand(edgeDetectEffectCommand);
            image.QueueCommand(windCommand);
            image.QueueCommand(waveCommand);
            image.QueueCommand(gaussianCommand);
            image.QueueCommand(grayScaleCommand);
            image.QueueCommand(grayScaleToMultitoneCommand);
            
            //Copying the original image
            LeadToolImage imgGray = image.Clone();

            // Create the Hue Change command that we want to run.
            var hueCommand =
                new ChangeHueCommand(-40);
            // The clone is queued after the fire steps, so the hue shift of -40 changes only the
            // copy of that result. The main image keeps its colors.
            imgGray.QueueCommand(hueCommand);

            // The copy is merged over the whole picture with maximum blending, so each channel
            // keeps the brighter of the two values. The size is read from img because it is known
            // only when the queue runs.
            image.QueueCommand(imgGray,
                               (img, gray) =>
                               new
                               CombineCommand
                                   {
                                       SourceImage = gray,
                                       DestinationRectangle = new Rectangle(0, 0, img.Width, img.Height),
                                       SourcePoint = new System.Drawing.Point(0, 0),
                                       Flags =
                                           CombineCommandFlags.WriteOpacity |
                                           CombineCommandFlags.WriteRedChannel |
                                           CombineCommandFlags.WriteGreenChannel |
                                           CombineCommandFlags.WriteBlueChannel |
                                           CombineCommandFlags.MaximumBlending
                                   }
                );
        }

        #endregion

        #region PROPERTIES

        /// <summary>
        ///   Gets or sets the amplitude applied to the fire image
        /// </summary>
        [PropertyEntry(DisplayNameKey = "FireFlameMovement", TemplateKey = "0To100IntTemplate")]
        public double Amplitude {
            // Truncated to an integer when the wave command is built; for example, 2.9 becomes 2.
            get { return (double) GetValue(AmplitudeProperty); }
            set { SetValue(AmplitudeProperty, value); }
        }

        /// <summary>
        ///   Gets or sets the dimension applied to the fire image
        /// </summary>
        [PropertyEntry(DisplayNameKey = "FireFlameSize", TemplateKey = "1To100IntTemplate")]
        public double Dimension {
            // Truncated to an integer when the wind command is built; for example, 50.6 becomes
            // 50.
            get { return (double) GetValue(DimensionProperty); }
            set { SetValue(DimensionProperty, value); }
        }

        #endregion
    }
}
