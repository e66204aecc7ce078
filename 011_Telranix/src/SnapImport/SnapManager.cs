/*
 * Wraps a native licensing library (snapu.dll) for managed callers: SNInfo mirrors the native
 * record that the library fills, and the static SnapMapping class keeps the product Guid, key
 * name, owner window handle and a cached SNInfo that the library calls read or fill. Callers set
 * Guid and KeyName, and optionally hWnd, before anything else. They then add or replace serials
 * through the Snadd wrappers, which differ only in the flag they pass. GetSNI refreshes the cached
 * record from the library, and Check, IsFullProduct and IsInTrialPeriod each call it and test its
 * state, error and install-mode fields. ActivProd and ActivProdEx start activation against the
 * stored owner window and report success as a nonzero return.
 */
namespace SnapImport
{
    using System;

    using System.Runtime.InteropServices;

    ///<summary>
    ///  serial number information filled in by the licensing library.
    ///</summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct SNInfo
    {
        /// <summary>
        /// Sequential layout with an Ansi charset means field order and sizes here must match the
        /// native record exactly, since moving or retyping a field shifts every later offset.
        /// KeyString is marshaled as an inline 64-byte buffer, so a longer key is cut to 63
        /// characters to leave room for the terminator.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public String KeyString;

        // --------- Misc info
        [MarshalAs(UnmanagedType.I4)]
        public int SNState;

        /// <summary>
        /// Version through InstallMode are each one unsigned byte (U1) in the native record, as are
        /// ExpireMode and ExpireValue further down, so none of them is widened to an int.
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public byte Version;

        [MarshalAs(UnmanagedType.U1)]
        public byte ProductType;

        [MarshalAs(UnmanagedType.U1)]
        public byte ProductCode;

        [MarshalAs(UnmanagedType.U1)]
        public byte Language;

        [MarshalAs(UnmanagedType.U1)]
        public byte Company;

        [MarshalAs(UnmanagedType.U1)]
        public byte InstallMode;

        [MarshalAs(UnmanagedType.U4)]
        public UInt32 Users;

        // --------- Activation info
        [MarshalAs(UnmanagedType.I4)]
        public int APState;

        /// <summary>
        /// Check, IsFullProduct and IsInTrialPeriod all require this to be zero, so any nonzero
        /// SNError makes all three return false.
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public UInt32 SNError;

        [MarshalAs(UnmanagedType.U4)]
        public UInt32 APError;

        // --------- Expire info
        [MarshalAs(UnmanagedType.U1)]
        public byte ExpireMode;

        [MarshalAs(UnmanagedType.U1)]
        public byte ExpireValue;

        /// <summary>
        /// Embedded by value as a nested struct, so its own layout also decides the offsets of
        /// DaysLeft and every field after it.
        /// </summary>
        [MarshalAs(UnmanagedType.Struct)]
        public SYSTEMTIME ExpireTime;

        [MarshalAs(UnmanagedType.U4)]
        public UInt32 DaysLeft;

        [MarshalAs(UnmanagedType.U4)]
        public UInt32 CustomData;

        // ---------
        [MarshalAs(UnmanagedType.U2)]
        public UInt16 SNLibraryVersion;

        /// <summary>
        /// Resets every field to zero, and KeyString to an empty string, except ExpireTime, which
        /// keeps its current value.
        /// </summary>
        public void Zero()
        {
            this.KeyString = string.Empty;
            this.SNState = this.APState = 0;
            this.Version =
                this.ProductType =
                this.ProductCode =
                this.Language =
                this.Company =
                this.InstallMode =
                this.ExpireMode =
                this.ExpireValue = 0;
            this.Users = this.SNError = this.APError = this.DaysLeft = this.CustomData = 0;
            this.SNLibraryVersion = 0;
        }

        /// <summary>
        /// Writes each field to the Ods.Dbs debug output, one line per field, in the form
        /// "[callerFn] &gt; sniName.Field == value"; the two arguments only label the output. For
        /// example, callerFn "Init" and sniName "sni" with SNState 1 give "[Init] &gt; sni.SNState
        /// == 1".
        /// </summary>
        public void ODS([MarshalAs(UnmanagedType.LPTStr)] string callerFn, [MarshalAs(UnmanagedType.LPTStr)] string sniName)
        {
            // KeyString is wrapped in parentheses so that an empty key still shows as "()" rather
            // than as a blank value.
            var t = string.Format("[{0}] > {1}.KeyString == ({2})", callerFn, sniName, this.KeyString);
            Ods.Dbs.ODS(t);
            t = string.Format("[{0}] > {1}.SNState == {2}", callerFn, sniName, this.SNState);
            Ods.Dbs.ODS(t);
            t = string.Format("[{0}] > {1}.Version == {2}", callerFn, sniName, this.Version);
            Ods.Dbs.ODS(t);
            t = string.Format("[{0}] > {1}.ProductType == {2}", callerFn, sniName, this.ProductType);
            Ods.Dbs.ODS(t);
            t = string.Format("[{0}] > {1}.ProductCode == {2}", callerFn, sniName, this.ProductCode);
            Ods.Dbs.ODS(t);
            t = string.Format("[{0}] > {1}.Language == {2}", callerFn, sniName, this.Language);
            Ods.Dbs.ODS(t);
            t = string.Format("[{0}] > {1}.Company == {2}", callerFn, sniName, this.Company);
            Ods.Dbs.ODS(t);
            t = string.Format("[{0}] > {1}.InstallMode == {2}", callerFn, sniName, this.InstallMode);
            Ods.Dbs.ODS(t);
            t = string.Format("[{0}] > {1}.Users == {2}", callerFn, sniName, this.Users);
            Ods.Dbs.ODS(t);
            t = string.Format("[{0}] > {1}.APState == {2}", callerFn, sniName, this.APState);
            Ods.Dbs.ODS(t);
            t = string.Format("[{0}] > {1}.SNError == {2}", callerFn, sniName, this.SNError);
            Ods.Dbs.ODS(t);
            t = string.Format("[{0}] > {1}.APError == {2}", callerFn, sniName, this.APError);
            Ods.Dbs.ODS(t);
            t = string.Format("[{0}] > {1}.ExpireMode == {2}", callerFn, sniName, this.ExpireMode);
            Ods.Dbs.ODS(t);
            t = string.Format("[{0}] > {1}.ExpireValue == {2}", callerFn, sniName, this.ExpireValue);
            Ods.Dbs.ODS(t);
            // ExpireTime prints itself through its own ODS method, given the same caller name and
            // a label such as "sni.ExpireTime" built from sniName.
            t = string.Format("{0}.ExpireTime", sniName);
            this.ExpireTime.ODS(callerFn, t);
            t = string.Format("[{0}] > {1}.DaysLeft == {2}", callerFn, sniName, this.DaysLeft);
            Ods.Dbs.ODS(t);
            t = string.Format("[{0}] > {1}.CustomData == {2}", callerFn, sniName, this.CustomData);
            Ods.Dbs.ODS(t);
            // The {2:X} format writes the library version in hexadecimal without a prefix, so
            // 0x0102 (258) appears as 102.
            t = string.Format("[{0}] > {1}.SNLibraryVersion == {2:X}", callerFn, sniName, this.SNLibraryVersion);
            Ods.Dbs.ODS(t);
        }
    }

