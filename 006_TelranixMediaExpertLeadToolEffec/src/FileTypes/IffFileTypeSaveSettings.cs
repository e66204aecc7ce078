/*
 * Holds the IFF save option as a freezable CompressionType property. It defaults to Uncompressed,
 * so IffFileType writes uncompressed ILBM unless another value is chosen.
 */
namespace Telranix.MediaExpert.LeadToolEffects.FileTypes
{
    using System.Windows;
    using Telranix.MediaExpert.Editor.FileTypes;

    public class IffFileTypeSaveSettings : FileTypeSaveSettings
    {
        public static readonly DependencyProperty CompressionTypeProperty =
            DependencyProperty.Register("CompressionType", typeof(CompressionEnum), typeof(IffFileTypeSaveSettings),
                                        new UIPropertyMetadata(CompressionEnum.Uncompressed));

        public new IffFileTypeSaveSettings Clone()
        {
            return (IffFileTypeSaveSettings)base.Clone();
        }

        /// <summary>
        /// Freezable cloning builds its copy through this method, and the typed Clone cast depends
        /// on it returning this class.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new IffFileTypeSaveSettings();
        }

        public CompressionEnum CompressionType
        {
            get { return (CompressionEnum)GetValue(CompressionTypeProperty); }
            set { SetValue(CompressionTypeProperty, value); }
        }
    }
}
