/*
 * Holds the TGA save option CompressionType, which defaults to Uncompressed. It is a freezable so
 * that TgaFileType can keep a frozen instance that any thread can read.
 */
namespace Telranix.MediaExpert.LeadToolEffects.FileTypes
{
    using System.Windows;
    using Telranix.MediaExpert.Editor.FileTypes;
    using System.Windows.Controls;

    public class TgaFileTypeSaveSettings : FileTypeSaveSettings
    {
        public static readonly DependencyProperty CompressionTypeProperty =
            DependencyProperty.Register("CompressionType", typeof(CompressionEnum), typeof(TgaFileTypeSaveSettings),
                                        new UIPropertyMetadata(CompressionEnum.Uncompressed));

        public new TgaFileTypeSaveSettings Clone()
        {
            return (TgaFileTypeSaveSettings)base.Clone();
        }

        /// <summary>
        /// Freezable cloning builds its copy through this method, and the typed Clone cast depends
        /// on it returning this class.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new TgaFileTypeSaveSettings();
        }

        public CompressionEnum CompressionType
        {
            get { return (CompressionEnum)GetValue(CompressionTypeProperty); }
            set { SetValue(CompressionTypeProperty, value); }
        }
    }
}
