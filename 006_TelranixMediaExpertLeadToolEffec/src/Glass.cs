namespace Telranix.MediaExpert.LeadToolEffects {
    #region USINGS

    using System;
    using System.Windows;
    using Telranix.MediaExpert.Editor;
    using Telranix.MediaExpert.Editor.Helpers;
    using Telranix.MediaExpert.Editor.PropertySystem;
    using Telranix.MediaExpert.LeadToolEffects.Properties;
    using Leadtools;
    using Leadtools.ImageProcessing.SpecialEffects;

    #endregion

    /// <summary>
    ///   A lead tool effect for media expert which apply a glass graphical style onto assets
    /// </summary>
    public sealed class Glass : LeadToolEffect {
        #region STATIC VARIABLES

        /// <summary>
        ///   Identifies the <see cref="CellHeight" /> dependency property
        /// </summary>
        public static readonly DependencyProperty CellHeightProperty =
            DependencyProperty.Register("CellHeight",
                                        typeof (double),
                                        typeof (Glass),
                                        new UIPropertyMetadata(100.0));

        /// <summary>
        ///   Identifies the <see cref="CellWidth" /> dependency property
        /// </summary>
        public static readonly DependencyProperty CellWidthProperty =
            DependencyProperty.Register("CellWidth",
                                        typeof (double),
                                        typeof (Glass),
                                        new UIPropertyMetadata(100.0));

        #endregion

        #region CTORS

        /// <summary>
        ///   Instanciates a new <see cref="Glass" /> object
        /// </summary>
        public Glass() {
            DisplayInfo.SetDisplayName(this, Resources.GlassDisplayName);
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
            // The settings are copied now, so later changes to the properties do not alter a
            // command that is already queued.
            double cellHeight = CellHeight;
            double cellWidth = CellWidth;
            image.QueueCommand(img => {
                                   // A setting is measured in 1/2000 of the image side. For
                                   // example, CellHeight 100 on a 1000-pixel-high image gives
                                   // 50-pixel cells.
                                   int adjCellHeight = (int) (cellHeight*img.Height/2000.0);
                                   int adjCellWidth = (int) (cellWidth*img.Width/2000.0);

                                   // The cell is held between 4 pixels and half the image. The
                                   // minimum is applied last, so on an image under 8 pixels high
                                   // the result is still 4; a 6-pixel height gives 3 and then 4.
                                   adjCellHeight = Math.Min(img.Height/2, adjCellHeight);
                                   adjCellHeight = Math.Max(4, adjCellHeight);

                                   // Same bounds as the height, applied to the width; for example,
                                   // CellWidth 1000 on a 100-pixel-wide image gives 50 before
                                   // clamping, and the half-width limit leaves it at 50.
                                   adjCellWidth = Math.Min(img.Width/2, adjCellWidth);
                                   adjCellWidth = Math.Max(4, adjCellWidth);

                                   // Create the command that we want to run
                                   var glassCommand = new GlassEffectCommand {
                                       CellHeight = adjCellHeight,
                                       CellWidth = adjCellWidth,
                                       Flags = GlassEffectCommandFlags.AntiAliasing |
                                               GlassEffectCommandFlags.WrapAtEdges
                                   };

                                   return glassCommand;
                               });
        }

        #endregion

        #region PROPERTIES

        /// <summary>
        ///   Gets or sets the cell height for the image
        /// </summary>
        [PropertyEntry(DisplayNameKey = "CellHeightDisplayName", TemplateKey = "1To1000Int")]
        public double CellHeight {
            get { return (double) GetValue(CellHeightProperty); }
            set { SetValue(CellHeightProperty, value); }
        }

        /// <summary>
        ///   Gets or sets the cell width for the image
        /// </summary>
        [PropertyEntry(DisplayNameKey = "CellWidthDisplayName", TemplateKey = "1To1000Int")]
        public double CellWidth {
            get { return (double) GetValue(CellWidthProperty); }
            set { SetValue(CellWidthProperty, value); }
        }

        #endregion
    }
}
