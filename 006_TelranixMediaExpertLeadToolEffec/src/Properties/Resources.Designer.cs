namespace Telranix.MediaExpert.LeadToolEffects.Properties {
    using System;
    
    
    /// <summary>
    ///   Une classe de ressource fortement typée destinée, entre autres, 
    ///   à la consultation des chaînes localisées.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
    // à l'aide d'un outil, tel que ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis réexécutez ResGen
    // avec l'option /str ou régénérez votre projet VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Retourne l'instance ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Telranix.MediaExpert.LeadToolEffects.Properties.Resources", typeof(Resources).Assembly);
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
        ///   Recherche une chaîne localisée semblable à Blacks.
        /// </summary>
        public static string AdjustBlacks {
            get {
                return ResourceManager.GetString("AdjustBlacks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Blues.
        /// </summary>
        public static string AdjustBlues {
            get {
                return ResourceManager.GetString("AdjustBlues", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Cyans.
        /// </summary>
        public static string AdjustCyans {
            get {
                return ResourceManager.GetString("AdjustCyans", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Greens.
        /// </summary>
        public static string AdjustGreens {
            get {
                return ResourceManager.GetString("AdjustGreens", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Magentas.
        /// </summary>
        public static string AdjustMagentas {
            get {
                return ResourceManager.GetString("AdjustMagentas", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Neutral.
        /// </summary>
        public static string AdjustNeutrals {
            get {
                return ResourceManager.GetString("AdjustNeutrals", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Reds.
        /// </summary>
        public static string AdjustReds {
            get {
                return ResourceManager.GetString("AdjustReds", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Adjust Tint.
        /// </summary>
        public static string AdjustTintDisplayName {
            get {
                return ResourceManager.GetString("AdjustTintDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Whites.
        /// </summary>
        public static string AdjustWhites {
            get {
                return ResourceManager.GetString("AdjustWhites", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Yellows.
        /// </summary>
        public static string AdjustYellows {
            get {
                return ResourceManager.GetString("AdjustYellows", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Aging.
        /// </summary>
        public static string AgingDisplayName {
            get {
                return ResourceManager.GetString("AgingDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Amounts.
        /// </summary>
        public static string Amount {
            get {
                return ResourceManager.GetString("Amount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Amplitudes.
        /// </summary>
        public static string Amplitude {
            get {
                return ResourceManager.GetString("Amplitude", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Angle.
        /// </summary>
        public static string Angle {
            get {
                return ResourceManager.GetString("Angle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Dimension.
        /// </summary>
        public static string AntiAliasing_DimensionDisplayName {
            get {
                return ResourceManager.GetString("AntiAliasing_DimensionDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Anti-Aliasing.
        /// </summary>
        public static string AntiAliasingDisplayName {
            get {
                return ResourceManager.GetString("AntiAliasingDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Auto Color Level.
        /// </summary>
        public static string AutoColorLevelDisplayName {
            get {
                return ResourceManager.GetString("AutoColorLevelDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Black.
        /// </summary>
        public static string Black {
            get {
                return ResourceManager.GetString("Black", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Bricks.
        /// </summary>
        public static string BricksTextureDisplayName {
            get {
                return ResourceManager.GetString("BricksTextureDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Brightness.
        /// </summary>
        public static string Brightness {
            get {
                return ResourceManager.GetString("Brightness", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Height.
        /// </summary>
        public static string CellHeightDisplayName {
            get {
                return ResourceManager.GetString("CellHeightDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Width.
        /// </summary>
        public static string CellWidthDisplayName {
            get {
                return ResourceManager.GetString("CellWidthDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Select the color component to adjust:.
        /// </summary>
        public static string ChooseTheColorComponentToAdjust {
            get {
                return ResourceManager.GetString("ChooseTheColorComponentToAdjust", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Choose the color to tint:.
        /// </summary>
        public static string ChooseTint {
            get {
                return ResourceManager.GetString("ChooseTint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Cloud Color.
        /// </summary>
        public static string CloudCloudColorDisplayName {
            get {
                return ResourceManager.GetString("CloudCloudColorDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Clouds.
        /// </summary>
        public static string CloudsDisplayName {
            get {
                return ResourceManager.GetString("CloudsDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sky Color.
        /// </summary>
        public static string CloudSkyColorDisplayName {
            get {
                return ResourceManager.GetString("CloudSkyColorDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Color.
        /// </summary>
        public static string Color {
            get {
                return ResourceManager.GetString("Color", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Colored Balls.
        /// </summary>
        public static string ColoredBallsDisplayName {
            get {
                return ResourceManager.GetString("ColoredBallsDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ball Sizes.
        /// </summary>
        public static string ColoredBallSizeDisplayName {
            get {
                return ResourceManager.GetString("ColoredBallSizeDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ball Size Variations.
        /// </summary>
        public static string ColoredBallSizeVariationDisplayName {
            get {
                return ResourceManager.GetString("ColoredBallSizeVariationDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Colored Pencil.
        /// </summary>
        public static string ColoredPencilDisplayName {
            get {
                return ResourceManager.GetString("ColoredPencilDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Component / Position / Resolution / Layer.
        /// </summary>
        public static string ComponentPositionResolutionLayer {
            get {
                return ResourceManager.GetString("ComponentPositionResolutionLayer", resourceCulture);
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
        ///   Recherche une chaîne localisée semblable à Compression Ratio.
        /// </summary>
        public static string CompressionRatio {
            get {
                return ResourceManager.GetString("CompressionRatio", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Contour.
        /// </summary>
        public static string ContourDisplayName {
            get {
                return ResourceManager.GetString("ContourDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Cubism.
        /// </summary>
        public static string CubismDisplayName {
            get {
                return ResourceManager.GetString("CubismDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Edge Length.
        /// </summary>
        public static string CubismLengthDisplayName {
            get {
                return ResourceManager.GetString("CubismLengthDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Line Spacing.
        /// </summary>
        public static string CubismSpacingDisplayName {
            get {
                return ResourceManager.GetString("CubismSpacingDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Cyan.
        /// </summary>
        public static string Cyan {
            get {
                return ResourceManager.GetString("Cyan", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Decomposition Level.
        /// </summary>
        public static string DecompositionLevel {
            get {
                return ResourceManager.GetString("DecompositionLevel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Dimension.
        /// </summary>
        public static string Dimension {
            get {
                return ResourceManager.GetString("Dimension", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Dry.
        /// </summary>
        public static string DryDisplayName {
            get {
                return ResourceManager.GetString("DryDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Dust.
        /// </summary>
        public static string DustDisplayName {
            get {
                return ResourceManager.GetString("DustDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Edge Sharpness.
        /// </summary>
        public static string EdgeSharpnessDisplayName {
            get {
                return ResourceManager.GetString("EdgeSharpnessDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Edges&apos; Width.
        /// </summary>
        public static string EdgesWidth {
            get {
                return ResourceManager.GetString("EdgesWidth", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Era Type.
        /// </summary>
        public static string EraTypeDisplayName {
            get {
                return ResourceManager.GetString("EraTypeDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Fade Details.
        /// </summary>
        public static string FadeDetailsDisplayName {
            get {
                return ResourceManager.GetString("FadeDetailsDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à File size.
        /// </summary>
        public static string FileSize {
            get {
                return ResourceManager.GetString("FileSize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Fire.
        /// </summary>
        public static string FireDisplayName {
            get {
                return ResourceManager.GetString("FireDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Flame Movement.
        /// </summary>
        public static string FireFlameMovement {
            get {
                return ResourceManager.GetString("FireFlameMovement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Flame Size.
        /// </summary>
        public static string FireFlameSize {
            get {
                return ResourceManager.GetString("FireFlameSize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Frequency.
        /// </summary>
        public static string Frequency {
            get {
                return ResourceManager.GetString("Frequency", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Fuzziness.
        /// </summary>
        public static string Fuzziness {
            get {
                return ResourceManager.GetString("Fuzziness", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Glass.
        /// </summary>
        public static string GlassDisplayName {
            get {
                return ResourceManager.GetString("GlassDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Height.
        /// </summary>
        public static string Height {
            get {
                return ResourceManager.GetString("Height", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Impressionist.
        /// </summary>
        public static string ImpressionistDisplayName {
            get {
                return ResourceManager.GetString("ImpressionistDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Layer / Resolution / Position / Component.
        /// </summary>
        public static string LayerResolutionComponentPosition {
            get {
                return ResourceManager.GetString("LayerResolutionComponentPosition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Lens flare.
        /// </summary>
        public static string LensFlareDisplayName {
            get {
                return ResourceManager.GetString("LensFlareDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Lens Type.
        /// </summary>
        public static string LensTypeDisplayName {
            get {
                return ResourceManager.GetString("LensTypeDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Lossless.
        /// </summary>
        public static string Lossless {
            get {
                return ResourceManager.GetString("Lossless", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Magenta.
        /// </summary>
        public static string Magenta {
            get {
                return ResourceManager.GetString("Magenta", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Number of Balls.
        /// </summary>
        public static string NumberOfBallsDisplayName {
            get {
                return ResourceManager.GetString("NumberOfBallsDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Oilify.
        /// </summary>
        public static string OilifyDisplayName {
            get {
                return ResourceManager.GetString("OilifyDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Orientation.
        /// </summary>
        public static string Orientation {
            get {
                return ResourceManager.GetString("Orientation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Paper Roughness.
        /// </summary>
        public static string PaperRoughnessDisplayName {
            get {
                return ResourceManager.GetString("PaperRoughnessDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Pencil Roughness.
        /// </summary>
        public static string PencilRoughnessDisplayName {
            get {
                return ResourceManager.GetString("PencilRoughnessDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Picturize List.
        /// </summary>
        public static string PicturizeListDisplayName {
            get {
                return ResourceManager.GetString("PicturizeListDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Pointillism.
        /// </summary>
        public static string PointillismDisplayName {
            get {
                return ResourceManager.GetString("PointillismDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Dots Size.
        /// </summary>
        public static string PointillismDotsSizeDisplayName {
            get {
                return ResourceManager.GetString("PointillismDotsSizeDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Position / Component / Resolution / Layer.
        /// </summary>
        public static string PositionComponentResolutionLayer {
            get {
                return ResourceManager.GetString("PositionComponentResolutionLayer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Progressing Order.
        /// </summary>
        public static string ProgressingOrder {
            get {
                return ResourceManager.GetString("ProgressingOrder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Progressive Decodage Options.
        /// </summary>
        public static string ProgressiveDecodageOptions {
            get {
                return ResourceManager.GetString("ProgressiveDecodageOptions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Puzzle.
        /// </summary>
        public static string PuzzleDisplayName {
            get {
                return ResourceManager.GetString("PuzzleDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Pieces (Horizontal).
        /// </summary>
        public static string PuzzlePieceHorizontalDisplayName {
            get {
                return ResourceManager.GetString("PuzzlePieceHorizontalDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Pieces per side.
        /// </summary>
        public static string PuzzlePiecePerSideDisplayName {
            get {
                return ResourceManager.GetString("PuzzlePiecePerSideDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Pieces (Vertical).
        /// </summary>
        public static string PuzzlePieceVerticalDisplayName {
            get {
                return ResourceManager.GetString("PuzzlePieceVerticalDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Red.
        /// </summary>
        public static string RedTintDisplayName {
            get {
                return ResourceManager.GetString("RedTintDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Resolution / Layer / Component / Position.
        /// </summary>
        public static string ResolutionLayerComponentPosition {
            get {
                return ResourceManager.GetString("ResolutionLayerComponentPosition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Resolution / Position / Component / Layer.
        /// </summary>
        public static string ResolutionPositionComponentLayer {
            get {
                return ResourceManager.GetString("ResolutionPositionComponentLayer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à RLE Compressed.
        /// </summary>
        public static string RleCompressed {
            get {
                return ResourceManager.GetString("RleCompressed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Selective Color.
        /// </summary>
        public static string SelectiveColorDisplayName {
            get {
                return ResourceManager.GetString("SelectiveColorDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sepia.
        /// </summary>
        public static string SepiaColorDisplayName {
            get {
                return ResourceManager.GetString("SepiaColorDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Shape.
        /// </summary>
        public static string Shape {
            get {
                return ResourceManager.GetString("Shape", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ball Size.
        /// </summary>
        public static string Size {
            get {
                return ResourceManager.GetString("Size", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Dimension.
        /// </summary>
        public static string SnowDimensionDisplayName {
            get {
                return ResourceManager.GetString("SnowDimensionDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Snow.
        /// </summary>
        public static string SnowDisplayName {
            get {
                return ResourceManager.GetString("SnowDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Solarize.
        /// </summary>
        public static string SolarizeDisplayName {
            get {
                return ResourceManager.GetString("SolarizeDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Strength.
        /// </summary>
        public static string Strength {
            get {
                return ResourceManager.GetString("Strength", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Stroke Length.
        /// </summary>
        public static string StrokeLengthDisplayName {
            get {
                return ResourceManager.GetString("StrokeLengthDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Threshold.
        /// </summary>
        public static string Threshold {
            get {
                return ResourceManager.GetString("Threshold", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Tile.
        /// </summary>
        public static string Tile {
            get {
                return ResourceManager.GetString("Tile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Height.
        /// </summary>
        public static string TileHeight {
            get {
                return ResourceManager.GetString("TileHeight", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Width.
        /// </summary>
        public static string TileWidth {
            get {
                return ResourceManager.GetString("TileWidth", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Uncompressed.
        /// </summary>
        public static string Uncompressed {
            get {
                return ResourceManager.GetString("Uncompressed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Vignnet.
        /// </summary>
        public static string VignnetDisplayName {
            get {
                return ResourceManager.GetString("VignnetDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Width.
        /// </summary>
        public static string Width {
            get {
                return ResourceManager.GetString("Width", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Yellow.
        /// </summary>
        public static string Yellow {
            get {
                return ResourceManager.GetString("Yellow", resourceCulture);
            }
        }
    }
}
