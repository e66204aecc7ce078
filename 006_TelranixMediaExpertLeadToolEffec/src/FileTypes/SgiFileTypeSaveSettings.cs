/*
 * Holds the SGI save option CompressionType, which defaults to Uncompressed. It is a freezable so
 * that SgiFileType can keep a frozen instance that any thread can read.
 */
namespace Telranix.MediaExpert.LeadToolEffects.FileTypes
{
    using System.Windows;
    using Telranix.MediaExpert.Editor.FileTypes;
    using System.Windows.Controls;

    public class SgiFileTypeSaveSettings : FileTypeSaveSettings
    {
        public static readonly DependencyProperty CompressionTypeProperty =
            DependencyProperty.Register("CompressionType", typeof(CompressionEnum), typeof(SgiFileTypeSaveSettings),
                                        new UIPropertyMetadata(CompressionEnum.Uncompressed));

        public new SgiFileTypeSaveSettings Clone()
        {
            return (SgiFileTypeSaveSettings)base.Clone();
        }

        /// <summary>
        /// Freezable cloning builds its copy through this method, and the typed Clone cast depends
        /// on it returning this class.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new SgiFileTypeSaveSettings();
        }

        public CompressionEnum CompressionType
        {
            get { return (CompressionEnum)GetValue(CompressionTypeProperty); }
            set { SetValue(CompressionTypeProperty, value); }
        }
    }
}
