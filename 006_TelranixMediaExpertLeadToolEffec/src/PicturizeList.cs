namespace Telranix.MediaExpert.LeadToolEffects {
    #region USINGS

    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Windows;
    using Telranix.MediaExpert.Editor;
    using Telranix.MediaExpert.Editor.Helpers;
    using Telranix.MediaExpert.Editor.PropertySystem;
    using Telranix.MediaExpert.LeadToolEffects.Properties;
    using Leadtools;
    using Leadtools.ImageProcessing.Effects;
    using Microsoft.Win32;

    #endregion

    /// <summary>
    ///   A lead tool effect for media expert which apply a picturize list graphical style onto assets
    /// </summary>
    public sealed class PicturizeList : LeadToolEffect {
        #region STATIC VARIABLES

        /// <summary>
        ///   Identifies the <see cref="CellSize" /> dependency property
        /// </summary>
        public static readonly DependencyProperty CellSizeProperty =
            DependencyProperty.Register("CellSize",
                                        typeof (double),
                                        typeof (PicturizeList),
                                        new UIPropertyMetadata(30.0));

        /// <summary>
        ///   Identifies the <see cref="LightnessFactor" /> dependency property
        /// </summary>
        public static readonly DependencyProperty LightnessFactorProperty =
            DependencyProperty.Register("LightnessFactor",
                                        typeof (double),
                                        typeof (PicturizeList),
                                        new UIPropertyMetadata(500.0));

        #endregion

        #region FIELDS

        /// <summary>
        /// The chosen file list is kept for later applies. While it is null or empty, applying the
        /// effect asks the user again.
        /// </summary>
        private string[] _files;

        #endregion

        #region CTORS

        /// <summary>
        ///   Instanciates a new <see cref="PicturizeList" /> object
        /// </summary>
        public PicturizeList() {
            DisplayInfo.SetDisplayName(this, Resources.PicturizeListDisplayName);
        }

        #endregion

        #region METHODS

        /// <summary>
        ///   Load the known images in the specified list of files into the image buffer
        /// </summary>
        /// <param name="image">the lead tool buffer</param>
        /// <param name="files">the files to load</param>
        /// <param name="cmd">the command to use</param>
        /// <returns>the resulting command</returns>
        private static PicturizeListCommand LoadImages(RasterImage image,
                                                       IEnumerable<string> files,
                                                       PicturizeListCommand cmd) {
            // Each file that exists is added as an extra page of the target image, and missing
            // files are skipped without notice. The command is returned unchanged, after the pages
            // are in place.
            foreach (string file in files) {
                if (File.Exists(file)) {
                    var bmp = new Bitmap(file);
                    image.AddPage(new RasterImage(bmp));
                }
            }

            return cmd;
        }

        /// <summary>
        ///   Applies the effect to a specific image.
        /// </summary>
        /// <param name="image">The image.</param>
        /// <remarks>
        ///   The results when applying an image effect are lazy.
        ///   To apply an effect, queue it to the images you want to apply the effect to using <seealso cref="LeadToolImage.QueueCommand" />.
        /// </remarks>
        protected override void OnApplyEffect(LeadToolImage image) {
            // The dialog is shown only when no files are stored. If the user cancels, nothing is
            // queued and the picture stays as it was.
            var dlg = new OpenFileDialog {CheckFileExists = true, Multiselect = true};
            if (_files.IsNullOrEmpty()) {
                if (dlg.ShowDialog().GetValueOrDefault() == false) {
                    return;
                }

                _files = dlg.FileNames;
            }

            // Create the PicturizeList command that we want to run.
            var cmd = new PicturizeListCommand((int) CellSize,
                                               (int) CellSize,
                                               (int) LightnessFactor);

            // The lambda reads _files when the queue runs, not now. CellSize is used for both cell
            // width and cell height.
            image.QueueCommand(img => LoadImages(img, _files, cmd));
        }

        #endregion

        #region PROPERTIES

        /// <summary>
        ///   Gets or sets the cell size of the image
        /// </summary>
        [PropertyEntry(TemplateKey = "1To100IntTemplate")]
        public double CellSize {
            get { return (double) GetValue(CellSizeProperty); }
            set { SetValue(CellSizeProperty, value); }
        }

        /// <summary>
        ///   Gets or sets the lightness factor of the image
        /// </summary>
        [PropertyEntry(TemplateKey = "1To1000Int")]
        public double LightnessFactor {
            get { return (double) GetValue(LightnessFactorProperty); }
            set { SetValue(LightnessFactorProperty, value); }
        }

        #endregion
    }
}
