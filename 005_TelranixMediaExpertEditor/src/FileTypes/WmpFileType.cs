/*
 * Windows Media Photo file type that works like the TIFF type. A frozen copy of its save settings
 * is kept. On save, the settings passed to the call are used if they are WMP settings; otherwise
 * the stored copy is used. The chosen settings configure one encoder that formats the thumbnail
 * and a second that writes the bitmap, thumbnail and cloned metadata as a single frame.
 */
using System.IO;
using System.Threading;
using System.Windows.Media.Imaging;
using Telranix.MediaExpert.Editor.Helpers;

namespace Telranix.MediaExpert.Editor.FileTypes
{
    public class WmpFileType : FileType
    {
        private WmpFileTypeSaveSettings _saveSettings;

        public WmpFileType()
        {
            SaveSettings = new WmpFileTypeSaveSettings();
        }

        /// <summary>
        /// All thirteen properties of WmpFileTypeSaveSettings are copied one for one. A setting
        /// added to that class has no effect on output until it is also copied here.
        /// </summary>
        private static WmpBitmapEncoder CreateEncoder(WmpFileTypeSaveSettings settings)
        {
            return new WmpBitmapEncoder
            {
                AlphaDataDiscardLevel = settings.AlphaDataDiscardLevel,
                AlphaQualityLevel = settings.AlphaQualityLevel,
                CompressedDomainTranscode = settings.CompressedDomainTranscode,
                FrequencyOrder = settings.FrequencyOrder,
                HorizontalTileSlices = settings.HorizontalTileSlices,
                ImageDataDiscardLevel = settings.ImageDataDiscardLevel,
                ImageQualityLevel = settings.ImageQualityLevel,
                InterleavedAlpha = settings.InterleavedAlpha,
                Lossless = settings.Lossless,
                OverlapLevel = settings.OverlapLevel,
                QualityLevel = settings.QualityLevel,
                SubsamplingLevel = settings.SubsamplingLevel,
                VerticalTileSlices = settings.VerticalTileSlices
            };
        }

        protected override void OnSave(FileTypeArgs args, Stream stream, FileTypeSaveSettings saveSettings)
        {
            var settings = BitmapSourceHelper.CreateThumbnail(args.BitmapSource, null, ExifOrientation.Normal);
            // For example, with a null argument the stored frozen settings feed both encoders, so
            // the thumbnail and the main frame are encoded alike.
            settings = FormatThumbnail(CreateEncoder((saveSettings as WmpFileTypeSaveSettings) ?? _saveSettings), settings);

            var encoder = CreateEncoder((saveSettings as WmpFileTypeSaveSettings) ?? _saveSettings);
            // The metadata is cloned rather than attached as is, so the caller's BitmapMetadata
            // object is not handed to the encoder.
            encoder.Frames.Add(BitmapFrame.Create(args.BitmapSource, settings, args.BitmapMetadata.CloneRecreateOnError(), null));
            encoder.Save(stream);
        }

        protected override void OnSaveSettingsChanged(FileTypeSaveSettings oldValue, FileTypeSaveSettings newValue)
        {
            // A null value or settings of another type fall back to fresh defaults, so
            // _saveSettings never ends up null.
            var settings = (newValue as WmpFileTypeSaveSettings) ?? new WmpFileTypeSaveSettings();
            settings.Freeze();

            // The barrier keeps the freeze ordered before publication, so a save running on
            // another thread sees fully frozen settings.
            Thread.MemoryBarrier();
            _saveSettings = settings;
        }
    }
}