    ///<summary>
    ///  this is the class that contains all the needed to activate your product
    ///  as long as the product was registered and the serial number provided had
    ///  the right number of authorization to do so.
    ///
    /// </summary>
    public static class SnapMapping
    {
        ///<summary>
        ///  add number replace all number
        ///</summary>
        public const int SN_FLAG_ADD_NUMBER_REPLACE_EXISTING = 1;

        ///<summary>
        ///  replace number only at the end if all number is verify
        ///</summary>
        public const int SN_FLAG_ADD_NUMBER_DELETE_ALL = 2;

        ///<summary>
        ///  add number only add number if all number is verify
        ///</summary>
        public const int SN_FLAG_ADD_NUMBER_WITH_OLR = 8;

        /// <summary>
        /// Combines the three add flags: 1 | 2 | 8 gives 11.
        /// </summary>
        public const int SN_FLAG_ADD_NUMBER_ALL = SN_FLAG_ADD_NUMBER_REPLACE_EXISTING | SN_FLAG_ADD_NUMBER_DELETE_ALL | SN_FLAG_ADD_NUMBER_WITH_OLR;
        /// <summary>
        /// IsFullProduct and IsInTrialPeriod compare InstallMode with the literals 1 and 3, which
        /// equal INSTALL_MODE_COMPLETE and INSTALL_MODE_DEMO here.
        /// </summary>
        public const int INSTALL_MODE_UNKNOWN = 0;
        public const int INSTALL_MODE_COMPLETE = 1;
        public const int INSTALL_MODE_UPDATE = 2;
        public const int INSTALL_MODE_DEMO = 3;
        public const int INSTALL_MODE_ADD_USER = 4;
        public const int INSTALL_MODE_REISSUE = 5;
        public const int INSTALL_MODE_OEM = 6;
        public const int PRODUCTTYPE_UNKNOWN = 0;
        public const int PRODUCTTYPE_SINGLE_USER = 1;
        public const int PRODUCTTYPE_NETWORK = 2;
        public const int PRODUCTTYPE_LICENSE = 3;
        public const int PRODUCTTYPE_OEM_EX_CODE = 4;
        public const int EXPIRE_UNKNOWN = 0;
        public const int EXPIRE_COUNT_RUNS = 1;
        public const int EXPIRE_TIME_WEEKS = 2;
        public const int EXPIRE_TIME_DAYS = 3;
        public const int EXPIRE_SIZE_MO = 4;
        public const int EXPIRE_LENGTH_MN = 5;
        public const int EXPIRE_SIZE_100MO = 6;
        public const int EXPIRE_COUNT_TRANSAC = 7;

