/*
 * Wraps Windows API calls for drives. VolumeHelper reads a volume serial number through
 * GetVolumeInformation, and DriveHelper collects connected network disk resources through the
 * WNetOpenEnum, WNetEnumResource and WNetCloseEnum sequence, which must be opened before
 * enumeration and closed afterwards. SafeNativeMethods declares the structs for WM_DEVICECHANGE
 * broadcast data. When the library cannot be loaded on the first native call, the result is empty
 * and no exception is raised.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace Telranix.MediaExpert.Browser.Helpers
{
    /// <summary>
    /// Volume identity of a drive, read from the file system.
    /// </summary>
    internal static class VolumeHelper
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool GetVolumeInformation(string rootPathName, StringBuilder volumeNameBuffer, int volumeNameSize,
            out uint volumeSerialNumber, out uint maximumComponentLength, out uint fileSystemFlags, StringBuilder fileSystemNameBuffer, int nFileSystemNameSize);

        /// <summary>
        /// The volume serial number in hex, for example "1A2B3C4D"; empty when it cannot be read.
        /// </summary>
        internal static string GetVolumeIdentifier(string driveName)
        {
            try
            {
                uint serial, maxLength, flags;
                // Each buffer size passed matches its StringBuilder capacity. The volume name and
                // file-system name are read but discarded, and only the serial is used. "X8"
                // writes eight uppercase hex digits with leading zeros, so 255 becomes "000000FF".
                // A false return falls through to the empty string.
                if (GetVolumeInformation(driveName, new StringBuilder(261), 261, out serial, out maxLength, out flags, new StringBuilder(261), 261))
                    return serial.ToString("X8");
            }
            catch (DllNotFoundException)
            {
            }
            catch (EntryPointNotFoundException)
            {
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// The mapped network drives of the user.
    /// </summary>
    internal static class DriveHelper
    {
        /// <summary>
        /// The sequential Unicode layout maps the fields, in order, onto each native record that
        /// WNetEnumResource writes into the buffer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal class NetResource
        {
            public int dwScope;
            public int dwType;
            public int dwDisplayType;
            public int dwUsage;
            public string lpLocalName;
            public string lpRemoteName;
            public string lpComment;
            public string lpProvider;
        }

        private const int ResourceConnected = 1;
        private const int ResourceTypeDisk = 1;

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetOpenEnum(int scope, int type, int usage, IntPtr netResource, out IntPtr enumHandle);

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetEnumResource(IntPtr enumHandle, ref int count, IntPtr buffer, ref int bufferSize);

        [DllImport("mpr.dll")]
        private static extern int WNetCloseEnum(IntPtr enumHandle);

        /// <summary>
        /// The connected disk resources by drive root, for example "Z:\".
        /// </summary>
        internal static Dictionary<string, NetResource> WNetResource()
        {
            var result = new Dictionary<string, NetResource>(StringComparer.OrdinalIgnoreCase);
            IntPtr handle;
            try
            {
                // The scope is connected resources, the type is disk, and the IntPtr.Zero
                // container starts at the top level. Any non-zero result yields an empty
                // dictionary.
                if (WNetOpenEnum(ResourceConnected, ResourceTypeDisk, 0, IntPtr.Zero, out handle) != 0)
                    return result;
            }
            catch (DllNotFoundException)
            {
                return result;
            }
            // A single unmanaged buffer is reused for every batch, and the finally block frees it.
            int size = 16384;
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                while (true)
                {
                    // A count of -1 asks for as many entries as fit. bufferSize is reset to the
                    // full size on every pass because the call can change it. Any non-zero result
                    // ends the loop, including the end-of-list code.
                    int count = -1, bufferSize = size;
                    if (WNetEnumResource(handle, ref count, buffer, ref bufferSize) != 0) break;
                    int itemSize = Marshal.SizeOf(typeof(NetResource));
                    for (int i = 0; i < count; i++)
                    {
                        // The entries lie back to back, so entry i starts at the buffer address
                        // plus i times the managed size of NetResource.
                        var resource = (NetResource)Marshal.PtrToStructure(new IntPtr(buffer.ToInt64() + i * itemSize), typeof(NetResource));
                        // Only entries with a local drive name are kept, keyed as its root: "Z:"
                        // becomes "Z:\". Keys ignore case, and a repeated name overwrites the
                        // earlier entry.
                        if (!string.IsNullOrEmpty(resource.lpLocalName))
                            result[resource.lpLocalName + "\\"] = resource;
                    }
                }
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
                // The handle is closed even if reading an entry throws. This point is reached only
                // after a successful open.
                WNetCloseEnum(handle);
            }
            return result;
        }
    }
}

namespace Telranix.MediaExpert.Browser
{
    internal static class SafeNativeMethods
    {
        /// <summary>
        /// DEV_BROADCAST_HDR of a WM_DEVICECHANGE message.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct DevBroadcastHdr
        {
            public int dbch_size;
            public int dbch_devicetype;
            public int dbch_reserved;
        }

        /// <summary>
        /// DEV_BROADCAST_VOLUME: dbcv_unitmask has one bit per drive letter, bit 0 for A.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct DevBroadcastVolume
        {
            public int dbcv_size;
            public int dbcv_devicetype;
            public int dbcv_reserved;
            /// <summary>
            /// A unitmask of 4 has only bit 2 set, so it refers to drive C.
            /// </summary>
            public int dbcv_unitmask;
            public short dbcv_flags;
        }
    }
}
