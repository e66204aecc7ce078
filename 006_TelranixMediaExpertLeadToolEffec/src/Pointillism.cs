namespace Telranix.MediaExpert.LeadToolEffects {
    #region USINGS

    using System.Windows;
    using System.Windows.Media;
    using Telranix.MediaExpert.Editor;
    using Telranix.MediaExpert.Editor.Helpers;
    using Telranix.MediaExpert.Editor.PropertySystem;
    using Telranix.MediaExpert.LeadToolEffects.Properties;
    using Leadtools;
    using Leadtools.ImageProcessing.SpecialEffects;

    #endregion

    /// <summary>
    ///   A lead tool effect for media expert which apply a pointillism graphical style onto assets
    /// </summary>
    public sealed class Pointillism : LeadToolEffect {
        #region STATIC VARIABLES

        /// <summary>
        ///   Identifies the <see cref="Color" /> dependency property
        /// </summary>
        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register("Color",
                                        typeof (Color),
                                        typeof (Pointillism),
                                        new UIPropertyMetadata(Color.FromRgb(255, 255, 255)));

        /// <summary>
        ///   Identifies the <see cref="Size" /> dependency property
        /// </summary>
        public static readonly DependencyProperty SizeProperty =
            DependencyProperty.Register("Size",
                                        typeof (double),
                                        typeof (Pointillism),
                                        new UIPropertyMetadata(20.0));

        #endregion

        #region CTORS

        /// <summary>
        ///   Instanciates a new <see cref="Pointillism" /> object
        /// </summary>
        public Pointillism() {
            DisplayInfo.SetDisplayName(this, Resources.PointillismDisplayName);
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
            // Create the Ppointillism command that we want to run
            var pointillismCommand = new PointillistCommand {
                FillColor = new RasterColor(Color.A, Color.R, Color.G, Color.B),
                Size = (int) Size,
                Flags = PointillistCommandFlags.AntiAliasing |
                        PointillistCommandFlags.WrapAtEdges
            };

            // The dot color keeps its alpha channel, and the size is truncated; for example, 20.9
            // gives 20. Anti-aliasing and wrapping at the edges are always on.
            image.QueueCommand(pointillismCommand);
        }

        #endregion

        #region PROPERTIES

        /// <summary>
        ///   Gets or sets the dots color of the image
        /// </summary>
        [PropertyEntry(DisplayNameKey = "Color")]
        public Color Color {
            // The color is read when the effect is applied, so a change affects only commands
            // built afterwards.
            get { return (Color) GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        /// <summary>
        ///   Gets or sets the dots size of the image
        /// </summary>
        [PropertyEntry(DisplayNameKey = "PointillismDotsSizeDisplayName", TemplateKey = "1To100IntTemplate")]
        public double Size {
            // The value is only cast to an integer where it is used. A fraction set here therefore
            // has no effect beyond its integer part.
            get { return (double) GetValue(SizeProperty); }
            set { SetValue(SizeProperty, value); }
        }

        #endregion
    }
}
