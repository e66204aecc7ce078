/*
 * Canon raw file type that returns fixed decoder-URL, vendor and MIME strings, and counts its
 * decoder as installed when that decoder's CLSID key exists under HKLM.
 */
namespace Telranix.MediaExpert.Editor.FileTypes
{
    public class CanonFileType : RawFileType
    {
        public override string GetDecoderDownloadUrl()
        {
            return "CanonRawDecoderUrl";
        }

        public override string GetVendor()
        {
            return "CanonRawFormat";
        }

        public override string GetMimeType()
        {
            return "CanonMimeType";
        }

        public override bool VerifyIsInstalled()
        {
            return VerifyIsInstalled("{FF92BE62-BD4E-40B7-B538-1DEF6277FACA}");
        }
    }
}
