using System;
using System.Runtime.InteropServices;

namespace BRAVATRO.Shell.Interop
{
    /// <summary>The data of a WM_COPYDATA message (COPYDATASTRUCT) that another program sends to the main window: its
    /// text is a command line such as "-file photo.jpg -crop".</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PeProcessCopyDataStruct
    {
        public IntPtr DwData;
        public int CbData;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string LpData;
    }
}
