namespace Telranix.Controls {
    /// <summary>
    ///   Une classe de ressource fortement typée destinée, entre autres, à la consultation des chaînes localisées.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
    // à l'aide d'un outil, tel que ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis réexécutez ResGen
    // avec l'option /str ou regénérez votre projet VS.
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
        ///   Retourne l'instance de ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Telranix.Controls.StringTable", typeof(StringTable).Assembly);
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
        ///   Recherche une chaîne localisée semblable à 1600 x 1000.
        /// </summary>
        public static string AspectRatioControl_16x10 {
            get {
                return ResourceManager.GetString("AspectRatioControl_16x10", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à 1600 x 900.
        /// </summary>
        public static string AspectRatioControl_16x9 {
            get {
                return ResourceManager.GetString("AspectRatioControl_16x9", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à 1000 x 1000.
        /// </summary>
        public static string AspectRatioControl_1x1 {
            get {
                return ResourceManager.GetString("AspectRatioControl_1x1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à 2000 x 3000.
        /// </summary>
        public static string AspectRatioControl_2x3 {
            get {
                return ResourceManager.GetString("AspectRatioControl_2x3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à 1600 x 1200.
        /// </summary>
        public static string AspectRatioControl_4x3 {
            get {
                return ResourceManager.GetString("AspectRatioControl_4x3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à 4000 x 5000.
        /// </summary>
        public static string AspectRatioControl_4x5 {
            get {
                return ResourceManager.GetString("AspectRatioControl_4x5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à 5000 x 7000.
        /// </summary>
        public static string AspectRatioControl_5x7 {
            get {
                return ResourceManager.GetString("AspectRatioControl_5x7", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à 8.5 x 11.
        /// </summary>
        public static string AspectRatioControl_8dot5x11 {
            get {
                return ResourceManager.GetString("AspectRatioControl_8dot5x11", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Personnalisé.
        /// </summary>
        public static string AspectRatioControl_Custom {
            get {
                return ResourceManager.GetString("AspectRatioControl_Custom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Entrer le rapport personnalisé :.
        /// </summary>
        public static string AspectRatioControl_EnterCustom {
            get {
                return ResourceManager.GetString("AspectRatioControl_EnterCustom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Original.
        /// </summary>
        public static string AspectRatioControl_Original {
            get {
                return ResourceManager.GetString("AspectRatioControl_Original", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Meilleure compression.
        /// </summary>
        public static string BestCompression {
            get {
                return ResourceManager.GetString("BestCompression", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Meilleure qualité.
        /// </summary>
        public static string BestQuality {
            get {
                return ResourceManager.GetString("BestQuality", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Évolué.
        /// </summary>
        public static string BrushControl_Advanced {
            get {
                return ResourceManager.GetString("BrushControl_Advanced", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à De base.
        /// </summary>
        public static string BrushControl_Basic {
            get {
                return ResourceManager.GetString("BrushControl_Basic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Gradient.
        /// </summary>
        public static string BrushEditor_Gradient {
            get {
                return ResourceManager.GetString("BrushEditor_Gradient", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Aucun remplissage.
        /// </summary>
        public static string BrushEditor_NoFill {
            get {
                return ResourceManager.GetString("BrushEditor_NoFill", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Solide.
        /// </summary>
        public static string BrushEditor_Solid {
            get {
                return ResourceManager.GetString("BrushEditor_Solid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Armistice 1918.
        /// </summary>
        public static string Calendar_NonWorkingDay_Armistice1918 {
            get {
                return ResourceManager.GetString("Calendar_NonWorkingDay_Armistice1918", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ascension.
        /// </summary>
        public static string Calendar_NonWorkingDay_Ascension {
            get {
                return ResourceManager.GetString("Calendar_NonWorkingDay_Ascension", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Assomption.
        /// </summary>
        public static string Calendar_NonWorkingDay_Assomption {
            get {
                return ResourceManager.GetString("Calendar_NonWorkingDay_Assomption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Dimanche de Pâques.
        /// </summary>
        public static string Calendar_NonWorkingDay_DimanchePaques {
            get {
                return ResourceManager.GetString("Calendar_NonWorkingDay_DimanchePaques", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Dimanche de Pentecote.
        /// </summary>
        public static string Calendar_NonWorkingDay_DimanchePentecote {
            get {
                return ResourceManager.GetString("Calendar_NonWorkingDay_DimanchePentecote", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Fête Nationale.
        /// </summary>
        public static string Calendar_NonWorkingDay_FeteNationale {
            get {
                return ResourceManager.GetString("Calendar_NonWorkingDay_FeteNationale", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Fête du Travail.
        /// </summary>
        public static string Calendar_NonWorkingDay_FeteTravail {
            get {
                return ResourceManager.GetString("Calendar_NonWorkingDay_FeteTravail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Jour de l&apos;An.
        /// </summary>
        public static string Calendar_NonWorkingDay_JourDeLan {
            get {
                return ResourceManager.GetString("Calendar_NonWorkingDay_JourDeLan", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Lundi de Pâques.
        /// </summary>
        public static string Calendar_NonWorkingDay_LundiPaques {
            get {
                return ResourceManager.GetString("Calendar_NonWorkingDay_LundiPaques", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Lundi de Pentecote.
        /// </summary>
        public static string Calendar_NonWorkingDay_LundiPentecote {
            get {
                return ResourceManager.GetString("Calendar_NonWorkingDay_LundiPentecote", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Noël.
        /// </summary>
        public static string Calendar_NonWorkingDay_Noel {
            get {
                return ResourceManager.GetString("Calendar_NonWorkingDay_Noel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Toussaint.
        /// </summary>
        public static string Calendar_NonWorkingDay_Toussaint {
            get {
                return ResourceManager.GetString("Calendar_NonWorkingDay_Toussaint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Victoire 1945.
        /// </summary>
        public static string Calendar_NonWorkingDay_Victoire1945 {
            get {
                return ResourceManager.GetString("Calendar_NonWorkingDay_Victoire1945", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Saints.
        /// </summary>
        public static string Calendar_Saints {
            get {
                return ResourceManager.GetString("Calendar_Saints", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Toutes les bordures.
        /// </summary>
        public static string CalendarCellEditor_Border_All {
            get {
                return ResourceManager.GetString("CalendarCellEditor_Border_All", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Bordure inférieure.
        /// </summary>
        public static string CalendarCellEditor_Border_Bottom {
            get {
                return ResourceManager.GetString("CalendarCellEditor_Border_Bottom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Horizontal.
        /// </summary>
        public static string CalendarCellEditor_Border_Horizontal {
            get {
                return ResourceManager.GetString("CalendarCellEditor_Border_Horizontal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Horizontal et Verticales.
        /// </summary>
        public static string CalendarCellEditor_Border_HorizontalAll {
            get {
                return ResourceManager.GetString("CalendarCellEditor_Border_HorizontalAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Intérieur.
        /// </summary>
        public static string CalendarCellEditor_Border_Inside {
            get {
                return ResourceManager.GetString("CalendarCellEditor_Border_Inside", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Bordure gauche.
        /// </summary>
        public static string CalendarCellEditor_Border_Left {
            get {
                return ResourceManager.GetString("CalendarCellEditor_Border_Left", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Aucune bordure.
        /// </summary>
        public static string CalendarCellEditor_Border_None {
            get {
                return ResourceManager.GetString("CalendarCellEditor_Border_None", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Extérieur.
        /// </summary>
        public static string CalendarCellEditor_Border_Outside {
            get {
                return ResourceManager.GetString("CalendarCellEditor_Border_Outside", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Bordure droite.
        /// </summary>
        public static string CalendarCellEditor_Border_Right {
            get {
                return ResourceManager.GetString("CalendarCellEditor_Border_Right", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Bordure supérieure.
        /// </summary>
        public static string CalendarCellEditor_Border_Top {
            get {
                return ResourceManager.GetString("CalendarCellEditor_Border_Top", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Verticale.
        /// </summary>
        public static string CalendarCellEditor_Border_Vertical {
            get {
                return ResourceManager.GetString("CalendarCellEditor_Border_Vertical", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Verticale et Horizontales.
        /// </summary>
        public static string CalendarCellEditor_Border_VerticalAll {
            get {
                return ResourceManager.GetString("CalendarCellEditor_Border_VerticalAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Bordure.
        /// </summary>
        public static string CalendarEditor_Border {
            get {
                return ResourceManager.GetString("CalendarEditor_Border", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Dates.
        /// </summary>
        public static string CalendarEditor_Date {
            get {
                return ResourceManager.GetString("CalendarEditor_Date", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Format d&apos;entêtes de jours.
        /// </summary>
        public static string CalendarEditor_DayHeaderFormat {
            get {
                return ResourceManager.GetString("CalendarEditor_DayHeaderFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Abbrégé.
        /// </summary>
        public static string CalendarEditor_DayHeaderFormat_Abbreviated {
            get {
                return ResourceManager.GetString("CalendarEditor_DayHeaderFormat_Abbreviated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Première lettre.
        /// </summary>
        public static string CalendarEditor_DayHeaderFormat_FirstLetter {
            get {
                return ResourceManager.GetString("CalendarEditor_DayHeaderFormat_FirstLetter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Normal.
        /// </summary>
        public static string CalendarEditor_DayHeaderFormat_Normal {
            get {
                return ResourceManager.GetString("CalendarEditor_DayHeaderFormat_Normal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Le plus court.
        /// </summary>
        public static string CalendarEditor_DayHeaderFormat_Shortest {
            get {
                return ResourceManager.GetString("CalendarEditor_DayHeaderFormat_Shortest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mode d&apos;affichage.
        /// </summary>
        public static string CalendarEditor_DisplayMode {
            get {
                return ResourceManager.GetString("CalendarEditor_DisplayMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Premier jour de la semaine.
        /// </summary>
        public static string CalendarEditor_FirstDayOfWeek {
            get {
                return ResourceManager.GetString("CalendarEditor_FirstDayOfWeek", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Masquer la ligne vierge de la fin du mois.
        /// </summary>
        public static string CalendarEditor_HideBlankRow {
            get {
                return ResourceManager.GetString("CalendarEditor_HideBlankRow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Format de mois - Abbrégé.
        /// </summary>
        public static string CalendarEditor_MonthFormat_Abbreviated {
            get {
                return ResourceManager.GetString("CalendarEditor_MonthFormat_Abbreviated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Format de mois - Abbrégé et année.
        /// </summary>
        public static string CalendarEditor_MonthFormat_AbbreviatedYear {
            get {
                return ResourceManager.GetString("CalendarEditor_MonthFormat_AbbreviatedYear", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Format de mois - Normal.
        /// </summary>
        public static string CalendarEditor_MonthFormat_Normal {
            get {
                return ResourceManager.GetString("CalendarEditor_MonthFormat_Normal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Format de mois - Normal et année.
        /// </summary>
        public static string CalendarEditor_MonthFormat_NormalYear {
            get {
                return ResourceManager.GetString("CalendarEditor_MonthFormat_NormalYear", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mois horizontal.
        /// </summary>
        public static string CalendarEditor_MonthHorizontal {
            get {
                return ResourceManager.GetString("CalendarEditor_MonthHorizontal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mois vertical.
        /// </summary>
        public static string CalendarEditor_MonthVertical {
            get {
                return ResourceManager.GetString("CalendarEditor_MonthVertical", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Jours fériés.
        /// </summary>
        public static string CalendarEditor_NonWorkingDays {
            get {
                return ResourceManager.GetString("CalendarEditor_NonWorkingDays", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Semestre.
        /// </summary>
        public static string CalendarEditor_Semester {
            get {
                return ResourceManager.GetString("CalendarEditor_Semester", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Afficher les noms des jours fériés.
        /// </summary>
        public static string CalendarEditor_ShowNonWorkingDayNames {
            get {
                return ResourceManager.GetString("CalendarEditor_ShowNonWorkingDayNames", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Afficher les jours fériés.
        /// </summary>
        public static string CalendarEditor_ShowNonWorkingDays {
            get {
                return ResourceManager.GetString("CalendarEditor_ShowNonWorkingDays", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Afficher les jours du mois précédent et suivant.
        /// </summary>
        public static string CalendarEditor_ShowOtherMonthDays {
            get {
                return ResourceManager.GetString("CalendarEditor_ShowOtherMonthDays", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Afficher les saints.
        /// </summary>
        public static string CalendarEditor_ShowSaints {
            get {
                return ResourceManager.GetString("CalendarEditor_ShowSaints", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Afficher les jours de fin de semaine.
        /// </summary>
        public static string CalendarEditor_ShowWeekendDays {
            get {
                return ResourceManager.GetString("CalendarEditor_ShowWeekendDays", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Afficher les numéros de semaine.
        /// </summary>
        public static string CalendarEditor_ShowWeeks {
            get {
                return ResourceManager.GetString("CalendarEditor_ShowWeeks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Dates.
        /// </summary>
        public static string CalendarEditor_Tab_Dates {
            get {
                return ResourceManager.GetString("CalendarEditor_Tab_Dates", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Jours.
        /// </summary>
        public static string CalendarEditor_Tab_Days {
            get {
                return ResourceManager.GetString("CalendarEditor_Tab_Days", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mois.
        /// </summary>
        public static string CalendarEditor_Tab_Months {
            get {
                return ResourceManager.GetString("CalendarEditor_Tab_Months", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Saint.
        /// </summary>
        public static string CalendarEditor_Tab_Saints {
            get {
                return ResourceManager.GetString("CalendarEditor_Tab_Saints", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Semaines.
        /// </summary>
        public static string CalendarEditor_Tab_Weeks {
            get {
                return ResourceManager.GetString("CalendarEditor_Tab_Weeks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Semaine.
        /// </summary>
        public static string CalendarEditor_Week {
            get {
                return ResourceManager.GetString("CalendarEditor_Week", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mode de semaine.
        /// </summary>
        public static string CalendarEditor_WeekMode {
            get {
                return ResourceManager.GetString("CalendarEditor_WeekMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Automatique.
        /// </summary>
        public static string CalendarEditor_WeekMode_Auto {
            get {
                return ResourceManager.GetString("CalendarEditor_WeekMode_Auto", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à 5 semaines.
        /// </summary>
        public static string CalendarEditor_WeekMode_FiveWeeks {
            get {
                return ResourceManager.GetString("CalendarEditor_WeekMode_FiveWeeks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à 6 semaines.
        /// </summary>
        public static string CalendarEditor_WeekMode_SixWeeks {
            get {
                return ResourceManager.GetString("CalendarEditor_WeekMode_SixWeeks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à CCITT Groupe 3.
        /// </summary>
        public static string CCITTGroupe3 {
            get {
                return ResourceManager.GetString("CCITTGroupe3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à CCITT Groupe 4.
        /// </summary>
        public static string CCITTGroupe4 {
            get {
                return ResourceManager.GetString("CCITTGroupe4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Compression.
        /// </summary>
        public static string Compression {
            get {
                return ResourceManager.GetString("Compression", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Défaut.
        /// </summary>
        public static string Default {
            get {
                return ResourceManager.GetString("Default", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Flou.
        /// </summary>
        public static string Effect_Blur {
            get {
                return ResourceManager.GetString("Effect_Blur", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rayon.
        /// </summary>
        public static string Effect_Blur_Radius {
            get {
                return ResourceManager.GetString("Effect_Blur_Radius", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Luminosité/Contraste.
        /// </summary>
        public static string Effect_BrightnessContrast {
            get {
                return ResourceManager.GetString("Effect_BrightnessContrast", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Luminosité.
        /// </summary>
        public static string Effect_BrightnessContrast_Brightness {
            get {
                return ResourceManager.GetString("Effect_BrightnessContrast_Brightness", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Contraste.
        /// </summary>
        public static string Effect_BrightnessContrast_Contrast {
            get {
                return ResourceManager.GetString("Effect_BrightnessContrast_Contrast", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ombre portée.
        /// </summary>
        public static string Effect_DropShadow {
            get {
                return ResourceManager.GetString("Effect_DropShadow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Profondeur du flou.
        /// </summary>
        public static string Effect_DropShadow_BlurRadius {
            get {
                return ResourceManager.GetString("Effect_DropShadow_BlurRadius", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Couleur.
        /// </summary>
        public static string Effect_DropShadow_Color {
            get {
                return ResourceManager.GetString("Effect_DropShadow_Color", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Direction.
        /// </summary>
        public static string Effect_DropShadow_Direction {
            get {
                return ResourceManager.GetString("Effect_DropShadow_Direction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Opacité.
        /// </summary>
        public static string Effect_DropShadow_Opacity {
            get {
                return ResourceManager.GetString("Effect_DropShadow_Opacity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Profondeur de l&apos;ombre.
        /// </summary>
        public static string Effect_DropShadow_ShadowDepth {
            get {
                return ResourceManager.GetString("Effect_DropShadow_ShadowDepth", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Exposition.
        /// </summary>
        public static string Effect_Exposure {
            get {
                return ResourceManager.GetString("Effect_Exposure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Exposition.
        /// </summary>
        public static string Effect_Exposure_Exposure {
            get {
                return ResourceManager.GetString("Effect_Exposure_Exposure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Nuance de gris.
        /// </summary>
        public static string Effect_Grayscale {
            get {
                return ResourceManager.GetString("Effect_Grayscale", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Inverser.
        /// </summary>
        public static string Effect_Invert {
            get {
                return ResourceManager.GetString("Effect_Invert", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Aperçu des tons clairs/foncés.
        /// </summary>
        public static string Effect_PreviewTonalClipping {
            get {
                return ResourceManager.GetString("Effect_PreviewTonalClipping", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Saturation.
        /// </summary>
        public static string Effect_Saturation {
            get {
                return ResourceManager.GetString("Effect_Saturation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Saturation.
        /// </summary>
        public static string Effect_Saturation_Saturation {
            get {
                return ResourceManager.GetString("Effect_Saturation_Saturation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sépia.
        /// </summary>
        public static string Effect_Sepia {
            get {
                return ResourceManager.GetString("Effect_Sepia", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Seuil.
        /// </summary>
        public static string Effect_Threshold {
            get {
                return ResourceManager.GetString("Effect_Threshold", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Seuil.
        /// </summary>
        public static string Effect_Threshold_Threshold {
            get {
                return ResourceManager.GetString("Effect_Threshold_Threshold", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Teinte.
        /// </summary>
        public static string Effect_Tint {
            get {
                return ResourceManager.GetString("Effect_Tint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Teinte.
        /// </summary>
        public static string Effect_Tint_Hue {
            get {
                return ResourceManager.GetString("Effect_Tint_Hue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Saturation.
        /// </summary>
        public static string Effect_Tint_Saturation {
            get {
                return ResourceManager.GetString("Effect_Tint_Saturation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Spirale.
        /// </summary>
        public static string Effect_Twirl {
            get {
                return ResourceManager.GetString("Effect_Twirl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Angle.
        /// </summary>
        public static string Effect_Twirl_Angle {
            get {
                return ResourceManager.GetString("Effect_Twirl_Angle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Centre.
        /// </summary>
        public static string Effect_Twirl_Center {
            get {
                return ResourceManager.GetString("Effect_Twirl_Center", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rayon.
        /// </summary>
        public static string Effect_Twirl_Radius {
            get {
                return ResourceManager.GetString("Effect_Twirl_Radius", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Assombrissement des bordures.
        /// </summary>
        public static string Effect_Vignetting {
            get {
                return ResourceManager.GetString("Effect_Vignetting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Assombrissement.
        /// </summary>
        public static string Effect_Vignetting_Amount {
            get {
                return ResourceManager.GetString("Effect_Vignetting_Amount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rayon.
        /// </summary>
        public static string Effect_Vignetting_Radius {
            get {
                return ResourceManager.GetString("Effect_Vignetting_Radius", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ajouter un effect.
        /// </summary>
        public static string EffectControl_AddEffects {
            get {
                return ResourceManager.GetString("EffectControl_AddEffects", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Modifier les paramètres de l&apos;effet.
        /// </summary>
        public static string EffectControl_EditEffects {
            get {
                return ResourceManager.GetString("EffectControl_EditEffects", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Effets.
        /// </summary>
        public static string EffectControl_Effects {
            get {
                return ResourceManager.GetString("EffectControl_Effects", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Supprimer l&apos;effet.
        /// </summary>
        public static string EffectControl_RemoveEffect {
            get {
                return ResourceManager.GetString("EffectControl_RemoveEffect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Couleur.
        /// </summary>
        public static string EffectGroup_Color {
            get {
                return ResourceManager.GetString("EffectGroup_Color", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Déformer.
        /// </summary>
        public static string EffectGroup_Distort {
            get {
                return ResourceManager.GetString("EffectGroup_Distort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Linéaire.
        /// </summary>
        public static string GradientBrushEditor_Linear {
            get {
                return ResourceManager.GetString("GradientBrushEditor_Linear", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Radial.
        /// </summary>
        public static string GradientBrushEditor_Radial {
            get {
                return ResourceManager.GetString("GradientBrushEditor_Radial", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Entrelacé.
        /// </summary>
        public static string Interlace {
            get {
                return ResourceManager.GetString("Interlace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ajouter aux favoris.
        /// </summary>
        public static string Lister_AddToFavorites {
            get {
                return ResourceManager.GetString("Lister_AddToFavorites", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Effacer les favoris.
        /// </summary>
        public static string Lister_ClearFavorites {
            get {
                return ResourceManager.GetString("Lister_ClearFavorites", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Effacer la liste récente.
        /// </summary>
        public static string Lister_ClearRecentList {
            get {
                return ResourceManager.GetString("Lister_ClearRecentList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Modifier les favoris...
        /// </summary>
        public static string Lister_EditFavorites {
            get {
                return ResourceManager.GetString("Lister_EditFavorites", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Accéder à la racine.
        /// </summary>
        public static string Lister_GoToRoot {
            get {
                return ResourceManager.GetString("Lister_GoToRoot", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Lecture du dossier en cours....
        /// </summary>
        public static string Lister_ReadingFolder {
            get {
                return ResourceManager.GetString("Lister_ReadingFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Emplacements récents.
        /// </summary>
        public static string Lister_RecentLocations {
            get {
                return ResourceManager.GetString("Lister_RecentLocations", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rafraichir.
        /// </summary>
        public static string Lister_Refresh {
            get {
                return ResourceManager.GetString("Lister_Refresh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à LZW.
        /// </summary>
        public static string LZW {
            get {
                return ResourceManager.GetString("LZW", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mixte.
        /// </summary>
        public static string Mixed {
            get {
                return ResourceManager.GetString("Mixed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Aucune.
        /// </summary>
        public static string None {
            get {
                return ResourceManager.GetString("None", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à de.
        /// </summary>
        public static string PageControl_Of {
            get {
                return ResourceManager.GetString("PageControl_Of", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Page.
        /// </summary>
        public static string PageControl_Page {
            get {
                return ResourceManager.GetString("PageControl_Page", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Code PNG.
        /// </summary>
        public static string PNGCodingSetting {
            get {
                return ResourceManager.GetString("PNGCodingSetting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Téléphone mobile.
        /// </summary>
        public static string QRCodeControl_CellPhone {
            get {
                return ResourceManager.GetString("QRCodeControl_CellPhone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ville.
        /// </summary>
        public static string QRCodeControl_City {
            get {
                return ResourceManager.GetString("QRCodeControl_City", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Coordonnées.
        /// </summary>
        public static string QRCodeControl_ContactDetails {
            get {
                return ResourceManager.GetString("QRCodeControl_ContactDetails", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Pays.
        /// </summary>
        public static string QRCodeControl_Country {
            get {
                return ResourceManager.GetString("QRCodeControl_Country", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Courriel.
        /// </summary>
        public static string QRCodeControl_EmailAddress {
            get {
                return ResourceManager.GetString("QRCodeControl_EmailAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Fax.
        /// </summary>
        public static string QRCodeControl_FaxNumber {
            get {
                return ResourceManager.GetString("QRCodeControl_FaxNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Prénom.
        /// </summary>
        public static string QRCodeControl_FirstName {
            get {
                return ResourceManager.GetString("QRCodeControl_FirstName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Titre de poste.
        /// </summary>
        public static string QRCodeControl_JobTitle {
            get {
                return ResourceManager.GetString("QRCodeControl_JobTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Nom de famille.
        /// </summary>
        public static string QRCodeControl_LastName {
            get {
                return ResourceManager.GetString("QRCodeControl_LastName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Société.
        /// </summary>
        public static string QRCodeControl_Organization {
            get {
                return ResourceManager.GetString("QRCodeControl_Organization", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à État/Province.
        /// </summary>
        public static string QRCodeControl_State {
            get {
                return ResourceManager.GetString("QRCodeControl_State", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rue.
        /// </summary>
        public static string QRCodeControl_StreetAddress {
            get {
                return ResourceManager.GetString("QRCodeControl_StreetAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Téléphone.
        /// </summary>
        public static string QRCodeControl_TelephoneNumber {
            get {
                return ResourceManager.GetString("QRCodeControl_TelephoneNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Site Web.
        /// </summary>
        public static string QRCodeControl_WebsiteAddress {
            get {
                return ResourceManager.GetString("QRCodeControl_WebsiteAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Code postal.
        /// </summary>
        public static string QRCodeControl_Zipcode {
            get {
                return ResourceManager.GetString("QRCodeControl_Zipcode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Qualité de l&apos;image.
        /// </summary>
        public static string QualityOfImage {
            get {
                return ResourceManager.GetString("QualityOfImage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à RLE.
        /// </summary>
        public static string Rle {
            get {
                return ResourceManager.GetString("Rle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rechercher un...
        /// </summary>
        public static string SearchTextBox_SearchFor {
            get {
                return ResourceManager.GetString("SearchTextBox_SearchFor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Alpha:.
        /// </summary>
        public static string SpectrumControl_A {
            get {
                return ResourceManager.GetString("SpectrumControl_A", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Bleu:.
        /// </summary>
        public static string SpectrumControl_B {
            get {
                return ResourceManager.GetString("SpectrumControl_B", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Couleur actuelle.
        /// </summary>
        public static string SpectrumControl_CurrentColor {
            get {
                return ResourceManager.GetString("SpectrumControl_CurrentColor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Vert:.
        /// </summary>
        public static string SpectrumControl_G {
            get {
                return ResourceManager.GetString("SpectrumControl_G", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Couleur initiale.
        /// </summary>
        public static string SpectrumControl_InitialColor {
            get {
                return ResourceManager.GetString("SpectrumControl_InitialColor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rouge:.
        /// </summary>
        public static string SpectrumControl_R {
            get {
                return ResourceManager.GetString("SpectrumControl_R", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Zip.
        /// </summary>
        public static string Zip {
            get {
                return ResourceManager.GetString("Zip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rafraichir.
        /// </summary>
        public static string ZoomViewer_Refresh {
            get {
                return ResourceManager.GetString("ZoomViewer_Refresh", resourceCulture);
            }
        }
    }
}
