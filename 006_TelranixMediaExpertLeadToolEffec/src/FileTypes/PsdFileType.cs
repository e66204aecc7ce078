/*
 * Saves images as PSD through Leadtools. There are no save settings, and loading is inherited from
 * the base class.
 */
namespace Telranix.MediaExpert.LeadToolEffects.FileTypes
{
    using System.IO;
    using Telranix.MediaExpert.Editor.FileTypes;
    using Leadtools;
    using Leadtools.Codecs;
    using Leadtools.Windows.Media;

    public class PsdFileType : LeadToolFileType
    {
        protected override void OnSave(FileTypeArgs args, Stream stream, FileTypeSaveSettings saveSettings)
        {
            using (var codecs = new RasterCodecs())
            using (var image = RasterImageMediaConverter.ConvertTo(args.BitmapSource, RasterImageMediaConverterToFlags.None))
            {
                // The depth is capped at 24 bits per pixel: a 32-bit image is written at 24, and
                // an 8-bit image stays at 8.
                codecs.Save(image, stream, RasterImageFormat.Psd, image.BitsPerPixel > 24 ? 24 : image.BitsPerPixel);
            }
        }
    }
}
