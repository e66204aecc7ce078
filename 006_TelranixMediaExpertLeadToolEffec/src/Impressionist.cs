namespace Telranix.MediaExpert.LeadToolEffects {
    #region USINGS

    using System.Windows;
    using Telranix.MediaExpert.Editor;
    using Telranix.MediaExpert.Editor.Helpers;
    using Telranix.MediaExpert.Editor.PropertySystem;
    using Telranix.MediaExpert.LeadToolEffects.Properties;
    using Leadtools.ImageProcessing.SpecialEffects;

    #endregion

    /// <summary>
    ///   A lead tool effect for media expert which apply a impressionist graphical style onto assets
    /// </summary>
    public sealed class Impressionist : LeadToolEffect {
        #region STATIC VARIABLES

        /// <summary>
        ///   Identifies the <see cref="Dimension" /> dependency property
        /// </summary>
        public static readonly DependencyProperty DimensionProperty =
            DependencyProperty.Register("Dimension",
                                        typeof (double),
                                        typeof (Impressionist),
                                        new UIPropertyMetadata(20.0));

        #endregion

        #region CTORS

        /// <summary>
        ///   Instanciates a new <see cref="Impressionist" /> object
        /// </summary>
        public Impressionist() {
            DisplayInfo.SetDisplayName(this, Resources.ImpressionistDisplayName);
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
            // Create the Impressionist command that we want to run.
            var impressionistCommand = new ImpressionistCommand {
                HorizontalDimension = (int) Dimension,
                VerticalDimension = (int) Dimension
            };

            // One Dimension drives both axes, so the brush is always square. The value is
            // truncated and read when the effect is applied; for example, 20.7 gives 20 by 20.
            image.QueueCommand(impressionistCommand);
        }

        #endregion

        #region PROPERTIES

        /// <summary>
        ///   Gets or sets the shape of the image brush
        /// </summary>
        [PropertyEntry(DisplayNameKey = "Dimension", TemplateKey = "1To100IntTemplate")]
        public double Dimension {
            // The value is only cast to an integer where it is used. A fraction set here therefore
            // has no effect beyond its integer part.
            get { return (double) GetValue(DimensionProperty); }
            set { SetValue(DimensionProperty, value); }
        }

        #endregion
    }
}
