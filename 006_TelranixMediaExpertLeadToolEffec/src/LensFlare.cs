namespace Telranix.MediaExpert.LeadToolEffects {
    #region USINGS

    using System;
    using System.Windows;
    using System.Windows.Media;
    using Telranix.MediaExpert.Editor;
    using Telranix.MediaExpert.Editor.Helpers;
    using Telranix.MediaExpert.Editor.PropertySystem;
    using Telranix.MediaExpert.LeadToolEffects.Properties;
    using Leadtools;
    using Leadtools.ImageProcessing.SpecialEffects;
    using Point = System.Drawing.Point;

    #endregion

    /// <summary>
    ///   A lead tool effect for media expert which apply a lens flare graphical style onto assets
    /// </summary>
    public sealed class LensFlare : LeadToolEffect {
        #region STATIC VARIABLES

        /// <summary>
        ///   Identifies the <see cref="Brightness" /> dependency property
        /// </summary>
        public static readonly DependencyProperty BrightnessProperty =
            DependencyProperty.Register("Brightness",
                                        typeof (double),
                                        typeof (LensFlare),
                                        new UIPropertyMetadata(100.0));

        /// <summary>
        ///   Identifies the <see cref="Center" /> dependency property
        /// </summary>
        public static readonly DependencyProperty CenterProperty =
            DependencyProperty.Register("Center",
                                        typeof (System.Windows.Point),
                                        typeof (LensFlare),
                                        new UIPropertyMetadata(new System.Windows.Point(10, 10)));

        /// <summary>
        ///   Identifies the <see cref="Color" /> dependency property
        /// </summary>
        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register("Color",
                                        typeof (Color),
                                        typeof (LensFlare),
                                        new UIPropertyMetadata(Color.FromRgb(255, 255, 255)));

        /// <summary>
        ///   Identifies the <see cref="LensType" /> dependency property
        /// </summary>
        public static readonly DependencyProperty LensTypeProperty =
            DependencyProperty.Register("LensType",
                                        typeof (double),
                                        typeof (LensFlare),
                                        new UIPropertyMetadata(0.0));

        #endregion

        #region CTORS

        /// <summary>
        ///   Instanciates a new <see cref="LensFlare" /> object
        /// </summary>
        public LensFlare() {
            DisplayInfo.SetDisplayName(this, Resources.LensFlareDisplayName);

            //Adding the adorners
            AdornerBindingSet bindings = AdornerBinding.GetBindings(this);
            // Attaches the center-point adorner to this effect by its name.
            bindings.Add(new AdornerBinding("LensFlareCenterPointAdorner"));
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
            // Create the Lense Flare command that we want to run.
            System.Windows.Point c = Center;
            // The center is copied now in pixel units, so a later move does not change a queued
            // command. The default center is (10, 10).
            double x = c.X;
            double y = c.Y;

            // Brightness is truncated, and the color keeps its alpha channel.
            var flareCommand =
                new LensFlareCommand {
                    Brightness = (int) Brightness,
                    Color = new RasterColor(Color.A, Color.R, Color.G, Color.B)
                };

            // LensType is a double compared exactly with 0, 1 and 2. Any other value, such as 0.5,
            // sets no type and leaves the command's own default.
            if (LensType == 0) {
                flareCommand.Type = LensFlareCommandType.Lens100Mm;
            }

            if (LensType == 1) {
                flareCommand.Type = LensFlareCommandType.LensZoom;
            }

            if (LensType == 2) {
                flareCommand.Type = LensFlareCommandType.Movie;
            }

            // The center is clamped to the last pixel, since the size is known only when the queue
            // runs. For example, x = 500 on a 400-wide image gives 399; the cast drops fractions,
            // so 12.8 gives 12.
            image.QueueCommand(img => {
                                   flareCommand.CenterPoint = new Point((int) Math.Min(img.Width - 1, x),
                                                                        (int) Math.Min(img.Height - 1, y));

                                   return flareCommand;
                               });
        }

        #endregion

        #region PROPERTIES

        /// <summary>
        ///   Gets or sets the brightness applied to the image
        /// </summary>
        [PropertyEntry(DisplayNameKey = "Brightness", TemplateKey = "1To300IntTemplate")]
        public double Brightness {
            get { return (double) GetValue(BrightnessProperty); }
            set { SetValue(BrightnessProperty, value); }
        }

        /// <summary>
        ///   Gets or sets the center applied to the image
        /// </summary>
        public System.Windows.Point Center {
            get { return (System.Windows.Point) GetValue(CenterProperty); }
            set { SetValue(CenterProperty, value); }
        }

        /// <summary>
        ///   Gets or sets the color applied to the image
        /// </summary>
        public Color Color {
            get { return (Color) GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        /// <summary>
        ///   Gets or sets the lens type applied to the image
        /// </summary>
        [PropertyEntry(DisplayNameKey = "LensTypeDisplayName", TemplateKey = "LensTypeTemplate")]
        public double LensType {
            get { return (double) GetValue(LensTypeProperty); }
            set { SetValue(LensTypeProperty, value); }
        }

        #endregion
    }
}
