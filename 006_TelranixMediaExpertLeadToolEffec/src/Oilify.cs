namespace Telranix.MediaExpert.LeadToolEffects {
    #region USINGS

    using System.Windows;
    using Telranix.MediaExpert.Editor;
    using Telranix.MediaExpert.Editor.Helpers;
    using Telranix.MediaExpert.Editor.PropertySystem;
    using Telranix.MediaExpert.LeadToolEffects.Properties;
    using Leadtools.ImageProcessing.Effects;

    #endregion

    /// <summary>
    ///   A lead tool effect for media expert which apply a oilify graphical style onto assets
    /// </summary>
    public sealed class Oilify : LeadToolEffect {
        #region STATIC VARIABLES

        /// <summary>
        ///   Identifies the <see cref="Dimension" /> dependency property
        /// </summary>
        public static readonly DependencyProperty DimensionProperty =
            DependencyProperty.Register("Dimension",
                                        typeof (double),
                                        typeof (Oilify),
                                        new UIPropertyMetadata(10.0));

        #endregion

        #region CTORS

        /// <summary>
        ///   Instanciates a new <see cref="Oilify" /> object
        /// </summary>
        public Oilify() {
            DisplayInfo.SetDisplayName(this, Resources.OilifyDisplayName);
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
            // Create the Oilify command that we want to run
            var oilifyCommand = new OilifyCommand {
                Dimension = (int) Dimension
            };

            // Dimension is truncated and read when the effect is applied; for example, 10.9 gives
            // 10. Later changes need the effect to be applied again.
            image.QueueCommand(oilifyCommand);
        }

        #endregion

        #region PROPERTIES

        /// <summary>
        ///   Gets or sets the dimension applied to the image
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