        // ---------
        public const uint EXPROPAP_DO_NOT_CLOSE = 0x80000000;

        /// <summary>
        /// Product identifier handed to Snadd, Snap and GetSnap; it starts empty, so it must be set
        /// through Guid before those calls carry a real product.
        /// </summary>
        private static string _Guid = string.Empty;

        /// <summary>
        /// Key name passed to every library call, including SnapEx; it also starts empty.
        /// </summary>
        private static string _KeyName = string.Empty;
        /// <summary>
        /// Owner window handle passed to Snap and SnapEx; the hWnd setter keeps it either a live
        /// window or IntPtr.Zero.
        /// </summary>
        private static IntPtr _hWnd = IntPtr.Zero;
        /// <summary>
        /// Cached serial record shared by GetSNI and ActivProd, which both pass it by ref so that
        /// the library can overwrite it in place.
        /// </summary>
        private static SNInfo _SNI = new SNInfo();

        //
        // *********** functions property ********
        //
        public static bool ActivProdFlag { get; set; }

        public static string Guid
        {
            get { return _Guid; }
            set { _Guid = value; }
        }

        public static string KeyName
        {
            get { return _KeyName; }
            set { _KeyName = value; }
        }

        public static IntPtr hWnd
        {
            get { return _hWnd; }

            set
            {
                // IsWindow rejects handles that do not identify an existing window, so a stale or
                // closed handle is stored as IntPtr.Zero instead.
                _hWnd = (IsWindow(value)) ? value : IntPtr.Zero;
            }
        }

        public static SNInfo SNI
        {
            get
            {
                // SNInfo is a struct, so this returns a copy of the cache: changing it leaves _SNI
                // untouched, and it holds only what the last GetSNI or ActivProd call wrote, with
                // no fresh query.
                return _SNI;
            }
        }

