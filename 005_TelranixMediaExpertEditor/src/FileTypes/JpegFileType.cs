/*
 * JPEG type whose constructor sets SaveSettings through the base setter, which calls
 * OnSaveSettingsChanged to freeze the settings and keep them in a private field. OnSave uses the
 * settings it is given, or else that field. It embeds a thumbnail that has been re-encoded with
 * the same quality, then writes the image with a clone of its metadata.
 */
using System.IO;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Telranix.MediaExpert.Editor.Helpers;

namespace Telranix.MediaExpert.Editor.FileTypes
{
    /// <summary>
    /// JPEG file type, saved with the quality level of its settings.
    /// </summary>
    public class JpegFileType : FileType
    {
        private readonly Control _propertyControl;
        private JpegFileTypeSaveSettings _saveSettings;

        public JpegFileType()
        {
            // Setting this here makes sure _saveSettings is not null before any save.
            SaveSettings = new JpegFileTypeSaveSettings();
            _propertyControl = new JpegFileTypePane(this);
        }

        private static JpegBitmapEncoder CreateEncoder(JpegFileTypeSaveSettings settings)
        {
            return new JpegBitmapEncoder {QualityLevel = settings.QualityLevel};
        }

        protected override void OnSave(FileTypeArgs args, Stream stream, FileTypeSaveSettings saveSettings)
        {
            // This fallback is used when the settings passed in are null or belong to another
            // format.
            var settings = (saveSettings as JpegFileTypeSaveSettings) ?? _saveSettings;
            var thumbnail = BitmapSourceHelper.CreateThumbnail(args.BitmapSource, null, ExifOrientation.Normal);
            // A separate encoder is used because FormatThumbnail adds a frame to it and saves it.
            thumbnail = FormatThumbnail(CreateEncoder(settings), thumbnail);

            var encoder = CreateEncoder(settings);
            encoder.Frames.Add(BitmapFrame.Create(args.BitmapSource, thumbnail, args.BitmapMetadata.CloneRecreateOnError(), null));
            encoder.Save(stream);
        }

        protected override void OnSaveSettingsChanged(FileTypeSaveSettings oldValue, FileTypeSaveSettings newValue)
        {
            var settings = (newValue as JpegFileTypeSaveSettings) ?? new JpegFileTypeSaveSettings();
            // Freezing makes the given object read-only, so the caller can no longer change it
            // afterwards.
            settings.Freeze();
            // The frozen state becomes visible before the field is published to other threads.
            Thread.MemoryBarrier();
            _saveSettings = settings;
        }

        public Control PropertyControl
        {
            get { return _propertyControl; }
        }
    }
}
