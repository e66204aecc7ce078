/*
 * TIFF file type that keeps a frozen copy of its save settings and a property pane. OnSave makes a
 * thumbnail from the bitmap and formats it with an encoder built from the chosen settings. It then
 * encodes the bitmap, with that thumbnail and cloned metadata, as one frame into the stream.
 */
using System.IO;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Telranix.MediaExpert.Editor.Helpers;

namespace Telranix.MediaExpert.Editor.FileTypes
{
    public class TiffFileType : FileType
    {
        private readonly Control _propertyControl;
        private TiffFileTypeSaveSettings _saveSettings;

        public TiffFileType()
        {
            SaveSettings = new TiffFileTypeSaveSettings();
            // The pane receives this instance, so its FileType property points back here.
            _propertyControl = new TiffFileTypePane(this);
        }

        private static TiffBitmapEncoder CreateEncoder(TiffFileTypeSaveSettings settings)
        {
            return new TiffBitmapEncoder {Compression = settings.Compression};
        }

        protected override void OnSave(FileTypeArgs args, Stream stream, FileTypeSaveSettings saveSettings)
        {
            var settings = BitmapSourceHelper.CreateThumbnail(args.BitmapSource, null, ExifOrientation.Normal);
            // Settings passed to this call win when they are TIFF settings. Otherwise the stored
            // frozen copy is used, for example when the argument is null.
            settings = FormatThumbnail(TiffFileType.CreateEncoder((saveSettings as TiffFileTypeSaveSettings) ?? _saveSettings), settings);

            // A second, fresh encoder receives the frame; the one handed to FormatThumbnail is not
            // reused.
            var encoder = CreateEncoder((saveSettings as TiffFileTypeSaveSettings) ?? _saveSettings);
            encoder.Frames.Add(BitmapFrame.Create(args.BitmapSource, settings, args.BitmapMetadata.CloneRecreateOnError(), null));
            encoder.Save(stream);
        }

        protected override void OnSaveSettingsChanged(FileTypeSaveSettings oldValue, FileTypeSaveSettings newValue)
        {
            var settings = (newValue as TiffFileTypeSaveSettings) ?? new TiffFileTypeSaveSettings();
            // A frozen Freezable can be read from any thread. The barrier keeps the freeze ordered
            // before the field write.
            settings.Freeze();

            Thread.MemoryBarrier();
            _saveSettings = settings;
        }

        public Control PropertyControl
        {
            get { return _propertyControl; }
        }
    }
}
