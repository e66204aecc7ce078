/*
 * Saves images as JPEG 2000 (JP2) through Leadtools by copying the save settings into the codec's
 * Jpeg2000 options just before the save. OnSave uses the settings passed in when they are
 * Jp2FileTypeSaveSettings and otherwise the frozen instance that OnSaveSettingsChanged last
 * stored. The constructor sets default settings and builds the options pane for this file type.
 */
using System.Threading;
using Telranix.MediaExpert.LeadToolEffects.FileTypes.Panes;
using Telranix.MediaExpert.Editor.Helpers;
using Telranix.MediaExpert.Editor.FileTypes;
using System.Windows.Controls;
using System.IO;
using Leadtools;
using Leadtools.Codecs;
using Leadtools.Windows.Media;

namespace Telranix.MediaExpert.LeadToolEffects.FileTypes
{
    public class Jp2FileType : LeadToolFileType
    {
        private readonly Control _propertyControl;
        private Jp2FileTypeSaveSettings _saveSettings;

        public Jp2FileType()
        {
            SaveSettings = new Jp2FileTypeSaveSettings();
            _propertyControl=new Jp2FileTypePane(this);
        }

        protected override void OnSave(FileTypeArgs args, Stream stream, FileTypeSaveSettings saveSettings)
        {
            using (var codecs = new RasterCodecs())
            using (var image = RasterImageMediaConverter.ConvertTo(args.BitmapSource, RasterImageMediaConverterToFlags.None))
            {
                var settings = saveSettings as Jp2FileTypeSaveSettings ?? _saveSettings;
                // The mode is always written. The switch then sets only the value that mode uses:
                // Ratio passes CompressionRatio (25 by default), TargetSize passes TargetFileSize,
                // and Lossless also makes the alpha channel lossless. Any other mode adds nothing.
                codecs.Options.Jpeg2000.Save.CompressionControl = settings.CompressionType;
                switch (settings.CompressionType)
                {
                    case Leadtools.Codecs.CodecsJpeg2000CompressionControl.Ratio:
                        codecs.Options.Jpeg2000.Save.CompressionRatio = settings.CompressionRatio;
                        break;

                    case Leadtools.Codecs.CodecsJpeg2000CompressionControl.TargetSize:
                        codecs.Options.Jpeg2000.Save.TargetFileSize = settings.TargetFileSize;
                        break;

                    case Leadtools.Codecs.CodecsJpeg2000CompressionControl.Lossless:
                        codecs.Options.Jpeg2000.Save.AlphaChannelLossless = true;
                        break;
                }

                // Tile sizes are written only while tiling is on. Otherwise the codec keeps its
                // own tile settings, and the 512 defaults go unused.
                if (settings.TilesEnabled)
                {
                    codecs.Options.Jpeg2000.Save.ReferenceTileWidth = settings.TileWidth;
                    codecs.Options.Jpeg2000.Save.ReferenceTileHeight = settings.TileHeight;
                }

                // Decomposition levels and progression order are copied in every mode.
                codecs.Options.Jpeg2000.Save.DecompositionLevels = settings.DecompositionLevels;
                codecs.Options.Jpeg2000.Save.ProgressingOrder = settings.ProgressingOrder;

                // Saves at the image's own bits per pixel, so no depth reduction happens here.
                codecs.Save(image, stream, RasterImageFormat.Jp2, image.BitsPerPixel);
            }
        }

        protected override void OnSaveSettingsChanged(FileTypeSaveSettings oldValue, FileTypeSaveSettings newValue)
        {
            var settings = newValue as Jp2FileTypeSaveSettings ?? new Jp2FileTypeSaveSettings();
            settings.Freeze();
            Thread.MemoryBarrier();
            // The settings are frozen before the barrier and the reference is published after it,
            // so a reader on another thread never sees a mutable or half-published object.
            _saveSettings = settings;
        }

        public Control PropertyControl
        {
            get { return _propertyControl; }
        }
    }
}
