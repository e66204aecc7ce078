/*
 * Declarations for calling user32's AdjustWindowRectEx: a sequential RECT in the Win32 layout, and
 * flag enums whose values are Win32 window style and extended style bits. The call enlarges a
 * client rectangle in place to the window rectangle that those styles and an optional menu need.
 */
using System;
using System.Runtime.InteropServices;

namespace Telranix.MediaExpert.Viewer
{
    /// <summary>The user32 call and Win32 types the viewer uses to size its window around the image.</summary>
    public static class Api
    {
        /// <summary>
        /// Sequential layout keeps the four ints in the order left, top, right, bottom, as the
        /// native RECT expects when it is passed by ref.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;

            public RECT(int left, int top, int right, int bottom)
            {
                this.left = left;
                this.top = top;
                this.right = right;
                this.bottom = bottom;
            }
        }

        /// <summary>
        /// The Flags attribute lets styles be combined with |, for example WS_BORDER | WS_SYSMENU.
        /// </summary>
        [Flags]
        public enum WindowStyle : uint
        {
            WS_TABSTOP = 0x00010000,
            WS_GROUP = 0x00020000,
            WS_THICKFRAME = 0x00040000,
            WS_SYSMENU = 0x00080000,
            WS_DLGFRAME = 0x00400000,
            WS_BORDER = 0x00800000,
            WS_CLIPCHILDREN = 0x02000000,
            WS_CLIPSIBLINGS = 0x04000000,
            WS_VISIBLE = 0x10000000
        }

        [Flags]
        public enum WindowsExtendedStyle : uint
        {
            WS_EX_WINDOWEDGE = 0x00000100,
            WS_EX_APPWINDOW = 0x00040000
        }

        /// <summary>
        /// SetLastError lets Marshal.GetLastWin32Error report the cause when the call returns
        /// false; the return value is marshalled as a four-byte Win32 BOOL.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool AdjustWindowRectEx(ref RECT lpRect, WindowStyle dwStyle, bool bMenu, WindowsExtendedStyle dwExStyle);
    }
}
