/*
 * Asks the Windows shell, through SHGetFileInfo, for icons and localized display names of file
 * paths and special folders, and converts the icons into WPF BitmapImages. Special folders are
 * first resolved to item id lists with SHGetFolderLocation, by casting the SpecialFolder value to
 * the shell's folder id, and passed with the PIDL flag; paths are passed as ANSI strings. GetIcon
 * copies the returned icon handle into a managed Icon and destroys the original, and GetIconImage
 * encodes that icon as PNG for WPF. Failed lookups come back as null.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;

namespace Telranix.Core
{
    public static class ShellHelper
    {
        #region shell32
        /// <summary>
        /// Wraps an HRESULT return value as a single int, negative for failure and non-negative for
        /// success, so it marshals like the native 32-bit value.
        /// </summary>
        public struct HResult
        {
            private int _value;

            public int Value
            {
                get { return _value; }
            }

            public Exception Exception
            {
                get { return Marshal.GetExceptionForHR(_value); }
            }

            public bool IsSuccess
            {
                get { return _value >= 0; }
            }

            public bool IsFailure
            {
                get { return _value < 0; }
            }
        }
        #endregion

        #region shell32
        /// <summary>
        /// Attribute value for a normal file, passed to SHGetFileInfo in the display-name lookups.
        /// </summary>
        private const uint FILE_ATTRIBUTE_NORMAL = 0x80;

        [Flags]
        private enum SHGFI
        {
            Icon = 0x000000100,     // get icon
            DisplayName = 0x000000200,     // get display name
            TypeName = 0x000000400,     // get type name
            Attributes = 0x000000800,     // get attributes
            IconLocatin = 0x000001000,     // get icon location
            ExeType = 0x000002000,     // return exe type
            SysIconIndex = 0x000004000,     // get system icon index
            LinkOverlay = 0x000008000,     // put a link overlay on icon
            Selected = 0x000010000,     // show icon in selected state
            Attr_Specified = 0x000020000,     // get only specified attributes
            /// <summary>
            /// LargeIcon is zero, so OR-ing it adds nothing. The shell returns a large icon
            /// whenever the SmallIcon bit is absent.
            /// </summary>
            LargeIcon = 0x000000000,     // get large icon
            SmallIcon = 0x000000001,     // get small icon
            OpenIcon = 0x000000002,     // get open icon
            ShellIconize = 0x000000004,     // get shell size icon
            PIDL = 0x000000008,     // pszPath is a pidl
            UseFileAttributes = 0x000000010,     // use passed dwFileAttribute
            AddOverlays = 0x000000020,     // apply the appropriate overlays
            OverlayIndex = 0x000000040,     // Get the index of the overlay
        };

        /// <summary>
        /// Field order and the fixed 260- and 80-character buffers must match the native structure,
        /// because Marshal.SizeOf of this struct is passed as its size.
        /// </summary>
        public struct SHFILEINFO
        {
            // we use IntPtr for hIcon so we have to fix Marshalling
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        };

        /// <summary>
        /// Returns non-zero on success. When the Icon flag is used, the caller owns psfi.hIcon and
        /// must release it with DestroyIcon.
        /// </summary>
        [DllImport("Shell32.dll", EntryPoint="SHGetFileInfo")]
        public static extern IntPtr SHGetFileInfo(IntPtr pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, int cbFileInfo, uint uFlags);

        [DllImport("User32.dll", EntryPoint = "DestroyIcon")]
        public static extern int DestroyIcon(IntPtr hIcon);
        #endregion

        #region code
        /// <summary>
        /// Fills pidl with an item id list for a folder id; ILFree releases it.
        /// </summary>
        [DllImport("shell32")]
        private static extern HResult SHGetFolderLocation(IntPtr hwnd, int nFolder, IntPtr token, int dwReserved, out IntPtr pidl);

        [DllImport("shell32")]
        private static extern void ILFree(IntPtr pidl);

        internal static Icon GetIcon(Environment.SpecialFolder specialFolder, bool large)
        {
            SHFILEINFO psfi = new SHFILEINFO();
            IntPtr fileInfo = IntPtr.Zero;

            IntPtr pIdl = IntPtr.Zero;
            // If the folder id cannot be resolved, no icon is requested and null is returned.
            if (SHGetFolderLocation(IntPtr.Zero, (int)specialFolder, IntPtr.Zero, 0, out pIdl).IsFailure)
            {
                return null;
            }

            // Success is judged by the icon handle below, not by this return value. Any exception
            // while wrapping that handle yields null.
            SHGetFileInfo(pIdl, 0, ref psfi, Marshal.SizeOf(psfi), (uint)(SHGFI.Icon | (large ? SHGFI.LargeIcon : SHGFI.SmallIcon) | SHGFI.PIDL));
            try
            {
                // The clone is made before DestroyIcon frees the shell's handle that the first
                // Icon wraps, so the returned Icon does not rely on that handle.
                Icon icon = (Icon)Icon.FromHandle(psfi.hIcon).Clone();
                ShellHelper.DestroyIcon(psfi.hIcon);
                return icon;
            }
            catch (Exception)
            {
                return null;
            }
        }

        internal static Icon GetIcon(string fileName, bool large)
        {
            SHFILEINFO psfi = new SHFILEINFO();
            IntPtr fileInfo = IntPtr.Zero;

            // A blank or whitespace name falls back to the My Computer icon, reached through its
            // item id list.
            if (string.IsNullOrWhiteSpace(fileName))
            {
                IntPtr pIdl = IntPtr.Zero;
                if (SHGetFolderLocation(IntPtr.Zero, (int)Environment.SpecialFolder.MyComputer, IntPtr.Zero, 0, out pIdl).IsFailure)
                {
                    return null;
                }
                SHGetFileInfo(pIdl, 0, ref psfi, Marshal.SizeOf(psfi), (uint)(ShellHelper.SHGFI.Icon | (large ? SHGFI.LargeIcon : SHGFI.SmallIcon) | SHGFI.PIDL));
            }
            else
            {
                // Without the PIDL flag, the shell reads the pointer as an ANSI path string.
                SHGetFileInfo(Marshal.StringToHGlobalAnsi(fileName), 0, ref psfi, Marshal.SizeOf(psfi), (uint)(ShellHelper.SHGFI.Icon | (large ? SHGFI.LargeIcon : SHGFI.SmallIcon)));
            }

            try
            {
                Icon icon = (Icon)Icon.FromHandle(psfi.hIcon).Clone();
                ShellHelper.DestroyIcon(psfi.hIcon);
                return icon;
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Get local language display name
        /// </summary>
        public static string GetDisplayName(string path)
        {
            SHFILEINFO info = new SHFILEINFO();
            // A zero return is treated as failure and gives null.
            if (SHGetFileInfo(Marshal.StringToHGlobalAnsi(path), FILE_ATTRIBUTE_NORMAL, ref info, System.Runtime.InteropServices.Marshal.SizeOf(typeof(SHFILEINFO)), (uint)SHGFI.DisplayName) != System.IntPtr.Zero)
            {
                return info.szDisplayName;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Get local language display name
        /// </summary>
        public static string GetDisplayName(Environment.SpecialFolder specialFolder)
        {
            IntPtr pIdl = IntPtr.Zero;
            try
            {
                // The finally block frees the item id list on every exit where one was filled in,
                // including this early return.
                if (SHGetFolderLocation(IntPtr.Zero, (int)specialFolder, IntPtr.Zero, 0, out pIdl).IsFailure)
                {
                    return null;
                }

                SHFILEINFO info = new SHFILEINFO();
                if (SHGetFileInfo(pIdl, FILE_ATTRIBUTE_NORMAL, ref info, System.Runtime.InteropServices.Marshal.SizeOf(typeof(SHFILEINFO)), (uint)(SHGFI.DisplayName | SHGFI.PIDL)) != System.IntPtr.Zero)
                {
                    return info.szDisplayName;
                }
                else
                {
                    return null;
                }
            }
            finally
            {
                if (pIdl != IntPtr.Zero)
                {
                    ILFree(pIdl);
                }
            }
        }

        public static BitmapImage GetIconImage(Environment.SpecialFolder specialFolder, bool large)
        {
            Icon icon = ShellHelper.GetIcon(specialFolder, large);
            if (icon == null)
            {
                return null;
            }

            Bitmap iconBitmap = icon.ToBitmap();
            MemoryStream stream = new MemoryStream();
            // PNG keeps the icon's transparency. The stream is rewound because Save leaves its
            // position at the end, and BitmapImage reads from the current position.
            iconBitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
            BitmapImage iconImage = new BitmapImage();
            iconImage.BeginInit();
            stream.Seek(0, SeekOrigin.Begin);
            iconImage.StreamSource = stream;
            // The image is not frozen, so WPF allows its use only on the thread that created it.
            iconImage.EndInit();
            return iconImage;
        }

        public static BitmapImage GetIconImage(string path, bool large)
        {
            Icon icon = ShellHelper.GetIcon(path, large);
            if (icon == null)
            {
                return null;
            }

            Bitmap iconBitmap = icon.ToBitmap();
            // Same conversion as the SpecialFolder overload, starting from a path's icon.
            MemoryStream stream = new MemoryStream();
            iconBitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
            BitmapImage iconImage = new BitmapImage();
            iconImage.BeginInit();
            stream.Seek(0, SeekOrigin.Begin);
            iconImage.StreamSource = stream;
            iconImage.EndInit();
            return iconImage;
        }
        #endregion
    }
}
