/*
 * Freezable PNG save settings that add a single Interlace option, which defaults to Off, to the
 * shared FileTypeSaveSettings.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Imaging;
using Telranix.MediaExpert.Editor.Helpers;

namespace Telranix.MediaExpert.Editor.FileTypes
{
    public class PngFileTypeSaveSettings : FileTypeSaveSettings
    {
        #region Dependency Properties

        public static readonly DependencyProperty InterlaceProperty = DependencyProperty.Register("Interlace", typeof(PngInterlaceOption), typeof(PngFileTypeSaveSettings), new UIPropertyMetadata(PngInterlaceOption.Off));

        #endregion

        /// <summary>
        /// This hides the base Clone so that callers get the PNG type back. The cast holds because
        /// CreateInstanceCore creates a PngFileTypeSaveSettings.
        /// </summary>
        public new PngFileTypeSaveSettings Clone()
        {
            return (PngFileTypeSaveSettings)base.Clone();
        }

        /// <summary>
        /// Freezable cloning calls this for the empty instance that the copied values fill, so the
        /// copy has this type and the cast in Clone succeeds.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new PngFileTypeSaveSettings();
        }

        public PngInterlaceOption Interlace
        {
            get { return (PngInterlaceOption)GetValue(InterlaceProperty); }
            set { SetValue(InterlaceProperty, value); }
        }
    }
}
