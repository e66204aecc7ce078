/*
 * Saves images in RAS format through Leadtools, writing either plain or run-length encoded output
 * depending on RasCompressionType. OnSaveSettingsChanged freezes and stores each new settings
 * object. OnSave prefers the settings passed to it and otherwise falls back to that stored
 * instance.
 */
namespace Telranix.MediaExpert.LeadToolEffects.FileTypes
{
    using System.IO;
    using System.Threading;
    using Telranix.MediaExpert.Editor.FileTypes;
    using Telranix.MediaExpert.LeadToolEffects.FileTypes.Panes;
    using Leadtools;
    using Leadtools.Codecs;
    using Leadtools.Windows.Media;
    using System.Windows.Controls;
    using Telranix.MediaExpert.Editor.Helpers;

    public class RasFileType : LeadToolFileType
    {
        private readonly Control _propertyControl;
        private RasFileTypeSaveSettings _saveSettings;

        public RasFileType()
        {
            SaveSettings = new RasFileTypeSaveSettings();
            _propertyControl = new RasFileTypePane(this);
        }

        protected override void OnSave(FileTypeArgs args, Stream stream, FileTypeSaveSettings saveSettings)
        {
            using (var codecs = new RasterCodecs())
            using (var image = RasterImageMediaConverter.ConvertTo(args.BitmapSource, RasterImageMediaConverterToFlags.None))
            {
                var settings = saveSettings as RasFileTypeSaveSettings ?? _saveSettings;
                // Any value other than Uncompressed selects RasRle. The setting is read directly
                // on the calling thread rather than through the dispatcher.
                var format = settings.RasCompressionType == CompressionEnum.Uncompressed
                                 ? RasterImageFormat.Ras
                                 : RasterImageFormat.RasRle;

                // Saves at the image's own bits per pixel.
                codecs.Save(image, stream, format, image.BitsPerPixel);
            }
        }

        protected override void OnSaveSettingsChanged(FileTypeSaveSettings oldValue, FileTypeSaveSettings newValue)
        {
            var settings = newValue as RasFileTypeSaveSettings ?? new RasFileTypeSaveSettings();
            settings.Freeze();
            Thread.MemoryBarrier();
            // Freezing before the barrier and publishing after it means a thread that reads
            // _saveSettings sees a frozen object, which any thread can read.
            _saveSettings = settings;
        }

        public Control PropertyControl
        {
            get { return _propertyControl; }
        }
    }
}
