namespace Telranix.AldeTro.DesignSurface {
    using System;
    
    
    /// <summary>
    ///   Classe de ressource fortement typée destinée, entre autres, à la consultation des chaînes localisées.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
    // à l'aide d'un outil, tel que ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis réexécutez ResGen
    // avec l'option /str ou régénérez votre projet VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class StringTable {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal StringTable() {
        }
        
        /// <summary>
        ///   Retourne l'instance ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Telranix.AldeTro.DesignSurface.StringTable", typeof(StringTable).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Remplace la propriété CurrentUICulture du thread actuel pour toutes
        ///   les recherches de ressources à l'aide de cette classe de ressource fortement typée.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 29.003.
        /// </summary>
        public static string Command_ActualSizeKey {
            get {
                return ResourceManager.GetString("Command_ActualSizeKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ctrl+0.
        /// </summary>
        public static string Command_ActualSizeKeyDisplayString {
            get {
                return ResourceManager.GetString("Command_ActualSizeKeyDisplayString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Actual Size.
        /// </summary>
        public static string Command_ActualSizeText {
            get {
                return ResourceManager.GetString("Command_ActualSizeText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 29.376.
        /// </summary>
        public static string Command_AddPhotoCreditsKey {
            get {
                return ResourceManager.GetString("Command_AddPhotoCreditsKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ctrl+Shift+B.
        /// </summary>
        public static string Command_AddPhotoCreditsKeyDisplayString {
            get {
                return ResourceManager.GetString("Command_AddPhotoCreditsKeyDisplayString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add Photo Credits.
        /// </summary>
        public static string Command_AddPhotoCreditsText {
            get {
                return ResourceManager.GetString("Command_AddPhotoCreditsText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 29.006.
        /// </summary>
        public static string Command_AlignBottomKey {
            get {
                return ResourceManager.GetString("Command_AlignBottomKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Alt+4.
        /// </summary>
        public static string Command_AlignBottomKeyDisplayString {
            get {
                return ResourceManager.GetString("Command_AlignBottomKeyDisplayString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Align Bottom.
        /// </summary>
        public static string Command_AlignBottomText {
            get {
                return ResourceManager.GetString("Command_AlignBottomText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 29.008.
        /// </summary>
        public static string Command_AlignCenterKey {
            get {
                return ResourceManager.GetString("Command_AlignCenterKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Alt+6.
        /// </summary>
        public static string Command_AlignCenterKeyDisplayString {
            get {
                return ResourceManager.GetString("Command_AlignCenterKeyDisplayString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Align Center.
        /// </summary>
        public static string Command_AlignCenterText {
            get {
                return ResourceManager.GetString("Command_AlignCenterText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 29.007.
        /// </summary>
        public static string Command_AlignLeftKey {
            get {
                return ResourceManager.GetString("Command_AlignLeftKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Alt+5.
        /// </summary>
        public static string Command_AlignLeftKeyDisplayString {
            get {
                return ResourceManager.GetString("Command_AlignLeftKeyDisplayString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Align Left.
        /// </summary>
        public static string Command_AlignLeftText {
            get {
                return ResourceManager.GetString("Command_AlignLeftText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 29.009.
        /// </summary>
        public static string Command_AlignMiddleKey {
            get {
                return ResourceManager.GetString("Command_AlignMiddleKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Alt+8.
        /// </summary>
        public static string Command_AlignMiddleKeyDisplayString {
            get {
                return ResourceManager.GetString("Command_AlignMiddleKeyDisplayString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Align Middle.
        /// </summary>
        public static string Command_AlignMiddleText {
            get {
                return ResourceManager.GetString("Command_AlignMiddleText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 29.010.
        /// </summary>
        public static string Command_AlignRightKey {
            get {
                return ResourceManager.GetString("Command_AlignRightKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Alt+7.
        /// </summary>
        public static string Command_AlignRightKeyDisplayString {
            get {
                return ResourceManager.GetString("Command_AlignRightKeyDisplayString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Align Right.
        /// </summary>
        public static string Command_AlignRightText {
            get {
                return ResourceManager.GetString("Command_AlignRightText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 29.005.
        /// </summary>
        public static string Command_AlignTopKey {
            get {
                return ResourceManager.GetString("Command_AlignTopKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Alt+3.
        /// </summary>
        public static string Command_AlignTopKeyDisplayString {
            get {
                return ResourceManager.GetString("Command_AlignTopKeyDisplayString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Align Top.
        /// </summary>
        public static string Command_AlignTopText {
            get {
                return ResourceManager.GetString("Command_AlignTopText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 29.389.
        /// </summary>
        public static string Command_BringForwardKey {
            get {
                return ResourceManager.GetString("Command_BringForwardKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ctrl+Shift+]+.
        /// </summary>
        public static string Command_BringForwardKeyDisplayString {
            get {
                return ResourceManager.GetString("Command_BringForwardKeyDisplayString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bring Forward.
        /// </summary>
        public static string Command_BringForwardText {
            get {
                return ResourceManager.GetString("Command_BringForwardText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 29.398.
        /// </summary>
        public static string Command_BringInFrontOfTextKey {
            get {
                return ResourceManager.GetString("Command_BringInFrontOfTextKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ctrl+Shift+F.
        /// </summary>
        public static string Command_BringInFrontOfTextKeyDisplayString {
            get {
                return ResourceManager.GetString("Command_BringInFrontOfTextKeyDisplayString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bring in front of text.
        /// </summary>
        public static string Command_BringInFrontOfTextText {
            get {
                return ResourceManager.GetString("Command_BringInFrontOfTextText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 29.394.
        /// </summary>
        public static string Command_BringToFrontKey {
            get {
                return ResourceManager.GetString("Command_BringToFrontKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ctrl+Shift+].
        /// </summary>
        public static string Command_BringToFrontKeyDisplayString {
            get {
                return ResourceManager.GetString("Command_BringToFrontKeyDisplayString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bring to Front.
        /// </summary>
        public static string Command_BringToFrontText {
            get {
                return ResourceManager.GetString("Command_BringToFrontText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 29.992.
        /// </summary>
        public static string Command_CalibratePrinterKey {
            get {
                return ResourceManager.GetString("Command_CalibratePrinterKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Shift+Alt+F10.
        /// </summary>
        public static string Command_CalibratePrinterKeyDisplayString {
            get {
                return ResourceManager.GetString("Command_CalibratePrinterKeyDisplayString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Calibrate Printer.
        /// </summary>
        public static string Command_CalibratePrinterText {
            get {
                return ResourceManager.GetString("Command_CalibratePrinterText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 29.331.
        /// </summary>
        public static string Command_ConvertToPathKey {
            get {
                return ResourceManager.GetString("Command_ConvertToPathKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Shift+F11.
        /// </summary>
        public static string Command_ConvertToPathKeyDisplayString {
            get {
                return ResourceManager.GetString("Command_ConvertToPathKeyDisplayString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Convert to Path.
        /// </summary>
        public static string Command_ConvertToPathText {
            get {
                return ResourceManager.GetString("Command_ConvertToPathText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 29.016.
        /// </summary>
        public static string Command_DistributeBottomKey {
            get {
                return ResourceManager.GetString("Command_DistributeBottomKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Alt+Y.
        /// </summary>
        public static string Command_DistributeBottomKeyDisplayString {
            get {
                return ResourceManager.GetString("Command_DistributeBottomKeyDisplayString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Distribute Bottom.
        /// </summary>
        public static string Command_DistributeBottomText {
            get {
                return ResourceManager.GetString("Command_DistributeBottomText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 29.012.
        /// </summary>
        public static string Command_DistributeHorizontalCentersKey {
            get {
                return ResourceManager.GetString("Command_DistributeHorizontalCentersKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Alt+N.
        /// </summary>
        public static string Command_DistributeHorizontalCentersKeyDisplayString {
            get {
                return ResourceManager.GetString("Command_DistributeHorizontalCentersKeyDisplayString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Distribute Horizontal Centers.
        /// </summary>
        public static string Command_DistributeHorizontalCentersText {
            get {
                return ResourceManager.GetString("Command_DistributeHorizontalCentersText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 29.013.
        /// </summary>
        public static string Command_DistributeLeftKey {
            get {
                return ResourceManager.GetString("Command_DistributeLeftKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Alt+G.
        /// </summary>
        public static string Command_DistributeLeftKeyDisplayString {
            get {
                return ResourceManager.GetString("Command_DistributeLeftKeyDisplayString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Distribute Left.
        /// </summary>
        public static string Command_DistributeLeftText {
            get {
                return ResourceManager.GetString("Command_DistributeLeftText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 29.014.
        /// </summary>
        public static string Command_DistributeRightKey {
            get {
                return ResourceManager.GetString("Command_DistributeRightKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Alt+H.
        /// </summary>
        public static string Command_DistributeRightKeyDisplayString {
            get {
                return ResourceManager.GetString("Command_DistributeRightKeyDisplayString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Distribute Right.
        /// </summary>
        public static string Command_DistributeRightText {
            get {
                return ResourceManager.GetString("Command_DistributeRightText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 29.015.
        /// </summary>
        public static string Command_DistributeTopKey {
            get {
                return ResourceManager.GetString("Command_DistributeTopKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Alt+T.
        /// </summary>
        public static string Command_DistributeTopKeyDisplayString {
            get {
                return ResourceManager.GetString("Command_DistributeTopKeyDisplayString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Distribute Top.
        /// </summary>
        public static string Command_DistributeTopText {
            get {
                return ResourceManager.GetString("Command_DistributeTopText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 29.013.
        /// </summary>
        public static string Command_DistributeVerticalCentersKey {
            get {
                return ResourceManager.GetString("Command_DistributeVerticalCentersKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Alt+M.
        /// </summary>
        public static string Command_DistributeVerticalCentersKeyDisplayString {
            get {
                return ResourceManager.GetString("Command_DistributeVerticalCentersKeyDisplayString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Distribute Vertical Centers.
        /// </summary>
        public static string Command_DistributeVerticalCentersText {
            get {
                return ResourceManager.GetString("Command_DistributeVerticalCentersText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 29.392.
        /// </summary>
        public static string Command_DuplicateKey {
            get {
                return ResourceManager.GetString("Command_DuplicateKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ctrl+D.
        /// </summary>
        public static string Command_DuplicateKeyDisplayString {
            get {
                return ResourceManager.GetString("Command_DuplicateKeyDisplayString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Duplicate.
        /// </summary>
        public static string Command_DuplicateText {
            get {
                return ResourceManager.GetString("Command_DuplicateText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 29.397.
        /// </summary>
        public static string Command_FitKey {
            get {
                return ResourceManager.GetString("Command_FitKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ctrl+Shift+0.
        /// </summary>
        public static string Command_FitKeyDisplayString {
            get {
                return ResourceManager.GetString("Command_FitKeyDisplayString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fit to Page.
        /// </summary>
        public static string Command_FitText {
            get {
                return ResourceManager.GetString("Command_FitText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 29.986.
        /// </summary>
        public static string Command_GeneratePdfKey {
            get {
                return ResourceManager.GetString("Command_GeneratePdfKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Alt+F9.
        /// </summary>
        public static string Command_GeneratePdfKeyDisplayString {
            get {
                return ResourceManager.GetString("Command_GeneratePdfKeyDisplayString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Generate PDF.
        /// </summary>
        public static string Command_GeneratePdfText {
            get {
                return ResourceManager.GetString("Command_GeneratePdfText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 29.665.
        /// </summary>
        public static string Command_GenerateXpsKey {
            get {
                return ResourceManager.GetString("Command_GenerateXpsKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Alt+F10.
        /// </summary>
        public static string Command_GenerateXpsKeyDisplayString {
            get {
                return ResourceManager.GetString("Command_GenerateXpsKeyDisplayString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Generate XPS.
        /// </summary>
        public static string Command_GenerateXpsText {
            get {
                return ResourceManager.GetString("Command_GenerateXpsText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 29.408.
        /// </summary>
        public static string Command_GroupKey {
            get {
                return ResourceManager.GetString("Command_GroupKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ctrl+R.
        /// </summary>
        public static string Command_GroupKeyDisplayString {
            get {
                return ResourceManager.GetString("Command_GroupKeyDisplayString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Group.
        /// </summary>
        public static string Command_GroupText {
            get {
                return ResourceManager.GetString("Command_GroupText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 29.334.
        /// </summary>
        public static string Command_MakeCompoundPathKey {
            get {
                return ResourceManager.GetString("Command_MakeCompoundPathKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ctrl+8.
        /// </summary>
        public static string Command_MakeCompoundPathKeyDisplayString {
            get {
                return ResourceManager.GetString("Command_MakeCompoundPathKeyDisplayString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Make Compound Path.
        /// </summary>
        public static string Command_MakeCompoundPathText {
            get {
                return ResourceManager.GetString("Command_MakeCompoundPathText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 29.019.
        /// </summary>
        public static string Command_MatchHeightKey {
            get {
                return ResourceManager.GetString("Command_MatchHeightKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ctrl+Shift+V.
        /// </summary>
        public static string Command_MatchHeightKeyDisplayString {
            get {
                return ResourceManager.GetString("Command_MatchHeightKeyDisplayString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Match Height.
        /// </summary>
        public static string Command_MatchHeightText {
            get {
                return ResourceManager.GetString("Command_MatchHeightText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 29.017.
        /// </summary>
        public static string Command_MatchSizeKey {
            get {
                return ResourceManager.GetString("Command_MatchSizeKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Alt+X.
        /// </summary>
        public static string Command_MatchSizeKeyDisplayString {
            get {
                return ResourceManager.GetString("Command_MatchSizeKeyDisplayString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Match Size.
        /// </summary>
        public static string Command_MatchSizeText {
            get {
                return ResourceManager.GetString("Command_MatchSizeText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 29.018.
        /// </summary>
        public static string Command_MatchWidthKey {
            get {
                return ResourceManager.GetString("Command_MatchWidthKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ctrl+Shift+W.
        /// </summary>
        public static string Command_MatchWidthKeyDisplayString {
            get {
                return ResourceManager.GetString("Command_MatchWidthKeyDisplayString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Match Width.
        /// </summary>
        public static string Command_MatchWidthText {
            get {
                return ResourceManager.GetString("Command_MatchWidthText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mirror.
        /// </summary>
        public static string Command_Print_Flip {
            get {
                return ResourceManager.GetString("Command_Print_Flip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 35.029.
        /// </summary>
        public static string Command_PrintKey {
            get {
                return ResourceManager.GetString("Command_PrintKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ctrl+P.
        /// </summary>
        public static string Command_PrintKeyDisplayString {
            get {
                return ResourceManager.GetString("Command_PrintKeyDisplayString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 29.987.
        /// </summary>
        public static string Command_PrintPdfKey {
            get {
                return ResourceManager.GetString("Command_PrintPdfKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Shift+F9.
        /// </summary>
        public static string Command_PrintPdfKeyDisplayString {
            get {
                return ResourceManager.GetString("Command_PrintPdfKeyDisplayString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Print via PDF.
        /// </summary>
        public static string Command_PrintPdfText {
            get {
                return ResourceManager.GetString("Command_PrintPdfText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Print.
        /// </summary>
        public static string Command_PrintText {
            get {
                return ResourceManager.GetString("Command_PrintText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 29.1001.
        /// </summary>
        public static string Command_RefreshKey {
            get {
                return ResourceManager.GetString("Command_RefreshKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to F5.
        /// </summary>
        public static string Command_RefreshKeyDisplayString {
            get {
                return ResourceManager.GetString("Command_RefreshKeyDisplayString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Refresh.
        /// </summary>
        public static string Command_RefreshText {
            get {
                return ResourceManager.GetString("Command_RefreshText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 29.337.
        /// </summary>
        public static string Command_ReleaseCompoundPathKey {
            get {
                return ResourceManager.GetString("Command_ReleaseCompoundPathKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ctrl+9.
        /// </summary>
        public static string Command_ReleaseCompoundPathKeyDisplayString {
            get {
                return ResourceManager.GetString("Command_ReleaseCompoundPathKeyDisplayString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Release Compound Path.
        /// </summary>
        public static string Command_ReleaseCompoundPathText {
            get {
                return ResourceManager.GetString("Command_ReleaseCompoundPathText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 29.806.
        /// </summary>
        public static string Command_SavePdfKey {
            get {
                return ResourceManager.GetString("Command_SavePdfKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to F9.
        /// </summary>
        public static string Command_SavePdfKeyDisplayString {
            get {
                return ResourceManager.GetString("Command_SavePdfKeyDisplayString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save to PDF.
        /// </summary>
        public static string Command_SavePdfText {
            get {
                return ResourceManager.GetString("Command_SavePdfText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 29.806.
        /// </summary>
        public static string Command_SaveXpsKey {
            get {
                return ResourceManager.GetString("Command_SaveXpsKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to F10.
        /// </summary>
        public static string Command_SaveXpsKeyDisplayString {
            get {
                return ResourceManager.GetString("Command_SaveXpsKeyDisplayString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save to XPS.
        /// </summary>
        public static string Command_SaveXpsText {
            get {
                return ResourceManager.GetString("Command_SaveXpsText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 29.050.
        /// </summary>
        public static string Command_SelectInvertKey {
            get {
                return ResourceManager.GetString("Command_SelectInvertKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ctrl+Comma.
        /// </summary>
        public static string Command_SelectInvertKeyDisplayString {
            get {
                return ResourceManager.GetString("Command_SelectInvertKeyDisplayString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invert Selection.
        /// </summary>
        public static string Command_SelectInvertText {
            get {
                return ResourceManager.GetString("Command_SelectInvertText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 54.014.
        /// </summary>
        public static string Command_SelectNextKey {
            get {
                return ResourceManager.GetString("Command_SelectNextKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tab.
        /// </summary>
        public static string Command_SelectNextKeyDisplayString {
            get {
                return ResourceManager.GetString("Command_SelectNextKeyDisplayString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select Next.
        /// </summary>
        public static string Command_SelectNextText {
            get {
                return ResourceManager.GetString("Command_SelectNextText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 54.013.
        /// </summary>
        public static string Command_SelectNoneKey {
            get {
                return ResourceManager.GetString("Command_SelectNoneKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ctrl+Shift+A.
        /// </summary>
        public static string Command_SelectNoneKeyDisplayString {
            get {
                return ResourceManager.GetString("Command_SelectNoneKeyDisplayString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select None.
        /// </summary>
        public static string Command_SelectNoneText {
            get {
                return ResourceManager.GetString("Command_SelectNoneText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 54.015.
        /// </summary>
        public static string Command_SelectPreviousKey {
            get {
                return ResourceManager.GetString("Command_SelectPreviousKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Shift+Tab.
        /// </summary>
        public static string Command_SelectPreviousKeyDisplayString {
            get {
                return ResourceManager.GetString("Command_SelectPreviousKeyDisplayString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select Previous.
        /// </summary>
        public static string Command_SelectPreviousText {
            get {
                return ResourceManager.GetString("Command_SelectPreviousText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 29.391.
        /// </summary>
        public static string Command_SendBackwardKey {
            get {
                return ResourceManager.GetString("Command_SendBackwardKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ctrl+Shift+[.
        /// </summary>
        public static string Command_SendBackwardKeyDisplayString {
            get {
                return ResourceManager.GetString("Command_SendBackwardKeyDisplayString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Send Backward.
        /// </summary>
        public static string Command_SendBackwardText {
            get {
                return ResourceManager.GetString("Command_SendBackwardText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 29.399.
        /// </summary>
        public static string Command_SendBehindTextKey {
            get {
                return ResourceManager.GetString("Command_SendBehindTextKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ctrl+Shift+B.
        /// </summary>
        public static string Command_SendBehindTextKeyDisplayString {
            get {
                return ResourceManager.GetString("Command_SendBehindTextKeyDisplayString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Send behind text.
        /// </summary>
        public static string Command_SendBehindTextText {
            get {
                return ResourceManager.GetString("Command_SendBehindTextText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 29.390.
        /// </summary>
        public static string Command_SendToBackKey {
            get {
                return ResourceManager.GetString("Command_SendToBackKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ctrl+Shift+[.
        /// </summary>
        public static string Command_SendToBackKeyDisplayString {
            get {
                return ResourceManager.GetString("Command_SendToBackKeyDisplayString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Send to Back.
        /// </summary>
        public static string Command_SendToBackText {
            get {
                return ResourceManager.GetString("Command_SendToBackText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 29.409.
        /// </summary>
        public static string Command_UngroupKey {
            get {
                return ResourceManager.GetString("Command_UngroupKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ctrl+Shift+R.
        /// </summary>
        public static string Command_UngroupKeyDisplayString {
            get {
                return ResourceManager.GetString("Command_UngroupKeyDisplayString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ungroup.
        /// </summary>
        public static string Command_UngroupText {
            get {
                return ResourceManager.GetString("Command_UngroupText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 29.002.
        /// </summary>
        public static string Command_ZoomFactorKey {
            get {
                return ResourceManager.GetString("Command_ZoomFactorKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ctrl+%.
        /// </summary>
        public static string Command_ZoomFactorKeyDisplayString {
            get {
                return ResourceManager.GetString("Command_ZoomFactorKeyDisplayString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Zoom to %.
        /// </summary>
        public static string Command_ZoomFactorText {
            get {
                return ResourceManager.GetString("Command_ZoomFactorText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 29.022.
        /// </summary>
        public static string Command_ZoomInKey {
            get {
                return ResourceManager.GetString("Command_ZoomInKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ctrl+Plus.
        /// </summary>
        public static string Command_ZoomInKeyDisplayString {
            get {
                return ResourceManager.GetString("Command_ZoomInKeyDisplayString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Zoom In.
        /// </summary>
        public static string Command_ZoomInText {
            get {
                return ResourceManager.GetString("Command_ZoomInText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 29.023.
        /// </summary>
        public static string Command_ZoomOutKey {
            get {
                return ResourceManager.GetString("Command_ZoomOutKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ctrl+Minus.
        /// </summary>
        public static string Command_ZoomOutKeyDisplayString {
            get {
                return ResourceManager.GetString("Command_ZoomOutKeyDisplayString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Zoom Out.
        /// </summary>
        public static string Command_ZoomOutText {
            get {
                return ResourceManager.GetString("Command_ZoomOutText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Billing Address, Street, Postcode, City, Country.
        /// </summary>
        public static string ContactTextField_AddressBlock {
            get {
                return ResourceManager.GetString("ContactTextField_AddressBlock", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Public Telephone Number.
        /// </summary>
        public static string ContactTextField_BusinessPhone {
            get {
                return ResourceManager.GetString("ContactTextField_BusinessPhone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Organization.
        /// </summary>
        public static string ContactTextField_Company {
            get {
                return ResourceManager.GetString("ContactTextField_Company", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to [..., Street, Postcode, City,...].
        /// </summary>
        public static string ContactTextField_Default_AddressBlock {
            get {
                return ResourceManager.GetString("ContactTextField_Default_AddressBlock", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized default business phone number.
        /// </summary>
        public static string ContactTextField_Default_BusinessPhone {
            get {
                return ResourceManager.GetString("ContactTextField_Default_BusinessPhone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized default company name.
        /// </summary>
        public static string ContactTextField_Default_Company {
            get {
                return ResourceManager.GetString("ContactTextField_Default_Company", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized default email address.
        /// </summary>
        public static string ContactTextField_Default_EmailAddress {
            get {
                return ResourceManager.GetString("ContactTextField_Default_EmailAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to First Name.
        /// </summary>
        public static string ContactTextField_Default_FirstName {
            get {
                return ResourceManager.GetString("ContactTextField_Default_FirstName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Home Address.
        /// </summary>
        public static string ContactTextField_Default_HomeAddress {
            get {
                return ResourceManager.GetString("ContactTextField_Default_HomeAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to City.
        /// </summary>
        public static string ContactTextField_Default_HomeCity {
            get {
                return ResourceManager.GetString("ContactTextField_Default_HomeCity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to US.
        /// </summary>
        public static string ContactTextField_Default_HomeCountry {
            get {
                return ResourceManager.GetString("ContactTextField_Default_HomeCountry", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fax Number.
        /// </summary>
        public static string ContactTextField_Default_HomeFax {
            get {
                return ResourceManager.GetString("ContactTextField_Default_HomeFax", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 123 456 7890.
        /// </summary>
        public static string ContactTextField_Default_HomePhone {
            get {
                return ResourceManager.GetString("ContactTextField_Default_HomePhone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Your Postal Code.
        /// </summary>
        public static string ContactTextField_Default_HomePostalCode {
            get {
                return ResourceManager.GetString("ContactTextField_Default_HomePostalCode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Job Title.
        /// </summary>
        public static string ContactTextField_Default_JobTitle {
            get {
                return ResourceManager.GetString("ContactTextField_Default_JobTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Last Name.
        /// </summary>
        public static string ContactTextField_Default_LastName {
            get {
                return ResourceManager.GetString("ContactTextField_Default_LastName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Middle Name.
        /// </summary>
        public static string ContactTextField_Default_MiddleName {
            get {
                return ResourceManager.GetString("ContactTextField_Default_MiddleName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cell Phone Number.
        /// </summary>
        public static string ContactTextField_Default_MobilePhone {
            get {
                return ResourceManager.GetString("ContactTextField_Default_MobilePhone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Your Name.
        /// </summary>
        public static string ContactTextField_Default_NameBlock {
            get {
                return ResourceManager.GetString("ContactTextField_Default_NameBlock", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Phone block.
        /// </summary>
        public static string ContactTextField_Default_PhoneBlock {
            get {
                return ResourceManager.GetString("ContactTextField_Default_PhoneBlock", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name Suffix.
        /// </summary>
        public static string ContactTextField_Default_Suffix {
            get {
                return ResourceManager.GetString("ContactTextField_Default_Suffix", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Title.
        /// </summary>
        public static string ContactTextField_Default_Title {
            get {
                return ResourceManager.GetString("ContactTextField_Default_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized default website address.
        /// </summary>
        public static string ContactTextField_Default_WebPage {
            get {
                return ResourceManager.GetString("ContactTextField_Default_WebPage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Email Address.
        /// </summary>
        public static string ContactTextField_EmailAddress {
            get {
                return ResourceManager.GetString("ContactTextField_EmailAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name.
        /// </summary>
        public static string ContactTextField_FirstName {
            get {
                return ResourceManager.GetString("ContactTextField_FirstName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Residence.
        /// </summary>
        public static string ContactTextField_HomeAddress {
            get {
                return ResourceManager.GetString("ContactTextField_HomeAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Residence City.
        /// </summary>
        public static string ContactTextField_HomeCity {
            get {
                return ResourceManager.GetString("ContactTextField_HomeCity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Residence Country.
        /// </summary>
        public static string ContactTextField_HomeCountry {
            get {
                return ResourceManager.GetString("ContactTextField_HomeCountry", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Residence Fax Number.
        /// </summary>
        public static string ContactTextField_HomeFax {
            get {
                return ResourceManager.GetString("ContactTextField_HomeFax", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Residence Telephone Number.
        /// </summary>
        public static string ContactTextField_HomePhone {
            get {
                return ResourceManager.GetString("ContactTextField_HomePhone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Residence Postal Code.
        /// </summary>
        public static string ContactTextField_HomePostalCode {
            get {
                return ResourceManager.GetString("ContactTextField_HomePostalCode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Job Title.
        /// </summary>
        public static string ContactTextField_JobTitle {
            get {
                return ResourceManager.GetString("ContactTextField_JobTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Last Name.
        /// </summary>
        public static string ContactTextField_LastName {
            get {
                return ResourceManager.GetString("ContactTextField_LastName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Middle Name.
        /// </summary>
        public static string ContactTextField_MiddleName {
            get {
                return ResourceManager.GetString("ContactTextField_MiddleName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cell Phone Number.
        /// </summary>
        public static string ContactTextField_MobilePhone {
            get {
                return ResourceManager.GetString("ContactTextField_MobilePhone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Full Name.
        /// </summary>
        public static string ContactTextField_NameBlock {
            get {
                return ResourceManager.GetString("ContactTextField_NameBlock", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Telephone Numbers.
        /// </summary>
        public static string ContactTextField_PhoneBlock {
            get {
                return ResourceManager.GetString("ContactTextField_PhoneBlock", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Suffix.
        /// </summary>
        public static string ContactTextField_Suffix {
            get {
                return ResourceManager.GetString("ContactTextField_Suffix", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Title.
        /// </summary>
        public static string ContactTextField_Title {
            get {
                return ResourceManager.GetString("ContactTextField_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Website Address.
        /// </summary>
        public static string ContactTextField_WebPage {
            get {
                return ResourceManager.GetString("ContactTextField_WebPage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Created with AldeTro.
        /// </summary>
        public static string CreatedWithAldeTro {
            get {
                return ResourceManager.GetString("CreatedWithAldeTro", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Click to add text.
        /// </summary>
        public static string DoubleClickToAddText {
            get {
                return ResourceManager.GetString("DoubleClickToAddText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Single-sided.
        /// </summary>
        public static string DuplexMode_OneSided {
            get {
                return ResourceManager.GetString("DuplexMode_OneSided", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Double-sided.
        /// </summary>
        public static string DuplexMode_TwoSidedAuto {
            get {
                return ResourceManager.GetString("DuplexMode_TwoSidedAuto", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Double-sided (Manual Duplex).
        /// </summary>
        public static string DuplexMode_TwoSidedManual {
            get {
                return ResourceManager.GetString("DuplexMode_TwoSidedManual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to PDF Files|*.pdf.
        /// </summary>
        public static string Filter_Pdf {
            get {
                return ResourceManager.GetString("Filter_Pdf", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to XPS Documents|*.xps.
        /// </summary>
        public static string Filter_Xps {
            get {
                return ResourceManager.GetString("Filter_Xps", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Photo Credits.
        /// </summary>
        public static string PhotoCredits {
            get {
                return ResourceManager.GetString("PhotoCredits", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Flip.
        /// </summary>
        public static string Print_Flip_Title {
            get {
                return ResourceManager.GetString("Print_Flip_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A suggestion of the job has missing file.
        ///Do you want to continue to proceed?.
        /// </summary>
        public static string PrintCommand_MissingFiles {
            get {
                return ResourceManager.GetString("PrintCommand_MissingFiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You must now organize your pages correctly for the back side of your project. Press OK once you are ready to print your back sides..
        /// </summary>
        public static string PrintCommand_SecondSide {
            get {
                return ResourceManager.GetString("PrintCommand_SecondSide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to _Back.
        /// </summary>
        public static string PrinterCalibrationDialog_Back {
            get {
                return ResourceManager.GetString("PrinterCalibrationDialog_Back", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to bottom.
        /// </summary>
        public static string PrinterCalibrationDialog_Bottom {
            get {
                return ResourceManager.GetString("PrinterCalibrationDialog_Bottom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to _Cancel.
        /// </summary>
        public static string PrinterCalibrationDialog_Cancel {
            get {
                return ResourceManager.GetString("PrinterCalibrationDialog_Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to _Finish.
        /// </summary>
        public static string PrinterCalibrationDialog_Finish {
            get {
                return ResourceManager.GetString("PrinterCalibrationDialog_Finish", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to _Help.
        /// </summary>
        public static string PrinterCalibrationDialog_Help {
            get {
                return ResourceManager.GetString("PrinterCalibrationDialog_Help", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to http://missing.com/.
        /// </summary>
        public static string PrinterCalibrationDialog_HelpUrl {
            get {
                return ResourceManager.GetString("PrinterCalibrationDialog_HelpUrl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to International (A4).
        /// </summary>
        public static string PrinterCalibrationDialog_InternationalFormat {
            get {
                return ResourceManager.GetString("PrinterCalibrationDialog_InternationalFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to left .
        /// </summary>
        public static string PrinterCalibrationDialog_Left {
            get {
                return ResourceManager.GetString("PrinterCalibrationDialog_Left", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Should see images A B C D on your printout.
        /// </summary>
        public static string PrinterCalibrationDialog_Legend {
            get {
                return ResourceManager.GetString("PrinterCalibrationDialog_Legend", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to _Next.
        /// </summary>
        public static string PrinterCalibrationDialog_Next {
            get {
                return ResourceManager.GetString("PrinterCalibrationDialog_Next", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to _Print.
        /// </summary>
        public static string PrinterCalibrationDialog_Print {
            get {
                return ResourceManager.GetString("PrinterCalibrationDialog_Print", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Printer Calibration Sheets.
        /// </summary>
        public static string PrinterCalibrationDialog_PrinterCalibrationSheet {
            get {
                return ResourceManager.GetString("PrinterCalibrationDialog_PrinterCalibrationSheet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Print Test Page.
        /// </summary>
        public static string PrinterCalibrationDialog_PrintTest {
            get {
                return ResourceManager.GetString("PrinterCalibrationDialog_PrintTest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to right.
        /// </summary>
        public static string PrinterCalibrationDialog_Right {
            get {
                return ResourceManager.GetString("PrinterCalibrationDialog_Right", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Step 1: Print the Following Targets.
        /// </summary>
        public static string PrinterCalibrationDialog_Step1 {
            get {
                return ResourceManager.GetString("PrinterCalibrationDialog_Step1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Use plain paper and print the calibration sheet with the a4 or letter size. This is part of your printer calibration..
        /// </summary>
        public static string PrinterCalibrationDialog_Step1Desc1 {
            get {
                return ResourceManager.GetString("PrinterCalibrationDialog_Step1Desc1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Choose &quot;Actual Size&quot; or &quot;100%&quot; scale in your printing dialog box. This will ensure that the paper size of the template will match the actual size of your printer..
        /// </summary>
        public static string PrinterCalibrationDialog_Step1Desc2 {
            get {
                return ResourceManager.GetString("PrinterCalibrationDialog_Step1Desc2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Set your printer properties to Auto. This will ensure that the print quality of the template will match the actual quality of your printer..
        /// </summary>
        public static string PrinterCalibrationDialog_Step1Desc3 {
            get {
                return ResourceManager.GetString("PrinterCalibrationDialog_Step1Desc3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Step 2: Measure Corner Registration Marks.
        /// </summary>
        public static string PrinterCalibrationDialog_Step1Subtitle {
            get {
                return ResourceManager.GetString("PrinterCalibrationDialog_Step1Subtitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Step 3: Match Project to Your Printer.
        /// </summary>
        public static string PrinterCalibrationDialog_Step2 {
            get {
                return ResourceManager.GetString("PrinterCalibrationDialog_Step2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 2.	Measure the labels written on the testing sheet you printed..
        /// </summary>
        public static string PrinterCalibrationDialog_Step2Desc {
            get {
                return ResourceManager.GetString("PrinterCalibrationDialog_Step2Desc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Step 4: Print Your Project.
        /// </summary>
        public static string PrinterCalibrationDialog_Step2Subtitle {
            get {
                return ResourceManager.GetString("PrinterCalibrationDialog_Step2Subtitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 3.	Write the dimensions in the indicated box below..
        /// </summary>
        public static string PrinterCalibrationDialog_Step3 {
            get {
                return ResourceManager.GetString("PrinterCalibrationDialog_Step3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You&apos;ve calibrated your printer! Choose your paper size and print your project as usual. Your text and images will align perfectly with the merged fields..
        /// </summary>
        public static string PrinterCalibrationDialog_Step3Desc {
            get {
                return ResourceManager.GetString("PrinterCalibrationDialog_Step3Desc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Step 5: Success.
        /// </summary>
        public static string PrinterCalibrationDialog_Step3Subtitle {
            get {
                return ResourceManager.GetString("PrinterCalibrationDialog_Step3Subtitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Calibrate Printer.
        /// </summary>
        public static string PrinterCalibrationDialog_Title {
            get {
                return ResourceManager.GetString("PrinterCalibrationDialog_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to top .
        /// </summary>
        public static string PrinterCalibrationDialog_Top {
            get {
                return ResourceManager.GetString("PrinterCalibrationDialog_Top", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to US (Letter).
        /// </summary>
        public static string PrinterCalibrationDialog_USFormat {
            get {
                return ResourceManager.GetString("PrinterCalibrationDialog_USFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Welcome.
        /// </summary>
        public static string PrinterCalibrationDialog_Welcome {
            get {
                return ResourceManager.GetString("PrinterCalibrationDialog_Welcome", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Use this wizard to calibrate your printer..
        /// </summary>
        public static string PrinterCalibrationDialog_WelcomeDesc {
            get {
                return ResourceManager.GetString("PrinterCalibrationDialog_WelcomeDesc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Angle.
        /// </summary>
        public static string Property_Angle {
            get {
                return ResourceManager.GetString("Property_Angle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Background.
        /// </summary>
        public static string Property_Background {
            get {
                return ResourceManager.GetString("Property_Background", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bar color.
        /// </summary>
        public static string Property_BarColor {
            get {
                return ResourceManager.GetString("Property_BarColor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Blur Radius.
        /// </summary>
        public static string Property_BlurRadius {
            get {
                return ResourceManager.GetString("Property_BlurRadius", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Calendar.
        /// </summary>
        public static string Property_Calendar {
            get {
                return ResourceManager.GetString("Property_Calendar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cell Phone Number.
        /// </summary>
        public static string Property_CellPhone {
            get {
                return ResourceManager.GetString("Property_CellPhone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to City.
        /// </summary>
        public static string Property_City {
            get {
                return ResourceManager.GetString("Property_City", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Code.
        /// </summary>
        public static string Property_Code {
            get {
                return ResourceManager.GetString("Property_Code", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Copyright.
        /// </summary>
        public static string Property_Copyright {
            get {
                return ResourceManager.GetString("Property_Copyright", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Country.
        /// </summary>
        public static string Property_Country {
            get {
                return ResourceManager.GetString("Property_Country", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Type.
        /// </summary>
        public static string Property_DataType {
            get {
                return ResourceManager.GetString("Property_DataType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Effects.
        /// </summary>
        public static string Property_Effects {
            get {
                return ResourceManager.GetString("Property_Effects", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Email Address.
        /// </summary>
        public static string Property_EmailAddress {
            get {
                return ResourceManager.GetString("Property_EmailAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fax Number.
        /// </summary>
        public static string Property_FaxNumber {
            get {
                return ResourceManager.GetString("Property_FaxNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fill.
        /// </summary>
        public static string Property_Fill {
            get {
                return ResourceManager.GetString("Property_Fill", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to First Name.
        /// </summary>
        public static string Property_FirstName {
            get {
                return ResourceManager.GetString("Property_FirstName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Font.
        /// </summary>
        public static string Property_Font {
            get {
                return ResourceManager.GetString("Property_Font", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Foreground.
        /// </summary>
        public static string Property_Foreground {
            get {
                return ResourceManager.GetString("Property_Foreground", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Height.
        /// </summary>
        public static string Property_Height {
            get {
                return ResourceManager.GetString("Property_Height", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Inner Radius.
        /// </summary>
        public static string Property_InnerRadius {
            get {
                return ResourceManager.GetString("Property_InnerRadius", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Insert Field.
        /// </summary>
        public static string Property_InsertField {
            get {
                return ResourceManager.GetString("Property_InsertField", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to IsEditing.
        /// </summary>
        public static string Property_IsEditing {
            get {
                return ResourceManager.GetString("Property_IsEditing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Job Title.
        /// </summary>
        public static string Property_JobTitle {
            get {
                return ResourceManager.GetString("Property_JobTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Last Name.
        /// </summary>
        public static string Property_LastName {
            get {
                return ResourceManager.GetString("Property_LastName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Left.
        /// </summary>
        public static string Property_Left {
            get {
                return ResourceManager.GetString("Property_Left", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Opacity.
        /// </summary>
        public static string Property_Opacity {
            get {
                return ResourceManager.GetString("Property_Opacity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Organization.
        /// </summary>
        public static string Property_Organization {
            get {
                return ResourceManager.GetString("Property_Organization", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pivot X.
        /// </summary>
        public static string Property_PivotX {
            get {
                return ResourceManager.GetString("Property_PivotX", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pivot Y.
        /// </summary>
        public static string Property_PivotY {
            get {
                return ResourceManager.GetString("Property_PivotY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Point Count.
        /// </summary>
        public static string Property_PointCount {
            get {
                return ResourceManager.GetString("Property_PointCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Radius.
        /// </summary>
        public static string Property_Radius {
            get {
                return ResourceManager.GetString("Property_Radius", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rotation.
        /// </summary>
        public static string Property_Rotation {
            get {
                return ResourceManager.GetString("Property_Rotation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Scale X.
        /// </summary>
        public static string Property_ScaleX {
            get {
                return ResourceManager.GetString("Property_ScaleX", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Scale Y.
        /// </summary>
        public static string Property_ScaleY {
            get {
                return ResourceManager.GetString("Property_ScaleY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to State.
        /// </summary>
        public static string Property_State {
            get {
                return ResourceManager.GetString("Property_State", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Street Address.
        /// </summary>
        public static string Property_StreetAddress {
            get {
                return ResourceManager.GetString("Property_StreetAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Stroke.
        /// </summary>
        public static string Property_Stroke {
            get {
                return ResourceManager.GetString("Property_Stroke", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Stroke Thickness.
        /// </summary>
        public static string Property_StrokeThickness {
            get {
                return ResourceManager.GetString("Property_StrokeThickness", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Telephone Numbers.
        /// </summary>
        public static string Property_TelephoneNumber {
            get {
                return ResourceManager.GetString("Property_TelephoneNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Top.
        /// </summary>
        public static string Property_Top {
            get {
                return ResourceManager.GetString("Property_Top", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Translate X.
        /// </summary>
        public static string Property_TranslateX {
            get {
                return ResourceManager.GetString("Property_TranslateX", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Translate Y.
        /// </summary>
        public static string Property_TranslateY {
            get {
                return ResourceManager.GetString("Property_TranslateY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Update Field.
        /// </summary>
        public static string Property_UpdateField {
            get {
                return ResourceManager.GetString("Property_UpdateField", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Vertical Alignment.
        /// </summary>
        public static string Property_VerticalTextAlignment {
            get {
                return ResourceManager.GetString("Property_VerticalTextAlignment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Website Address.
        /// </summary>
        public static string Property_WebsiteAddress {
            get {
                return ResourceManager.GetString("Property_WebsiteAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Width.
        /// </summary>
        public static string Property_Width {
            get {
                return ResourceManager.GetString("Property_Width", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Postcode.
        /// </summary>
        public static string Property_Zipcode {
            get {
                return ResourceManager.GetString("Property_Zipcode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Basic.
        /// </summary>
        public static string PropertyGroup_Basic {
            get {
                return ResourceManager.GetString("PropertyGroup_Basic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Calendar.
        /// </summary>
        public static string PropertyGroup_Calendar {
            get {
                return ResourceManager.GetString("PropertyGroup_Calendar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Font.
        /// </summary>
        public static string PropertyGroup_Font {
            get {
                return ResourceManager.GetString("PropertyGroup_Font", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Paragraph.
        /// </summary>
        public static string PropertyGroup_Paragraph {
            get {
                return ResourceManager.GetString("PropertyGroup_Paragraph", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Transform.
        /// </summary>
        public static string PropertyGroup_Transform {
            get {
                return ResourceManager.GetString("PropertyGroup_Transform", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Blank Templates.
        /// </summary>
        public static string TemplateFileSystem_BlankTemplates {
            get {
                return ResourceManager.GetString("TemplateFileSystem_BlankTemplates", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to My Templates.
        /// </summary>
        public static string TemplateFileSystem_MyTemplates {
            get {
                return ResourceManager.GetString("TemplateFileSystem_MyTemplates", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Recent Templates.
        /// </summary>
        public static string TemplateFileSystem_RecentTemplates {
            get {
                return ResourceManager.GetString("TemplateFileSystem_RecentTemplates", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Templates.
        /// </summary>
        public static string TemplateFileSystem_Templates {
            get {
                return ResourceManager.GetString("TemplateFileSystem_Templates", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Barcode.
        /// </summary>
        public static string Tool_Barcode {
            get {
                return ResourceManager.GetString("Tool_Barcode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Barcode (2D).
        /// </summary>
        public static string Tool_Barcode2D {
            get {
                return ResourceManager.GetString("Tool_Barcode2D", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Crop.
        /// </summary>
        public static string Tool_Crop {
            get {
                return ResourceManager.GetString("Tool_Crop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Curve.
        /// </summary>
        public static string Tool_Curve {
            get {
                return ResourceManager.GetString("Tool_Curve", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ellipse.
        /// </summary>
        public static string Tool_Ellipse {
            get {
                return ResourceManager.GetString("Tool_Ellipse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Line.
        /// </summary>
        public static string Tool_Line {
            get {
                return ResourceManager.GetString("Tool_Line", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Metafile.
        /// </summary>
        public static string Tool_Metafile {
            get {
                return ResourceManager.GetString("Tool_Metafile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Month Calendar.
        /// </summary>
        public static string Tool_MonthCalendar {
            get {
                return ResourceManager.GetString("Tool_MonthCalendar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pan.
        /// </summary>
        public static string Tool_Pan {
            get {
                return ResourceManager.GetString("Tool_Pan", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pen.
        /// </summary>
        public static string Tool_Pen {
            get {
                return ResourceManager.GetString("Tool_Pen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pencil.
        /// </summary>
        public static string Tool_Pencil {
            get {
                return ResourceManager.GetString("Tool_Pencil", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Picture.
        /// </summary>
        public static string Tool_Picture {
            get {
                return ResourceManager.GetString("Tool_Picture", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Polygon.
        /// </summary>
        public static string Tool_Polygon {
            get {
                return ResourceManager.GetString("Tool_Polygon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Polyline.
        /// </summary>
        public static string Tool_Polyline {
            get {
                return ResourceManager.GetString("Tool_Polyline", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rectangle.
        /// </summary>
        public static string Tool_Rectangle {
            get {
                return ResourceManager.GetString("Tool_Rectangle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Selection.
        /// </summary>
        public static string Tool_Selection {
            get {
                return ResourceManager.GetString("Tool_Selection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Semester Calendar.
        /// </summary>
        public static string Tool_SemesterCalendar {
            get {
                return ResourceManager.GetString("Tool_SemesterCalendar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Text.
        /// </summary>
        public static string Tool_Text {
            get {
                return ResourceManager.GetString("Tool_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Texts.
        /// </summary>
        public static string Tool_Texts {
            get {
                return ResourceManager.GetString("Tool_Texts", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add Photo Credits.
        /// </summary>
        public static string UndoUnit_AddPhotoCredits {
            get {
                return ResourceManager.GetString("UndoUnit_AddPhotoCredits", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Adjust Tangent.
        /// </summary>
        public static string UndoUnit_AdjustLastTangent {
            get {
                return ResourceManager.GetString("UndoUnit_AdjustLastTangent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Adjust Tangent.
        /// </summary>
        public static string UndoUnit_AdjustTangent {
            get {
                return ResourceManager.GetString("UndoUnit_AdjustTangent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Align Bottom.
        /// </summary>
        public static string UndoUnit_AlignBottom {
            get {
                return ResourceManager.GetString("UndoUnit_AlignBottom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Align Center.
        /// </summary>
        public static string UndoUnit_AlignCenter {
            get {
                return ResourceManager.GetString("UndoUnit_AlignCenter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Align Left.
        /// </summary>
        public static string UndoUnit_AlignLeft {
            get {
                return ResourceManager.GetString("UndoUnit_AlignLeft", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Align Middle.
        /// </summary>
        public static string UndoUnit_AlignMiddle {
            get {
                return ResourceManager.GetString("UndoUnit_AlignMiddle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Align Right.
        /// </summary>
        public static string UndoUnit_AlignRight {
            get {
                return ResourceManager.GetString("UndoUnit_AlignRight", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Align Top.
        /// </summary>
        public static string UndoUnit_AlignTop {
            get {
                return ResourceManager.GetString("UndoUnit_AlignTop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Append Segment.
        /// </summary>
        public static string UndoUnit_AppendSegment {
            get {
                return ResourceManager.GetString("UndoUnit_AppendSegment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bring Forward.
        /// </summary>
        public static string UndoUnit_BringForward {
            get {
                return ResourceManager.GetString("UndoUnit_BringForward", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bring in front of text.
        /// </summary>
        public static string UndoUnit_BringInFrontOfText {
            get {
                return ResourceManager.GetString("UndoUnit_BringInFrontOfText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bring to Front.
        /// </summary>
        public static string UndoUnit_BringToFront {
            get {
                return ResourceManager.GetString("UndoUnit_BringToFront", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Close Path.
        /// </summary>
        public static string UndoUnit_ClosePath {
            get {
                return ResourceManager.GetString("UndoUnit_ClosePath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Convert to Path.
        /// </summary>
        public static string UndoUnit_ConvertToPath {
            get {
                return ResourceManager.GetString("UndoUnit_ConvertToPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Create Path.
        /// </summary>
        public static string UndoUnit_CreatePath {
            get {
                return ResourceManager.GetString("UndoUnit_CreatePath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cut.
        /// </summary>
        public static string UndoUnit_Cut {
            get {
                return ResourceManager.GetString("UndoUnit_Cut", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete.
        /// </summary>
        public static string UndoUnit_Delete {
            get {
                return ResourceManager.GetString("UndoUnit_Delete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete Point.
        /// </summary>
        public static string UndoUnit_DeletePoint {
            get {
                return ResourceManager.GetString("UndoUnit_DeletePoint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Distribute Bottom.
        /// </summary>
        public static string UndoUnit_DistributeBottom {
            get {
                return ResourceManager.GetString("UndoUnit_DistributeBottom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Distribute Horizontal Centers.
        /// </summary>
        public static string UndoUnit_DistributeHorizontalCenters {
            get {
                return ResourceManager.GetString("UndoUnit_DistributeHorizontalCenters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Distribute Left.
        /// </summary>
        public static string UndoUnit_DistributeLeft {
            get {
                return ResourceManager.GetString("UndoUnit_DistributeLeft", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Distribute Right.
        /// </summary>
        public static string UndoUnit_DistributeRight {
            get {
                return ResourceManager.GetString("UndoUnit_DistributeRight", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Distribute Top.
        /// </summary>
        public static string UndoUnit_DistributeTop {
            get {
                return ResourceManager.GetString("UndoUnit_DistributeTop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Distribute Vertical Centers.
        /// </summary>
        public static string UndoUnit_DistributeVerticalCenters {
            get {
                return ResourceManager.GetString("UndoUnit_DistributeVerticalCenters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Duplicate.
        /// </summary>
        public static string UndoUnit_Duplicate {
            get {
                return ResourceManager.GetString("UndoUnit_Duplicate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Extend Line.
        /// </summary>
        public static string UndoUnit_ExtendAdjustEndpoint {
            get {
                return ResourceManager.GetString("UndoUnit_ExtendAdjustEndpoint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Flip Horizontally.
        /// </summary>
        public static string UndoUnit_FlipHorizontally {
            get {
                return ResourceManager.GetString("UndoUnit_FlipHorizontally", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Flip Vertically.
        /// </summary>
        public static string UndoUnit_FlipVertically {
            get {
                return ResourceManager.GetString("UndoUnit_FlipVertically", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Group.
        /// </summary>
        public static string UndoUnit_Group {
            get {
                return ResourceManager.GetString("UndoUnit_Group", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Join Paths.
        /// </summary>
        public static string UndoUnit_JoinPaths {
            get {
                return ResourceManager.GetString("UndoUnit_JoinPaths", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Make Compound Path.
        /// </summary>
        public static string UndoUnit_MakeCompoundPath {
            get {
                return ResourceManager.GetString("UndoUnit_MakeCompoundPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Match Height.
        /// </summary>
        public static string UndoUnit_MatchHeight {
            get {
                return ResourceManager.GetString("UndoUnit_MatchHeight", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Match Size.
        /// </summary>
        public static string UndoUnit_MatchSize {
            get {
                return ResourceManager.GetString("UndoUnit_MatchSize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Match Width.
        /// </summary>
        public static string UndoUnit_MatchWidth {
            get {
                return ResourceManager.GetString("UndoUnit_MatchWidth", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Nudge.
        /// </summary>
        public static string UndoUnit_Nudge {
            get {
                return ResourceManager.GetString("UndoUnit_Nudge", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Paste.
        /// </summary>
        public static string UndoUnit_Paste {
            get {
                return ResourceManager.GetString("UndoUnit_Paste", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pencil.
        /// </summary>
        public static string UndoUnit_Pencil {
            get {
                return ResourceManager.GetString("UndoUnit_Pencil", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Redefine Tangents.
        /// </summary>
        public static string UndoUnit_RedefineTangents {
            get {
                return ResourceManager.GetString("UndoUnit_RedefineTangents", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Release Compound Path.
        /// </summary>
        public static string UndoUnit_ReleaseCompoundPath {
            get {
                return ResourceManager.GetString("UndoUnit_ReleaseCompoundPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Resize.
        /// </summary>
        public static string UndoUnit_Resize {
            get {
                return ResourceManager.GetString("UndoUnit_Resize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Resize.
        /// </summary>
        public static string UndoUnit_ResizeElements {
            get {
                return ResourceManager.GetString("UndoUnit_ResizeElements", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rotate.
        /// </summary>
        public static string UndoUnit_Rotate {
            get {
                return ResourceManager.GetString("UndoUnit_Rotate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rotate 180°.
        /// </summary>
        public static string UndoUnit_Rotate180 {
            get {
                return ResourceManager.GetString("UndoUnit_Rotate180", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rotate.
        /// </summary>
        public static string UndoUnit_RotateElements {
            get {
                return ResourceManager.GetString("UndoUnit_RotateElements", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rotate Left.
        /// </summary>
        public static string UndoUnit_RotateLeft {
            get {
                return ResourceManager.GetString("UndoUnit_RotateLeft", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rotate Right.
        /// </summary>
        public static string UndoUnit_RotateRight {
            get {
                return ResourceManager.GetString("UndoUnit_RotateRight", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Send Backward.
        /// </summary>
        public static string UndoUnit_SendBackward {
            get {
                return ResourceManager.GetString("UndoUnit_SendBackward", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Send behind text.
        /// </summary>
        public static string UndoUnit_SendBehindText {
            get {
                return ResourceManager.GetString("UndoUnit_SendBehindText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Send to Back.
        /// </summary>
        public static string UndoUnit_SendToBack {
            get {
                return ResourceManager.GetString("UndoUnit_SendToBack", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Skew.
        /// </summary>
        public static string UndoUnit_Skew {
            get {
                return ResourceManager.GetString("UndoUnit_Skew", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Translate.
        /// </summary>
        public static string UndoUnit_Translate {
            get {
                return ResourceManager.GetString("UndoUnit_Translate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Translate.
        /// </summary>
        public static string UndoUnit_TranslateElements {
            get {
                return ResourceManager.GetString("UndoUnit_TranslateElements", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ungroup.
        /// </summary>
        public static string UndoUnit_Ungroup {
            get {
                return ResourceManager.GetString("UndoUnit_Ungroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Update Center.
        /// </summary>
        public static string UndoUnit_UpdateCenter {
            get {
                return ResourceManager.GetString("UndoUnit_UpdateCenter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to BACK.
        /// </summary>
        public static string Zone_Back {
            get {
                return ResourceManager.GetString("Zone_Back", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FRONT.
        /// </summary>
        public static string Zone_Front {
            get {
                return ResourceManager.GetString("Zone_Front", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to INSIDE.
        /// </summary>
        public static string Zone_Inside {
            get {
                return ResourceManager.GetString("Zone_Inside", resourceCulture);
            }
        }
    }
}
