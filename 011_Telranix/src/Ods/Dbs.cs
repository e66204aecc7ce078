/*
 * Finds or starts a companion window of class "Dbs" and passes strings to a native library through
 * ODS. Open first looks for an existing window and maximizes it. If none is found and Path is set,
 * Open starts that program maximized and keeps its main window handle. One static field holds this
 * handle and is shared by Open, hWnd and ShowWindow(int), so Open must run before ShowWindow can
 * act on any window.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;



namespace Ods
{
    class Dbs
    {
        /// <summary>
        /// Win32 ShowWindow command values; Open uses SW_MAXIMIZE on a window it finds.
        /// </summary>
        public const int SW_HIDE = 0;
        public const int SW_SHOWNORMAL = 1;
        public const int SW_NORMAL = 1;
        public const int SW_SHOWMINIMIZED = 2;
        public const int SW_SHOWMAXIMIZED = 3;
        public const int SW_MAXIMIZE = 3;
        public const int SW_SHOWNOACTIVATE = 4;
        public const int SW_SHOW = 5;
        public const int SW_MINIMIZE = 6;
        public const int SW_SHOWMINNOACTIVE = 7;
        public const int SW_SHOWNA = 8;
        public const int SW_RESTORE = 9;
        public const int SW_SHOWDEFAULT = 10;
        public const int SW_FORCEMINIMIZE = 11;
        public const int SW_MAX = 11;
        /// <summary>
        /// Win32 error codes that Open compares with Win32Exception.NativeErrorCode.
        /// </summary>
        public const int ERROR_FILE_NOT_FOUND = 2;
        public const int ERROR_ACCESS_DENIED = 5;

        /// <summary>
        /// Passing null as the window name matches a window of the class whatever its title.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        private static extern IntPtr FindWindowW([MarshalAs(UnmanagedType.LPTStr)] string lpszClassName, [MarshalAs(UnmanagedType.LPTStr)] string lpszWindowName);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool IsWindow(IntPtr hWnd);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        /// <summary>
        /// These two imports use the cdecl convention, unlike the stdcall user32 imports above.
        /// </summary>
        [DllImport("snapu.dll", EntryPoint = "SNAP_OpenDbs", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void OpenDbs([MarshalAs(UnmanagedType.LPTStr)] string odsTitle);

        [DllImport("snapu.dll", EntryPoint = "SNAP_ODS", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void ODS([MarshalAs(UnmanagedType.LPTStr)] string ods);

        /// <summary>
        /// Stays IntPtr.Zero until Open finds or starts a window, and goes back to zero when
        /// starting fails.
        /// </summary>
        static IntPtr _hWnd = IntPtr.Zero;
        static String _Path = String.Empty;

        public static IntPtr hWnd
        { get { return _hWnd; } }


        public static String Path
        { get { return _Path; } set { _Path = value; } }

        /// <summary>
        /// IsWindow rejects both a zero handle and one whose window has since closed, so this
        /// returns false instead of acting on a stale handle.
        /// </summary>
        public static Boolean ShowWindow(int nCmdShow)
        {
            if (!IsWindow(_hWnd))
            {
                return false;
            }
            return ShowWindow(_hWnd, nCmdShow);
        }

        public static void Open()
        {
            try
            {
                _hWnd = FindWindowW("Dbs", null);
                if (!IsWindow(_hWnd))
                {
                    // With no Path the handle stays zero and nothing is started.
                    if (!String.IsNullOrEmpty(_Path))
                    {
                        // WaitForInputIdle blocks until the new process is ready for input, so
                        // MainWindowHandle is read after its window exists. The handle can still
                        // be zero, and ShowWindow(int) then rejects it.
                        Process dbs = new Process();
				        dbs.StartInfo.FileName = _Path;
				        dbs.StartInfo.Verb = String.Empty;
				        dbs.StartInfo.CreateNoWindow = false;
				        dbs.StartInfo.WindowStyle = ProcessWindowStyle.Maximized;
                        dbs.Start();
        				dbs.WaitForInputIdle();
				        _hWnd = dbs.MainWindowHandle;
                    }
                    else
                    {
                        _hWnd = IntPtr.Zero;
                    }
                }
                else
                {
                    ShowWindow(_hWnd, SW_MAXIMIZE);
                }
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                // Only Win32Exception is caught, which Process.Start raises for a missing file (2)
                // or denied access (5). Every code ends the same way, with a zero handle, while
                // other exception types reach the caller.
                _hWnd = IntPtr.Zero;

                int ErrCode = ex.NativeErrorCode;
                switch (ErrCode)
                {
                    case ERROR_FILE_NOT_FOUND:
                        break;
                    case ERROR_ACCESS_DENIED:
                    default:
                        break;
                };
            }

            return;
        }
    }
}
