/*
 * Wraps the native registration library OLRegistu.dll for .NET: it declares the sequential Unicode
 * structures the library reads and writes, the integer codes it takes and returns, and its StdCall
 * entry points. An instance only sets three static values: the registry key path, the parent
 * window handle and the product title. Because they are static, every instance shares them and the
 * last constructor or setter wins. OnLineRegister is the one managed flow. It closes the spy by
 * title, loads parameters and user info from the key path, and opens the registration window in
 * manual or automatic mode. It then disables the spy, or may enable it, according to the returned
 * code.
 */
using System;
using System.Runtime.InteropServices;

namespace AlraVik
{
    public class OLR
    {
        #region EdistribClass
        /// <summary>
        /// Registry path passed as pszRegPath to every native call in OnLineRegister except
        /// OLR_IsSpy, which gets the executable path instead.
        /// </summary>
        static  string _szKeyName;
        /// <summary>
        /// Parent window for OLR_OpenOLR; the one-argument constructor leaves it at IntPtr.Zero, so
        /// the window opens without an owner.
        /// </summary>
        static IntPtr _hWnd;

        /// <summary>
        /// Structure OLRREGISTRY
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]             
        public struct OLRINFO
        {
            /// <summary>
            /// Field order, marshaling types and SizeConst values fix the unmanaged layout passed
            /// by ref, so changing any of them shifts every later field the native side reads.
            /// </summary>
            [MarshalAs(UnmanagedType.I4)]
            public int dwSize;
            /// <summary>
            /// With ByValTStr and CharSet.Unicode this is an inline buffer of 16 UTF-16 chars (32
            /// bytes); a longer managed string is cut to fit, with room kept for the terminator.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public String szVersion;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public String szProductVersion;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public String szURL;
            [MarshalAs(UnmanagedType.I4)]
            public int dwDelay;
            [MarshalAs(UnmanagedType.I4)]
            public int dwBlindRetries;
            /// <summary>
            /// A 4-byte int flag rather than a bool field, so the native side sees a plain 32-bit
            /// value.
            /// </summary>
            [MarshalAs(UnmanagedType.I4)]
            public int blnOLRSpy;
            [MarshalAs(UnmanagedType.I4)]
            public int dwExecCount;
        }

