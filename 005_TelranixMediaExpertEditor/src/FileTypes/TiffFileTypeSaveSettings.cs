/*
 * Freezable TIFF save settings holding one Compression option, defaulting to
 * TiffCompressOption.Default, which TiffFileType copies into each encoder it builds.
 */
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.MediaExpert.Editor.FileTypes
{
    public class TiffFileTypeSaveSettings : FileTypeSaveSettings
    {

        #region Dependency Properties

        public static readonly DependencyProperty CompressionProperty = DependencyProperty.Register("Compression", typeof(TiffCompressOption), typeof(TiffFileTypeSaveSettings), new UIPropertyMetadata(TiffCompressOption.Default));

        #endregion

        /// <summary>
        /// This hides the base Clone so that callers get the TIFF type back. The cast holds because
        /// CreateInstanceCore creates a TiffFileTypeSaveSettings.
        /// </summary>
        public new TiffFileTypeSaveSettings Clone()
        {
            return (TiffFileTypeSaveSettings)base.Clone();
        }

        /// <summary>
        /// Freezable cloning calls this for the empty copy target, so clones keep this type.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new TiffFileTypeSaveSettings();
        }

        public TiffCompressOption Compression
        {
            get { return (TiffCompressOption)GetValue(CompressionProperty); }
            set { SetValue(CompressionProperty, value); }
        }
    }
}
