/*
 * Saves images as TGA through Leadtools, writing plain or run-length encoded output depending on
 * the save settings, and owns a pane for editing them. OnSaveSettingsChanged freezes and stores
 * each new settings object. OnSave prefers the settings passed to it and otherwise uses that
 * stored instance, reading the compression choice on the dispatcher captured by the base class.
 */
namespace Telranix.MediaExpert.LeadToolEffects.FileTypes
{
    using System;
    using System.IO;
    using System.Threading;
    using System.Windows.Threading;
    using Telranix.MediaExpert.Editor.FileTypes;
    using Telranix.MediaExpert.LeadToolEffects.FileTypes.Panes;
    using Leadtools;
    using Leadtools.Codecs;
    using Leadtools.Windows.Media;
    using System.Windows.Controls;
    using Telranix.MediaExpert.Editor.Helpers;

    public class TgaFileType : LeadToolFileType
    {
        private readonly Control _propertyControl;
        /// <summary>
        /// The last settings published by OnSaveSettingsChanged, always frozen so a save on another
        /// thread can read them.
        /// </summary>
        private TgaFileTypeSaveSettings _saveSettings;

        public TgaFileType()
        {
            SaveSettings = new TgaFileTypeSaveSettings();
            _propertyControl = new TgaFileTypePane(this);
        }

        protected override void OnSave(FileTypeArgs args, Stream stream, FileTypeSaveSettings saveSettings)
        {
            using (var codecs = new RasterCodecs())
            using (var image = RasterImageMediaConverter.ConvertTo(args.BitmapSource, RasterImageMediaConverterToFlags.None))
            {
                var settings = saveSettings as TgaFileTypeSaveSettings ?? _saveSettings;
                var format = RasterImageFormat.Tga;
                // The passed settings may be unfrozen and owned by the creating thread, so
                // CompressionType is read on that dispatcher. Invoke blocks until format is set,
                // and any value other than Uncompressed selects TgaRle.
                Dispatcher.Invoke(
                    DispatcherPriority.Normal,
                    new Action(() => format = settings.CompressionType == CompressionEnum.Uncompressed
                                    ? RasterImageFormat.Tga
                                    : RasterImageFormat.TgaRle));

                codecs.Save(image, stream, format, image.BitsPerPixel);
            }
        }

        protected override void OnSaveSettingsChanged(FileTypeSaveSettings oldValue, FileTypeSaveSettings newValue)
        {
            var settings = newValue as TgaFileTypeSaveSettings ?? new TgaFileTypeSaveSettings();
            settings.Freeze();
            Thread.MemoryBarrier();
            // Freeze, barrier, then publish, so a reader on another thread never sees the
            // reference before the object is frozen.
            _saveSettings = settings;
        }

        public Control PropertyControl
        {
            get { return _propertyControl; }
        }
    }
}
