/*
 * Holds the RAS save option RasCompressionType, which defaults to Uncompressed. It is a freezable
 * so that RasFileType can store a frozen instance and read it during saves.
 */
namespace Telranix.MediaExpert.LeadToolEffects.FileTypes
{
    using System.Windows;
    using Telranix.MediaExpert.Editor.FileTypes;
    using System.Windows.Controls;

    public class RasFileTypeSaveSettings : FileTypeSaveSettings
    {
        public static readonly DependencyProperty RasCompressionTypeProperty =
            DependencyProperty.Register("RasCompressionType", typeof(CompressionEnum), typeof(RasFileTypeSaveSettings),
                                        new UIPropertyMetadata(CompressionEnum.Uncompressed));

        public new RasFileTypeSaveSettings Clone()
        {
            return (RasFileTypeSaveSettings)base.Clone();
        }

        /// <summary>
        /// Freezable cloning builds its copy through this method, and the typed Clone cast depends
        /// on it returning this class.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new RasFileTypeSaveSettings();
        }

        public CompressionEnum RasCompressionType
        {
            get { return (CompressionEnum)GetValue(RasCompressionTypeProperty); }
            set { SetValue(RasCompressionTypeProperty, value); }
        }
    }
}