        /// <summary>
        /// Counting every ByValTStr gives 1023 UTF-16 chars plus the single byInstallMode byte, so
        /// the blittable image is about 2 KB; each field's SizeConst must match the native buffer
        /// exactly.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]             
        public struct USERINFO
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public String szNom;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public String szPrenom;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public String szSociete;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public String szFonction;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public String szAdresse;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public String szVille;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public String szPays;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public String szEmail;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public String szTelephone;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public String szFax;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public String szCodePostal;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public String szNumMaster;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public String szNameSoftware;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public String szDisplaySoftware;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public String szVersionSoftware;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public String szLanguage;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public String szNumLicense;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public String szNumberOfPost;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public String szTypeOfProduct;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public String szVersionOs;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public String szRemarque;                   
            /// <summary>
            /// Two chars hold at most one visible character plus the terminator.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 2)]
            public String szDisableModem;                   
            /// <summary>
            /// Holds one of the OLR_INSTALL_MODE_* values 0 to 4, marshaled as one unsigned byte
            /// between the UTF-16 fields around it.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public byte byInstallMode;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 189)]
            public String szReserve;                   
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]             
        public struct OLRSPYINFO
        {
            [MarshalAs(UnmanagedType.I4)]
            public int dwSize;
            /// <summary>
            /// UnmanagedType.Bool marshals as a 4-byte Win32 BOOL, so the structure is five 4-byte
            /// fields, 20 bytes in all.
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

        #region "WinToI defines" 

        // Valeurs que retourne la fonction OLR_OpenOLR
        const int OLR_CANNOT_REGISTERED = -1;
        /// <summary>
        /// OnLineRegister switches on these codes: 2 disables the spy, and 0 may enable it. Both -1
        /// and 1 fall through and change nothing.
        /// </summary>
        const int OLR_NOT_REGISTERED = 0x0000;
        const int OLR_ALREADY_REGISTERED = 0x0001;
        const int OLR_NEWLY_REGISTERED = 0x0002;

        //Types possibles de l'OLR passé à la fonction OLR_OpenOLR 
        const int OLR_OPEN_MANUAL = 0x0001;
        /// <summary>
        /// OnLineRegister uses only MANUAL (1) and AUTO (2); the other open types have no caller in
        /// this class.
        /// </summary>
        const int OLR_OPEN_AUTO = 0x0002;
        const int OLR_OPEN_SPY = 0x0003;
        const int OLR_OPEN_INSTALL = 0x0004; //Ouverture lors d'une installation
        const int OLR_OPEN_REPUBLISH = 0x0005;//Ouverture lors d'une republication

        //Type d'install utilisé dans la structure USERINFO.byInstallMode
        const int OLR_INSTALL_MODE_UNKNOWN = 0x0000;
        const int OLR_INSTALL_MODE_COMPLETE = 0x0001;
        const int OLR_INSTALL_MODE_UPDATE = 0x0002;
        const int OLR_INSTALL_MODE_DEMO = 0x0003;
        const int OLR_INSTALL_MODE_ADD_USER = 0x0004;

        /// <summary>
        /// Values for the dwNewRegistration argument of OLR_UpdateModeInstall.
        /// </summary>
        const int OLR_UPDATE_MODE_NEW_REGISTER = 0x0001;  //L'enregistrement n'a jamais été fait
        const int OLR_UPDATE_MODE_REGISTER_NOW = 0x0002;  //On vient d'enregistrer

        //Constantes de Initparam 
        const int OLR_INIT_DATA = 0x0001;
        const int OLR_REINIT_DATA = 0x0002;
        const int OLR_UPDATE_DATA = 0x0003;

        const int OLR_CONNEXION_CONFIGURED = 0x0001;
        const int OLR_CONNEXION_ACTIVED = 0x0002;

        //Valeur de dwFlags
        const int OLR_NOFLAG = 0;
        /// <summary>
        /// Single bits, so they can be OR'd: FORCE_REGISTRATION with FORCE_TEXT_EXIT gives 0x0001 |
        /// 0x0008 = 0x0009. OnLineRegister passes OLR_NOFLAG.
        /// </summary>
        const int OLR_FORCE_REGISTRATION = 0x0001;
        const int OLR_FORCE_TEXT_CLOSE = 0x0002;
        const int OLR_FORCE_TEXT_DONOTREGISTER = 0x0004;
        const int OLR_FORCE_TEXT_EXIT = 0x0008;

        #endregion

        /// <summary>
        /// Every import uses the same attributes. ExactSpelling binds the exported name without an
        /// A/W suffix search. SetLastError lets Marshal.GetLastWin32Error be read after a false
        /// result. The bool return is marshaled as a 4-byte BOOL. If the DLL or entry point is
        /// missing, the call throws rather than returning false.
        /// </summary>
        [DllImport("OLRegistu.dll", ExactSpelling = true, CharSet = CharSet.Unicode,
          SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool OLR_InitInfo([MarshalAs(UnmanagedType.LPWStr)]string pszRegPath, ref USERINFO pUserInfo, int dwParam);

        /// <summary>
        /// The struct is passed by ref, so it is copied to unmanaged memory before the call and
        /// copied back after, and whatever the library writes becomes visible in the caller's
        /// variable.
        /// </summary>
        [DllImport("OLRegistu.dll", ExactSpelling = true, CharSet = CharSet.Unicode,
          SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool OLR_GetInfo([MarshalAs(UnmanagedType.LPWStr)]string pszRegPath, ref USERINFO pUserInfo);

        [DllImport("OLRegistu.dll", ExactSpelling = true, CharSet = CharSet.Unicode,
          SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool OLR_SetInfo([MarshalAs(UnmanagedType.LPWStr)]string pszRegPath, ref USERINFO pUserInfo);

        [DllImport("OLRegistu.dll", ExactSpelling = true, CharSet = CharSet.Unicode,
          SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool OLR_GetUserInfo([MarshalAs(UnmanagedType.LPWStr)]string pszRegPath, ref USERINFO pUserInfo);

        [DllImport("OLRegistu.dll", ExactSpelling = true, CharSet = CharSet.Unicode,
          SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool OLR_SetUserInfo([MarshalAs(UnmanagedType.LPWStr)]string pszRegPath, ref USERINFO pUserInfo);

        [DllImport("OLRegistu.dll", ExactSpelling = true, CharSet = CharSet.Unicode,
          SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool OLR_GetProductInfo([MarshalAs(UnmanagedType.LPWStr)]string pszRegPath, ref USERINFO pUserInfo);

        [DllImport("OLRegistu.dll", ExactSpelling = true, CharSet = CharSet.Unicode,
          SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool OLR_SetProductInfo([MarshalAs(UnmanagedType.LPWStr)]string pszRegPath, ref USERINFO pUserInfo);

        [DllImport("OLRegistu.dll", ExactSpelling = true, CharSet = CharSet.Unicode,
          SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool OLR_InitParam([MarshalAs(UnmanagedType.LPWStr)]string pszRegPath, ref OLRINFO pOlrInfo, int dwParam);

        [DllImport("OLRegistu.dll", ExactSpelling = true, CharSet = CharSet.Unicode,
          SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool OLR_GetParam([MarshalAs(UnmanagedType.LPWStr)]string pszRegPath, [MarshalAs(UnmanagedType.Struct)] ref OLRINFO pOlrInfo);

        [DllImport("OLRegistu.dll", ExactSpelling = true, CharSet = CharSet.Unicode,
          SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool OLR_SetParam([MarshalAs(UnmanagedType.LPWStr)]string pszRegPath, ref OLRINFO pOlrInfo);

        /// <summary>
        /// Despite the parameter name, OnLineRegister passes the full executable path here; the
        /// result decides whether OLR_EnableSpy is called with true.
        /// </summary>
        [DllImport("OLRegistu.dll", ExactSpelling = true, CharSet = CharSet.Unicode,
          SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool OLR_IsSpy([MarshalAs(UnmanagedType.LPWStr)]string pszRegPath, ref OLRINFO pOlrInfo);

        [DllImport("OLRegistu.dll", ExactSpelling = true, CharSet = CharSet.Unicode,
          SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool OLR_EnableSpy([MarshalAs(UnmanagedType.LPWStr)]string pszRegPath, [MarshalAs(UnmanagedType.LPWStr)]string pszAppPath, [MarshalAs(UnmanagedType.LPWStr)]string pszProductName, bool blnEnable);

        [DllImport("OLRegistu.dll", ExactSpelling = true, CharSet = CharSet.Unicode,
          SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool OLR_IsRegistered([MarshalAs(UnmanagedType.LPWStr)]string pszRegPath);

        [DllImport("OLRegistu.dll", ExactSpelling = true, CharSet = CharSet.Unicode,
          SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool OLR_Register([MarshalAs(UnmanagedType.LPWStr)]string pszRegPath);

        [DllImport("OLRegistu.dll", ExactSpelling = true, CharSet = CharSet.Unicode,
          SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool OLR_OpenSpy([MarshalAs(UnmanagedType.LPWStr)]string pszRegPath, [MarshalAs(UnmanagedType.LPWStr)] string pszPathFolder, [MarshalAs(UnmanagedType.LPWStr)]string pszProductName);

        /// <summary>
        /// Keyed only by product name; OnLineRegister passes the szTitleProd value, so it must be
        /// set before registration for this call to name a product.
        /// </summary>
        [DllImport("OLRegistu.dll", ExactSpelling = true, CharSet = CharSet.Unicode,
          SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool OLR_CloseSpy([MarshalAs(UnmanagedType.LPWStr)] string pszProductName);

        [DllImport("OLRegistu.dll", ExactSpelling = true, CharSet = CharSet.Unicode,
          SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool OLR_SetDateRetry([MarshalAs(UnmanagedType.LPWStr)]string pszPathReg);

        /// <summary>
        /// Returns one of the OLR_*_REGISTERED codes instead of a bool. Both structures go by ref,
        /// so values the window changes, such as szNameSoftware, are read afterwards by the caller.
        /// </summary>
        [DllImport("OLRegistu.dll", ExactSpelling = true, CharSet = CharSet.Unicode,
          SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int OLR_OpenOLR(IntPtr hwndParent, [MarshalAs(UnmanagedType.LPWStr)] string pszRegPath, [MarshalAs(UnmanagedType.Struct)] ref OLRINFO pOlrInfo, [MarshalAs(UnmanagedType.Struct)] ref USERINFO pUserInfo, int dwTypeOLR, int dwFlags);

        [DllImport("OLRegistu.dll", ExactSpelling = true, CharSet = CharSet.Unicode,
          SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool OLR_IsInternetConfigured();

        /// <summary>
        /// Fonction qui met a jour le produit comme installé et permet d'associer une licence
        /// </summary>
        /// <param name="pszRegPath">Partie de la base de registre sous laquelle les infos sont enregistrées</param>
        /// <param name="byInstallMode">type d'installation de l'application en cours d'installation</param>
        /// <param name="dwNewRegistration">mode de mise à jour de l'enregistrement</param>
        /// <returns>Succès ou Echec</returns>
        [DllImport("OLRegistu.dll", ExactSpelling = true, CharSet = CharSet.Unicode,
          SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool OLR_UpdateModeInstall([MarshalAs(UnmanagedType.LPWStr)]string pszRegPath, byte byInstallMode, int dwNewRegistration);

        #endregion
        /// <summary>
        /// An instance property over a static field: setting it through one object changes the
        /// handle every OLR object uses.
        /// </summary>
        public IntPtr hWnd
        {
            get { return _hWnd; }
            set { _hWnd = value; }
        }

        public string szKeyName
        {
            get { return _szKeyName; }
            set { _szKeyName = value; }
        }
        /// <summary>
        /// Starts empty and is never set by the constructors; OnLineRegister passes it to
        /// OLR_CloseSpy as is.
        /// </summary>
        static string _szAppTitle = "";
        public string szTitleProd
        {
            get { return _szAppTitle; }
            set { _szAppTitle = value; }
        }
        /// <summary>
        /// Sets the shared key path and resets the shared handle to zero, overriding a handle set
        /// by an earlier instance.
        /// </summary>
        public OLR(string KeyName)
        {
            szKeyName = KeyName;
            _hWnd = System.IntPtr.Zero;
        }

        /// <summary>
        /// Like the other constructor, but stores the given owner window in the shared handle.
        /// </summary>
        public OLR(string KeyName, IntPtr hWnd)
        {
            szKeyName = KeyName;
            _hWnd = hWnd;
        }
        /// <summary>
        /// Fonction qui ouvre la fenêtre OLR, si l'utilisateur à déjà enregistré, c'est le serveur qui est activé
        /// </summary>
        /// <param name="bMenu">pour l'enregistrement manuelle</param>
        /// <returns>true si on c'est bien passé</returns>
        public bool OnLineRegister(bool bMenu)
        {
            // Both structures start zeroed with null strings, and OLR_GetParam and OLR_GetInfo
            // below are their only source; if those fail, OpenOLR gets the zero values.
            OLRINFO olrReg = new OLRINFO();
            USERINFO OInfo = new USERINFO();
            int retour;
            try
            {
                // Runs first, before the window opens, and its result is ignored; a throw here
                // from a missing DLL skips everything else and returns false.
                OLR_CloseSpy(_szAppTitle);
                OLR_GetParam(_szKeyName, ref olrReg);
                OLR_GetInfo(_szKeyName, ref OInfo);
                // The -1 is overwritten in both branches below, so it only matters if the code
                // between is changed.
                retour = -1;
                // true opens with OLR_OPEN_MANUAL (1); false opens with OLR_OPEN_AUTO (2). No
                // flags are passed in either case.
                if (bMenu)//Mode manuelle
                    retour = OLR_OpenOLR(_hWnd, _szKeyName, ref olrReg, ref OInfo, OLR_OPEN_MANUAL, OLR_NOFLAG);
                else//Mode automatique
                    retour = OLR_OpenOLR(_hWnd, _szKeyName, ref olrReg, ref OInfo, OLR_OPEN_AUTO, OLR_NOFLAG);

                switch (retour)
                {
                    // Passes a null app path and false, and takes the product name from OInfo as
                    // updated by OLR_OpenOLR, not as it was loaded before the window.
                    case OLR_NEWLY_REGISTERED: //Vient juste de valider l'enregistrement
                       
                        OLR_EnableSpy(_szKeyName, null, OInfo.szNameSoftware, false);  
                        break;
                    // Only when still unregistered does the code resolve its own executable path
                    // and let OLR_IsSpy, given the loaded parameters, choose whether to enable the
                    // spy.
                    case OLR_NOT_REGISTERED:
                        //Test si on doit lancer le processus espion
                        String szPathApp = System.Reflection.Assembly.GetEntryAssembly().Location;
                        // Normalizes the path from Assembly.Location. If GetEntryAssembly returns
                        // null in a host with no entry assembly, the NullReferenceException is
                        // caught and the method returns false.
                        szPathApp = System.IO.Path.GetFullPath(szPathApp);
                        if (OLR_IsSpy(szPathApp, ref olrReg))
                            OLR_EnableSpy(_szKeyName, szPathApp, OInfo.szNameSoftware, true);
                        break;
                    // Neither -1 nor the unlisted code 1 (already registered) does anything
                    // further, and both still reach the final return true.
                    case OLR_CANNOT_REGISTERED:
                        break;
                    default:
                        break;
                }
            }
            catch (Exception er)
            {
                // Catches exceptions only, such as DLL load or entry-point errors and marshaling
                // failures, prints them to the console, and reports false.
                System.Console.WriteLine(er);
                return false;
            }
                

            // True means only that nothing threw; it does not say which code OLR_OpenOLR returned
            // or whether the native calls succeeded.
            return true; ;
            
            
        }

    }
}
