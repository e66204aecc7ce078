/*
 * Nikon raw file types. The base Nikon type returns fixed decoder-URL, vendor and MIME strings and
 * checks one decoder CLSID. The NRW subclass keeps the vendor and MIME strings but swaps in its
 * own URL and CLSID.
 */
namespace Telranix.MediaExpert.Editor.FileTypes
{
    public class NikonFileType : RawFileType
    {
        public override string GetDecoderDownloadUrl()
        {
            return "NikonRawDecoderUrl";
        }

        public override string GetVendor()
        {
            return "NikonRawFormat";
        }

        public override string GetMimeType()
        {
            return "NikonMimeType";
        }

        public override bool VerifyIsInstalled()
        {
            return VerifyIsInstalled("{6D18F4D0-D211-4E84-8FE0-ED3086E0619A}");
        }
    }

    public class NikonFileTypeNrw : NikonFileType
    {
        public override string GetDecoderDownloadUrl()
        {
            return "NikonNrwRawDecoderUrl";
        }

        /// <summary>
        /// NRW files count as supported only when this separate CLSID is registered; the base Nikon
        /// registration is not consulted.
        /// </summary>
        public override bool VerifyIsInstalled()
        {
            return VerifyIsInstalled("{0974A23E-6136-48E8-84D2-E04D3BB38213}");
        }
    }
}
