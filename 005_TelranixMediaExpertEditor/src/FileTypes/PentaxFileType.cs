/*
 * Pentax raw file type that returns fixed decoder-URL, vendor and MIME strings. It keeps the base
 * VerifyIsInstalled, which always returns false.
 */
namespace Telranix.MediaExpert.Editor.FileTypes
{
    public class PentaxFileType : RawFileType
    {
        public override string GetDecoderDownloadUrl()
        {
            return "PentaxRawDecoderUrl";
        }

        public override string GetVendor()
        {
            return "PentaxRawFormat";
        }

        public override string GetMimeType()
        {
            return "PentaxMimeType";
        }
    }
}
