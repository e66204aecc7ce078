/*
 * Saves images as WBMP through Leadtools. There are no save settings, and loading is inherited
 * from the base class.
 */
namespace Telranix.MediaExpert.LeadToolEffects.FileTypes
{
    using System.IO;
    using Telranix.MediaExpert.Editor.FileTypes;
    using Leadtools;
    using Leadtools.Codecs;
    using Leadtools.Windows.Media;

    public class WbmpFileType : LeadToolFileType
    {
        protected override void OnSave(FileTypeArgs args, Stream stream, FileTypeSaveSettings saveSettings)
        {
            using (var codecs = new RasterCodecs())
            using (var image = RasterImageMediaConverter.ConvertTo(args.BitmapSource, RasterImageMediaConverterToFlags.None))
            {
                // The image is always written at 1 bit per pixel, whatever the depth of the
                // source.
                codecs.Save(image, stream, RasterImageFormat.Wbmp, 1);
            }
        }
    }
}
