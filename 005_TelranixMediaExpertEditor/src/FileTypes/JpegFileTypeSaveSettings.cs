/*
 * Freezable JPEG save options holding one dependency property, QualityLevel, which defaults to 90.
 */
using System.Windows;

namespace Telranix.MediaExpert.Editor.FileTypes
{
    /// <summary>
    /// JPEG save settings: the quality level (1 to 100) handed to the encoder.
    /// </summary>
    public class JpegFileTypeSaveSettings : FileTypeSaveSettings
    {
        /// <summary>
        /// There is no validation callback, so the range is not enforced here.
        /// </summary>
        public static readonly DependencyProperty QualityLevelProperty = DependencyProperty.Register("QualityLevel", typeof(int), typeof(JpegFileTypeSaveSettings), new UIPropertyMetadata(90));

        /// <summary>
        /// Freezable.Clone builds the copy from CreateInstanceCore, so the cast always holds.
        /// </summary>
        public new JpegFileTypeSaveSettings Clone()
        {
            return (JpegFileTypeSaveSettings)base.Clone();
        }

        /// <summary>
        /// Freezable needs this so that clones and frozen copies are of this type.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new JpegFileTypeSaveSettings();
        }

        public int QualityLevel
        {
            get { return (int)GetValue(QualityLevelProperty); }
            set { SetValue(QualityLevelProperty, value); }
        }
    }
}
