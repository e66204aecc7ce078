/*
 * Wraps a native online-registration library for a desktop program: three Unicode structs mirror
 * its data blocks, and extern declarations bind its entry points by exact name with the stdcall
 * convention. An OLR instance stores only a key name, a parent window handle and a product title,
 * and all three live in static fields, so every instance shares the last values written.
 * OnLineRegister runs one pass in a fixed order. It closes the spy for the product title, loads
 * the parameters and user data for the key, and opens the registration window. It then turns the
 * spy on or off according to the code that window returns.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace AlraVik
{
    public class OLR
    {

        /// <summary>
        /// Parameter block that OnLineRegister reads with OLR_GetParam and hands back through
        /// OLR_OpenOLR. The layout is sequential with Unicode strings, so each ByValTStr field sits
        /// inline as SizeConst two-byte characters, and the last one is kept for the terminating
        /// null.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct OLRINFO
        {
            [MarshalAs(UnmanagedType.I4)]
            public int dwSize;

            /// <summary>
            /// Holds 16 characters inline, so a managed string longer than 15 characters is cut
            /// when it is marshaled to native memory.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string szVersion;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string szProductVersion;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string szURL;

            [MarshalAs(UnmanagedType.I4)]
            public int dwDelay;

            [MarshalAs(UnmanagedType.I4)]
            public int dwBlindRetries;

            [MarshalAs(UnmanagedType.I4)]
            public int blnOLRSpy;

            [MarshalAs(UnmanagedType.I4)]
            public int dwExecCount;
        }


        /// <summary>
        /// Sequential block made of a size field, a flag and three timer values, laid out with the
        /// same rules as OLRINFO.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct OLRSPYINFO
        {
            [MarshalAs(UnmanagedType.I4)]
            public int dwSize;

            /// <summary>
            /// UnmanagedType.Bool marshals as a 4-byte Win32 BOOL, so this field has the same width
            /// as the integer fields around it.
            /// </summary>
            [MarshalAs(UnmanagedType.Bool)]
            public bool blnShowIcon;

            [MarshalAs(UnmanagedType.I4)]
            public int dwTimerLaunch;

            [MarshalAs(UnmanagedType.I4)]
            public int dwTimerClose;

            [MarshalAs(UnmanagedType.I4)]
            public int dwTimerLoop;
        }


        /// <summary>
        /// Registration states. OnLineRegister switches on the literal values 0, 1 and 2 that these
        /// three share, and treats -1 like any other unmatched code.
        /// </summary>
        private const int OLR_CANNOT_REGISTERED = -1;
        private const int OLR_NOT_REGISTERED = 0;
        private const int OLR_ALREADY_REGISTERED = 1;
        private const int OLR_NEWLY_REGISTERED = 2;

        /// <summary>
        /// Open modes for the dwTypeOLR argument of OLR_OpenOLR. OnLineRegister passes 1 when
        /// called from a menu and 2 otherwise.
        /// </summary>
        private const int OLR_OPEN_MANUAL = 1;
        private const int OLR_OPEN_AUTO = 2;
        private const int OLR_OPEN_SPY = 3;
        private const int OLR_OPEN_INSTALL = 4;
        private const int OLR_OPEN_REPUBLISH = 5;

        /// <summary>
        /// Install modes, small enough to fit the single byte taken by USERINFO.byInstallMode and
        /// OLR_UpdateModeInstall.
        /// </summary>
        private const int OLR_INSTALL_MODE_UNKNOWN = 0;
        private const int OLR_INSTALL_MODE_COMPLETE = 1;
        private const int OLR_INSTALL_MODE_UPDATE = 2;
        private const int OLR_INSTALL_MODE_DEMO = 3;
        private const int OLR_INSTALL_MODE_ADD_USER = 4;

        private const int OLR_UPDATE_MODE_NEW_REGISTER = 1;
        private const int OLR_UPDATE_MODE_REGISTER_NOW = 2;

        /// <summary>
        /// These are counted values 1 to 3, not single bits. Combining them with OR does not give
        /// distinct codes, because INIT_DATA | REINIT_DATA equals UPDATE_DATA.
        /// </summary>
        private const int OLR_INIT_DATA = 0x00000001;
        private const int OLR_REINIT_DATA = 0x00000002;
        private const int OLR_UPDATE_DATA = 0x00000003;
        private const int OLR_CONNEXION_CONFIGURED = 0x00000001;
        private const int OLR_CONNEXION_ACTIVED = 0x00000002;

        /// <summary>
        /// Single-bit values (1, 2, 4, 8) that can be OR'd together without overlap. OnLineRegister
        /// passes 0, the value of OLR_NOFLAG.
        /// </summary>
        private const int OLR_NOFLAG = 0x00000000;
        private const int OLR_FORCE_REGISTRATION = 0x00000001;
        private const int OLR_FORCE_TEXT_CLOSE = 0x00000002;
        private const int OLR_FORCE_TEXT_DONOTREGISTER = 0x00000004;
        private const int OLR_FORCE_TEXT_EXIT = 0x00000008;

        /// <summary>
        /// Shared by every OLR instance. Both constructors and the property setters overwrite these
        /// fields, so the most recently configured instance decides the key, title and window that
        /// OnLineRegister uses.
        /// </summary>
        private static string _szKeyName;
        /// <summary>
        /// Starts empty and is handed to OLR_CloseSpy by OnLineRegister, so set szTitleProd before
        /// calling that method.
        /// </summary>
        private static string _szAppTitle = "";
        private static IntPtr _hWnd;

        /// <summary>
        /// User and product record exchanged with the Init/Get/Set info calls and OLR_OpenOLR.
        /// Every string is an inline fixed-length Unicode buffer, so longer values are truncated;
        /// for example, a 40-character email becomes 31 characters in the 32-character szEmail
        /// buffer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct USERINFO
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string szNom;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string szPrenom;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string szSociete;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string szFonction;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string szAdresse;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string szVille;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string szPays;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string szEmail;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string szTelephone;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string szFax;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string szCodePostal;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string szNumMaster;

            /// <summary>
            /// OnLineRegister passes this field, after OLR_GetInfo and OLR_OpenOLR have had the
            /// record, to OLR_EnableSpy as the product name.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string szNameSoftware;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string szDisplaySoftware;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string szVersionSoftware;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string szLanguage;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string szNumLicense;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string szNumberOfPost;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string szTypeOfProduct;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string szVersionOs;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string szRemarque;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 2)]
            public string szDisableModem;

            /// <summary>
            /// One byte holding an OLR_INSTALL_MODE_* value. Its offset depends on the sizes of
            /// every string buffer before it, so changing any SizeConst above moves it.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public byte byInstallMode;

            /// <summary>
            /// Fills out the rest of the record, so its length must stay in step with the native
            /// definition for the total size to match.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 189)]
            public string szReserve;
        };

		/// <summary>
		/// Each entry point below uses exact-name binding, stdcall and wide-character strings.
		/// Because SetLastError is on, a caller can read the native error with
		/// Marshal.GetLastWin32Error after a false return.
		/// </summary>
		[DllImport("OLRegistu.dll",EntryPoint="OLR_InitInfo",SetLastError=true,CharSet=System.Runtime.InteropServices.CharSet.Unicode,ExactSpelling=true,CallingConvention=System.Runtime.InteropServices.CallingConvention.StdCall)]
		public static extern bool OLR_InitInfo([MarshalAs(UnmanagedType.LPWStr)]string pszRegPath,ref USERINFO pUserInfo,int dwParam);

		[DllImport("OLRegistu.dll",EntryPoint="OLR_GetInfo",SetLastError=true,CharSet=CharSet.Unicode,ExactSpelling=true,CallingConvention=CallingConvention.StdCall)]
		public static extern bool OLR_GetInfo([MarshalAs(UnmanagedType.LPWStr)]string pszRegPath,ref USERINFO pUserInfo);

		[DllImport("OLRegistu.dll",EntryPoint="OLR_SetInfo",SetLastError=true,CharSet=CharSet.Unicode,ExactSpelling=true,CallingConvention=CallingConvention.StdCall)]
		public static extern bool OLR_SetInfo([MarshalAs(UnmanagedType.LPWStr)]string pszRegPath,ref USERINFO pUserInfo);

		[DllImport("OLRegistu.dll",EntryPoint="OLR_GetUserInfo",SetLastError=true,CharSet=CharSet.Unicode,ExactSpelling=true,CallingConvention=CallingConvention.StdCall)]
		public static extern bool OLR_GetUserInfo([MarshalAs(UnmanagedType.LPWStr)]string pszRegPath,ref USERINFO pUserInfo);

		[DllImport("OLRegistu.dll",EntryPoint="OLR_SetUserInfo",SetLastError=true,CharSet=CharSet.Unicode,ExactSpelling=true,CallingConvention=CallingConvention.StdCall)]
		public static extern bool OLR_SetUserInfo([MarshalAs(UnmanagedType.LPWStr)]string pszRegPath,ref USERINFO pUserInfo);

		[DllImport("OLRegistu.dll",EntryPoint="OLR_GetProductInfo",SetLastError=true,CharSet=CharSet.Unicode,ExactSpelling=true,CallingConvention=CallingConvention.StdCall)]
		public static extern bool OLR_GetProductInfo([MarshalAs(UnmanagedType.LPWStr)]string pszRegPath,ref USERINFO pUserInfo);

		[DllImport("OLRegistu.dll",EntryPoint="OLR_SetProductInfo",SetLastError=true,CharSet=CharSet.Unicode,ExactSpelling=true,CallingConvention=CallingConvention.StdCall)]
		public static extern bool OLR_SetProductInfo([MarshalAs(UnmanagedType.LPWStr)]string pszRegPath,ref USERINFO pUserInfo);

		[DllImport("OLRegistu.dll",EntryPoint="OLR_InitParam",SetLastError=true,CharSet=CharSet.Unicode,ExactSpelling=true,CallingConvention=CallingConvention.StdCall)]
		public static extern bool OLR_InitParam([MarshalAs(UnmanagedType.LPWStr)]string pszRegPath,ref OLRINFO pOlrInfo,int dwParam);

		[DllImport("OLRegistu.dll",EntryPoint="OLR_GetParam",SetLastError=true,CharSet=CharSet.Unicode,ExactSpelling=true,CallingConvention=CallingConvention.StdCall)]
		public static extern bool OLR_GetParam([MarshalAs(UnmanagedType.LPWStr)]string pszRegPath,[MarshalAs(UnmanagedType.Struct)]ref OLRINFO pOlrInfo);

		[DllImport("OLRegistu.dll",EntryPoint="OLR_SetParam",SetLastError=true,CharSet=CharSet.Unicode,ExactSpelling=true,CallingConvention=CallingConvention.StdCall)]
		public static extern bool OLR_SetParam([MarshalAs(UnmanagedType.LPWStr)]string pszRegPath,ref OLRINFO pOlrInfo);

		[DllImport("OLRegistu.dll",EntryPoint="OLR_IsSpy",SetLastError=true,CharSet=CharSet.Unicode,ExactSpelling=true,CallingConvention=CallingConvention.StdCall)]
		public static extern bool OLR_IsSpy([MarshalAs(UnmanagedType.LPWStr)]string pszRegPath,ref OLRINFO pOlrInfo);

		[DllImport("OLRegistu.dll",EntryPoint="OLR_EnableSpy",SetLastError=true,CharSet=CharSet.Unicode,ExactSpelling=true,CallingConvention=CallingConvention.StdCall)]
		public static extern bool OLR_EnableSpy([MarshalAs(UnmanagedType.LPWStr)]string pszRegPath,[MarshalAs(UnmanagedType.LPWStr)]string pszAppPath, [MarshalAs(UnmanagedType.LPWStr)]string pszProductName,bool blnEnable);

		[DllImport("OLRegistu.dll",EntryPoint="OLR_IsRegistered",SetLastError=true,CharSet=CharSet.Unicode,ExactSpelling=true,CallingConvention=CallingConvention.StdCall)]
		public static extern bool OLR_IsRegistered([MarshalAs(UnmanagedType.LPWStr)]string pszRegPath);

		[DllImport("OLRegistu.dll",EntryPoint="OLR_Register",SetLastError=true,CharSet=CharSet.Unicode,ExactSpelling=true,CallingConvention=CallingConvention.StdCall)]
		public static extern bool OLR_Register([MarshalAs(UnmanagedType.LPWStr)]string pszRegPath);

		[DllImport("OLRegistu.dll",EntryPoint="OLR_OpenSpy",SetLastError=true,CharSet=CharSet.Unicode,ExactSpelling=true,CallingConvention=CallingConvention.StdCall)]
		public static extern bool OLR_OpenSpy([MarshalAs(UnmanagedType.LPWStr)]string pszRegPath,[MarshalAs(UnmanagedType.LPWStr)]string pszPathFolder, [MarshalAs(UnmanagedType.LPWStr)]string pszProductName);

		[DllImport("OLRegistu.dll",EntryPoint="OLR_CloseSpy",SetLastError=true,CharSet=CharSet.Unicode,ExactSpelling=true,CallingConvention=CallingConvention.StdCall)]
		public static extern bool OLR_CloseSpy([MarshalAs(UnmanagedType.LPWStr)]string pszProductName);

		[DllImport("OLRegistu.dll",EntryPoint="OLR_SetDateRetry",SetLastError=true,CharSet=CharSet.Unicode,ExactSpelling=true,CallingConvention=CallingConvention.StdCall)]
		public static extern bool OLR_SetDateRetry([MarshalAs(UnmanagedType.LPWStr)]string pszPathReg);

		/// <summary>
		/// Returns an int code rather than a bool, and OnLineRegister reads it as a registration
		/// state. Both structs are passed by ref so the native side can write back into them.
		/// </summary>
		[DllImport("OLRegistu.dll",EntryPoint="OLR_OpenOLR",SetLastError=true,CharSet=CharSet.Unicode,ExactSpelling=true,CallingConvention=CallingConvention.StdCall)]
		public static extern int OLR_OpenOLR(IntPtr hwndParent,[MarshalAs(UnmanagedType.LPWStr)]string pszRegPath, [MarshalAs(UnmanagedType.Struct)]ref OLRINFO pOlrInfo,[MarshalAs(UnmanagedType.Struct)]ref USERINFO pUserInfo, int dwTypeOLR, int dwFlags);

		[DllImport("OLRegistu.dll",EntryPoint="OLR_IsInternetConfigured",SetLastError=true,CharSet=CharSet.Unicode,ExactSpelling=true,CallingConvention=CallingConvention.StdCall)]
		public static extern bool OLR_IsInternetConfigured();

		[DllImport("OLRegistu.dll",EntryPoint="OLR_UpdateModeInstall",SetLastError=true,CharSet=CharSet.Unicode,ExactSpelling=true,CallingConvention=CallingConvention.StdCall)]
		public static extern bool OLR_UpdateModeInstall([MarshalAs(UnmanagedType.LPWStr)]string pszRegPath,byte byInstallMode,int dwNewRegistration);

        public IntPtr hWnd
        {
            get
            {
                return OLR._hWnd;
            }
            set
            {
                OLR._hWnd = value;
            }
        }
        public string szKeyName
        {
            get
            {
                return OLR._szKeyName;
            }
            set
            {
                OLR._szKeyName = value;
            }
        }
        /// <summary>
        /// Exposes the product title under a name that differs from its backing field. This is the
        /// value OnLineRegister gives to OLR_CloseSpy.
        /// </summary>
        public string szTitleProd
        {
            get
            {
                return OLR._szAppTitle;
            }
            set
            {
                OLR._szAppTitle = value;
            }
        }

        /// <summary>
        /// Resets the shared parent handle to IntPtr.Zero, even if an earlier instance had set one,
        /// so the registration window gets no owner.
        /// </summary>
        public OLR(string KeyName)
        {
            this.szKeyName = KeyName;
            OLR._hWnd = IntPtr.Zero;
        }

        /// <summary>
        /// Replaces the shared handle for every instance, not just this one.
        /// </summary>
        public OLR(string KeyName, IntPtr hWnd)
        {
            this.szKeyName = KeyName;
            OLR._hWnd = hWnd;
        }

        /// <summary>
        /// Returns false only when an exception escapes, such as a missing DLL or entry point,
        /// after writing it to the console. The bool results of the native calls are ignored, so a
        /// call that returns false still leads to true.
        /// </summary>
        public bool OnLineRegister(bool bMenu)
        {
            // Both structs start zeroed with null strings. They are passed by reference so the
            // native calls can fill them before OLR_OpenOLR reads them, which is why the call
            // order below must be kept.
            OLR.OLRINFO olrInfo = default(OLR.OLRINFO);
            OLR.USERINFO userInfo = default(OLR.USERINFO);
            try
            {
                OLR.OLR_CloseSpy(OLR._szAppTitle);
                OLR.OLR_GetParam(OLR._szKeyName, ref olrInfo);
                OLR.OLR_GetInfo(OLR._szKeyName, ref userInfo);
                // The -1 is overwritten on either branch. bMenu true opens mode 1
                // (OLR_OPEN_MANUAL) and false opens mode 2 (OLR_OPEN_AUTO), both with no flags.
                int num = -1;
                if (bMenu)
                {
                    num = OLR.OLR_OpenOLR(OLR._hWnd, OLR._szKeyName, ref olrInfo, ref userInfo, 1, 0);
                }
                else
                {
                    num = OLR.OLR_OpenOLR(OLR._hWnd, OLR._szKeyName, ref olrInfo, ref userInfo, 2, 0);
                }
                switch (num)
                {
                    // For code 0, the entry assembly's full path is checked with OLR_IsSpy against
                    // olrInfo, and a true answer enables the spy for that path and product.
                    // GetEntryAssembly returns null when managed code was started from unmanaged
                    // code, and the resulting exception becomes a false return.
                    case 0:
                        {
                            string fullPath = Path.GetFullPath(Assembly.GetEntryAssembly().Location);
                            if (OLR.OLR_IsSpy(fullPath, ref olrInfo))
                            {
                                OLR.OLR_EnableSpy(OLR._szKeyName, fullPath, userInfo.szNameSoftware, true);
                            }
                            break;
                        }
                    // Code 1 leaves the spy state unchanged.
                    case 1:
                        break;
                    // Code 2 switches the spy off; no application path is needed for that, so null
                    // is passed.
                    case 2:
                        OLR.OLR_EnableSpy(OLR._szKeyName, null, userInfo.szNameSoftware, false);
                        break;
                    // Any other code, including -1, does nothing further.
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return false;
            }
            return true;
        }
    }
}
