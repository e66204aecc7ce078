/*
 * PNG type following the same pattern as the JPEG type. Its settings are frozen and kept in a
 * field when SaveSettings is set. OnSave uses the given settings, or else that field, to choose
 * interlacing, and it writes only the pixels, with no thumbnail and no metadata.
 */
using System.IO;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Telranix.MediaExpert.Editor.Helpers;

namespace Telranix.MediaExpert.Editor.FileTypes
{
    /// <summary>
    /// PNG file type, saved interlaced or not as its settings say.
    /// </summary>
    public class PngFileType : FileType
    {
        private readonly Control _propertyControl;
        private PngFileTypeSaveSettings _saveSettings;

        public PngFileType()
        {
            // This runs the settings hook, so _saveSettings is set before any save.
            SaveSettings = new PngFileTypeSaveSettings();
            _propertyControl = new PngFileTypePane(this);
        }

        protected override void OnSave(FileTypeArgs args, Stream stream, FileTypeSaveSettings saveSettings)
        {
            var settings = (saveSettings as PngFileTypeSaveSettings) ?? _saveSettings;
            // The fallback covers null settings and settings of another format.
            var encoder = new PngBitmapEncoder {Interlace = settings.Interlace};
            // args.BitmapMetadata is not written, so PNG output drops the metadata.
            encoder.Frames.Add(BitmapFrame.Create(args.BitmapSource));
            encoder.Save(stream);
        }

        protected override void OnSaveSettingsChanged(FileTypeSaveSettings oldValue, FileTypeSaveSettings newValue)
        {
            var settings = (newValue as PngFileTypeSaveSettings) ?? new PngFileTypeSaveSettings();
            // Frozen settings are read-only, so a saving thread can read them without locking.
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
