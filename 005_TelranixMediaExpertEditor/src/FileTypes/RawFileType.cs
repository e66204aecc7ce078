/*
 * Base class for file types read through an installed WIC decoder. It turns on metadata and
 * thumbnail support and has virtual URL, vendor and MIME hooks that return null. Subclasses pass
 * their decoder CLSID to a registry check.
 */
using System;
using Microsoft.Win32;

namespace Telranix.MediaExpert.Editor.FileTypes
{
    /// <summary>
    /// File type handled by a WIC decoder.
    /// </summary>
    public class RawFileType : FileType
    {
        public RawFileType()
        {
            SupportsMetadata = true;
            SupportsThumbnail = true;
        }

        public virtual String GetDecoderDownloadUrl()
        {
            return null;
        }

        public virtual String GetVendor()
        {
            return null;
        }

        public virtual String GetMimeType()
        {
            return null;
        }

        protected bool VerifyIsInstalled(String decoderClsid)
        {
            // The Wow6432Node path, where 32-bit COM classes are registered, is tried first. The
            // native CLSID path decides only when that key is missing. Whichever key opens is
            // disposed straight away, because only its existence matters.
            using (
                var key = Registry.LocalMachine.OpenSubKey(@"Software\Classes\Wow6432Node\CLSID\" + decoderClsid) ??
                          Registry.LocalMachine.OpenSubKey(@"Software\Classes\CLSID\" + decoderClsid))
            {
                return key != null;
            }
        }

        /// <summary>
        /// Types that do not override this always report their decoder as not installed.
        /// </summary>
        public virtual bool VerifyIsInstalled()
        {
            return false;
        }
    }
}