        //
        // *********** fonctions DLL ********
        //
        [DllImport("snapu.dll", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Snadd([MarshalAs(UnmanagedType.LPStr)] string guid, [MarshalAs(UnmanagedType.LPStr)] string keystring, [MarshalAs(UnmanagedType.I4)] int code, [MarshalAs(UnmanagedType.LPStr)] string keyname);

        /// <summary>
        /// Snap takes the cached record by ref, letting the native code write into _SNI;
        /// SetLastError keeps the native error code available through Marshal.GetLastWin32Error
        /// after each call.
        /// </summary>
        [DllImport("snapu.dll", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern int Snap([MarshalAs(UnmanagedType.LPStr)] string guid, [MarshalAs(UnmanagedType.Struct)] ref SNInfo info, [MarshalAs(UnmanagedType.U4)] uint param, [MarshalAs(UnmanagedType.LPStr)] string keyname, [MarshalAs(UnmanagedType.SysUInt)] IntPtr handle, [MarshalAs(UnmanagedType.I4)] int timer);

        [DllImport("snapu.dll", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetSnap([MarshalAs(UnmanagedType.LPStr)] string guid, [MarshalAs(UnmanagedType.LPStr)] string keyname, [MarshalAs(UnmanagedType.Struct)] ref SNInfo info);

        /// <summary>
        /// Bound to the native export ActivProdEx; ExactSpelling stops the runtime from trying A-
        /// or W-suffixed names, so the entry point must match exactly.
        /// </summary>
        [DllImport("snapu.dll", EntryPoint = "ActivProdEx", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern int SnapEx([MarshalAs(UnmanagedType.LPStr)] string keyname, [MarshalAs(UnmanagedType.SysUInt)] IntPtr handle, [MarshalAs(UnmanagedType.U4)] uint param, [MarshalAs(UnmanagedType.I4)] int timer);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool IsWindow(IntPtr handle);

        /// <summary>
        /// Add a serial key
        /// </summary>
        /// <param name="serial"></param>
        /// <returns>the result of the library call.</returns>
        public static int AddSerial(string serial)
        {
            // Flag 0 sets none of the SN_FLAG bits.
            return Snadd(_Guid, serial, 0, _KeyName);
        }

        public static int AddSerialFull(string serial)
        {
            return Snadd(_Guid, serial, SN_FLAG_ADD_NUMBER_WITH_OLR, _KeyName);
        }

        /// <summary>
        /// Add a serial and delete all others registered serials.
        /// </summary>
        /// <param name="serial"></param>
        /// <returns>the result of the library call.</returns>
        public static int ReplaceSerial2(string serial)
        {
            return Snadd(_Guid, serial, SN_FLAG_ADD_NUMBER_DELETE_ALL, _KeyName);
        }

        /// <summary>
        /// Add a serial, replacing an existing one.
        /// </summary>
        /// <param name="serial"></param>
        /// <returns>the result of the library call.</returns>
        public static int ReplaceSerial(string serial)
        {
            return Snadd(_Guid, serial, SN_FLAG_ADD_NUMBER_REPLACE_EXISTING, _KeyName);
        }

        /// <summary>
        /// Passes serialFlag through unchanged, so callers can combine bits; for example,
        /// SN_FLAG_ADD_NUMBER_DELETE_ALL | SN_FLAG_ADD_NUMBER_WITH_OLR gives 10.
        /// </summary>
        public static int AddSerialEx(string serial, int serialFlag)
        {
            return Snadd(_Guid, serial, serialFlag, _KeyName);
        }

        /// <summary>
        /// Reads the serial information for the current key name.
        /// </summary>
        /// <returns>the serial information.</returns>
        public static SNInfo GetSNI()
        {
            // GetSnap fills _SNI through the ref parameter, and the returned value is a copy of
            // the updated cache, so SNI also shows the new data afterwards.
            GetSnap(_Guid, _KeyName, ref _SNI);
            return _SNI;
        }

        public static bool ActivProd()
        {
            // Passes 1 as param and -2 as timer, along with the stored owner window; the library
            // writes into _SNI during the call, and any nonzero return counts as success.
            int cr = Snap(_Guid, ref _SNI, 1, _KeyName, _hWnd, -2);
            return (cr != 0);
        }

        public static bool ActivProdEx()
        {
            // EXPROPAP_DO_NOT_CLOSE sets only the top bit (0x80000000) of param. Unlike ActivProd,
            // this call neither takes the Guid nor passes _SNI, so the cached record is not
            // updated; call GetSNI afterwards to read the new state.
            int cr = SnapEx(_KeyName, _hWnd, EXPROPAP_DO_NOT_CLOSE, -2);
            return (cr != 0);
        }

        public static bool Check()
        {
            SNInfo sni = GetSNI();
            // Each call queries the library again, and the test matches IsFullProduct: SNState 1,
            // SNError 0 and InstallMode 1.
            return (sni.SNState == 1 && sni.SNError == 0 && sni.InstallMode == 1);
        }

        public static bool IsFullProduct()
        {
            SNInfo sni = GetSNI();
            // A state of 1 with no error is the shared condition; the install mode then separates
            // a full product (1) from a trial (3).
            bool b = (sni.SNState == 1 && sni.SNError == 0);
            return (b && sni.InstallMode == 1);
        }

        public static bool IsInTrialPeriod()
        {
            SNInfo sni = GetSNI();
            bool b = (sni.SNState == 1 && sni.SNError == 0);
            // Any other install mode, or a nonzero SNError, returns false.
            return (b && sni.InstallMode == 3);
        }
    }
}
