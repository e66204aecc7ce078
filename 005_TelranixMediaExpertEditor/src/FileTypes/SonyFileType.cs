/*
 * Sony raw file type that returns fixed decoder-URL, vendor and MIME strings. It keeps the base
 * VerifyIsInstalled, which always returns false.
 */
namespace Telranix.MediaExpert.Editor.FileTypes
{
    public class SonyFileType : RawFileType
    {
        public override string GetDecoderDownloadUrl()
        {
            return "SonyRawDecoderUrl";
        }

        public override string GetVendor()
        {
            return "SonyRawFormat";
        }

        public override string GetMimeType()
        {
            return "SonyMimeType";
        }
    }
}
