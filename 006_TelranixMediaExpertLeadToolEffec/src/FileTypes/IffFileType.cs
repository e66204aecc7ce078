/*
 * Saves images in IFF through Leadtools, choosing uncompressed ILBM or compressed IFF from the
 * save settings, and owns a pane for editing them. OnSaveSettingsChanged freezes each new settings
 * object and stores it in _saveSettings. OnSave uses the settings passed to it when they are
 * IffFileTypeSaveSettings and otherwise falls back to that stored instance. The compression choice
 * is read on the dispatcher captured by the base class.
 */
namespace Telranix.MediaExpert.LeadToolEffects.FileTypes
{
    using System;
    using System.IO;
    using System.Threading;
    using System.Windows.Controls;
    using System.Windows.Threading;
    using Telranix.MediaExpert.LeadToolEffects.FileTypes.Panes;
    using Telranix.MediaExpert.Editor.Helpers;
    using Telranix.MediaExpert.Editor.FileTypes;

    using Leadtools;
    using Leadtools.Codecs;
    using Leadtools.Windows.Media;

    public class IffFileType : LeadToolFileType
    {
        private readonly Control _propertyControl;
        /// <summary>
        /// The last settings published by OnSaveSettingsChanged, always frozen, so a save on
        /// another thread can read them.
        /// </summary>
        private IffFileTypeSaveSettings _saveSettings;

        public IffFileType()
        {
            SaveSettings = new IffFileTypeSaveSettings();
            _propertyControl = new IffFileTypePane(this);
        }

        protected override void OnSave(FileTypeArgs args, Stream stream, FileTypeSaveSettings saveSettings)
        {
            using (var codecs = new RasterCodecs())
            using (var image = RasterImageMediaConverter.ConvertTo(args.BitmapSource, RasterImageMediaConverterToFlags.None))
            {
                var settings = saveSettings as IffFileTypeSaveSettings ?? _saveSettings;
                var format = RasterImageFormat.IffIlbmUncompressed;
                // The passed settings may be unfrozen and owned by the creating thread, so
                // CompressionType is read on that thread's dispatcher. Invoke is synchronous, so
                // format is set before Save runs.
                Dispatcher.Invoke(
                    DispatcherPriority.Normal,
                    new Action(() => format = settings.CompressionType == CompressionEnum.Uncompressed
                                    ? RasterImageFormat.IffIlbmUncompressed
                                    : RasterImageFormat.Iff));

                codecs.Save(image, stream, format, 0);
            }
        }

        protected override void OnSaveSettingsChanged(FileTypeSaveSettings oldValue, FileTypeSaveSettings newValue)
        {
            var settings = newValue as IffFileTypeSaveSettings ?? new IffFileTypeSaveSettings();
            settings.Freeze();
            Thread.MemoryBarrier();
            // Freeze, then a full barrier, then publish: a thread that sees the new reference also
            // sees the frozen object, and a frozen Freezable can be read from any thread.
            _saveSettings = settings;
        }

        public Control PropertyControl
        {
            get { return _propertyControl; }
        }
    }
}
