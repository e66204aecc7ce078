namespace Telranix.MediaExpert.Editor.Properties
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Strongly typed access to Properties/Resources.resx (the strings the editor shows).
    /// </summary>
    internal class Resources
    {
        private static ResourceManager _resourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                return _resourceManager ?? (_resourceManager = new ResourceManager("Telranix.MediaExpert.Editor.Properties.Resources", typeof(Resources).Assembly));
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static string Angle { get { return ResourceManager.GetString("Angle", Culture); } }
        internal static string ArgumentException_AdornerAlreadyAssociated { get { return ResourceManager.GetString("ArgumentException_AdornerAlreadyAssociated", Culture); } }
        internal static string ArgumentInvalid_AdornerBindingAlreadyAttached { get { return ResourceManager.GetString("ArgumentInvalid_AdornerBindingAlreadyAttached", Culture); } }
        internal static string Bold { get { return ResourceManager.GetString("Bold", Culture); } }
        internal static string BorderSize { get { return ResourceManager.GetString("BorderSize", Culture); } }
        internal static string BringForward { get { return ResourceManager.GetString("BringForward", Culture); } }
        internal static string BringToFront { get { return ResourceManager.GetString("BringToFront", Culture); } }
        internal static string BrushPresets { get { return ResourceManager.GetString("BrushPresets", Culture); } }
        internal static string Cut { get { return ResourceManager.GetString("Cut", Culture); } }
        internal static string Delete { get { return ResourceManager.GetString("Delete", Culture); } }
        internal static string DropShadowDisplayName { get { return ResourceManager.GetString("DropShadowDisplayName", Culture); } }
        internal static string Element { get { return ResourceManager.GetString("Element", Culture); } }
        internal static string EmbossedDisplayName { get { return ResourceManager.GetString("EmbossedDisplayName", Culture); } }
        internal static string Feather_FeatherLevelDisplayName { get { return ResourceManager.GetString("Feather_FeatherLevelDisplayName", Culture); } }
        internal static string FlipHorizontal { get { return ResourceManager.GetString("FlipHorizontal", Culture); } }
        internal static string FlipVertical { get { return ResourceManager.GetString("FlipVertical", Culture); } }
        internal static string Font { get { return ResourceManager.GetString("Font", Culture); } }
        internal static string FontStretch { get { return ResourceManager.GetString("FontStretch", Culture); } }
        internal static string FontStyle { get { return ResourceManager.GetString("FontStyle", Culture); } }
        internal static string FontWeight { get { return ResourceManager.GetString("FontWeight", Culture); } }
        internal static string GloomDisplayName { get { return ResourceManager.GetString("GloomDisplayName", Culture); } }
        internal static string GroupDisplayName { get { return ResourceManager.GetString("GroupDisplayName", Culture); } }
        internal static string GroupElements { get { return ResourceManager.GetString("GroupElements", Culture); } }
        internal static string GrowablePoissonDiskDisplayName { get { return ResourceManager.GetString("GrowablePoissonDiskDisplayName", Culture); } }
        internal static string Hardness { get { return ResourceManager.GetString("Hardness", Culture); } }
        internal static string ImageDisplayName { get { return ResourceManager.GetString("ImageDisplayName", Culture); } }
        internal static string ImageQuality { get { return ResourceManager.GetString("ImageQuality", Culture); } }
        internal static string InvalidOperation_AdornerBindingAlreadyActivated { get { return ResourceManager.GetString("InvalidOperation_AdornerBindingAlreadyActivated", Culture); } }
        internal static string InvalidOperation_AdornerBindingNotAssociated { get { return ResourceManager.GetString("InvalidOperation_AdornerBindingNotAssociated", Culture); } }
        internal static string InvalidOperation_DesignerIsActive { get { return ResourceManager.GetString("InvalidOperation_DesignerIsActive", Culture); } }
        internal static string InvalidOperation_ObjectInitialized { get { return ResourceManager.GetString("InvalidOperation_ObjectInitialized", Culture); } }
        internal static string InvalidOperation_ParameterInvalidType { get { return ResourceManager.GetString("InvalidOperation_ParameterInvalidType", Culture); } }
        internal static string InvalidOperation_PropertyIsRequired { get { return ResourceManager.GetString("InvalidOperation_PropertyIsRequired", Culture); } }
        internal static string InvertColorDisplayName { get { return ResourceManager.GetString("InvertColorDisplayName", Culture); } }
        internal static string InvertSelection { get { return ResourceManager.GetString("InvertSelection", Culture); } }
        internal static string Italic { get { return ResourceManager.GetString("Italic", Culture); } }
        internal static string LightControlDisplayName { get { return ResourceManager.GetString("LightControlDisplayName", Culture); } }
        internal static string LightStreakDisplayName { get { return ResourceManager.GetString("LightStreakDisplayName", Culture); } }
        internal static string LoadImage { get { return ResourceManager.GetString("LoadImage", Culture); } }
        internal static string MagnifyDisplayName { get { return ResourceManager.GetString("MagnifyDisplayName", Culture); } }
        internal static string Move { get { return ResourceManager.GetString("Move", Culture); } }
        internal static string MoveDown { get { return ResourceManager.GetString("MoveDown", Culture); } }
        internal static string NoImageOrDrawingElementInClipboard { get { return ResourceManager.GetString("NoImageOrDrawingElementInClipboard", Culture); } }
        internal static string NoScannerFoundMsg { get { return ResourceManager.GetString("NoScannerFoundMsg", Culture); } }
        internal static string Paste { get { return ResourceManager.GetString("Paste", Culture); } }
        internal static string PixelateDisplayName { get { return ResourceManager.GetString("PixelateDisplayName", Culture); } }
        internal static string Rasterize { get { return ResourceManager.GetString("Rasterize", Culture); } }
        internal static string Rescale { get { return ResourceManager.GetString("Rescale", Culture); } }
        internal static string Resize { get { return ResourceManager.GetString("Resize", Culture); } }
        internal static string RippleDisplayName { get { return ResourceManager.GetString("RippleDisplayName", Culture); } }
        internal static string Rotate { get { return ResourceManager.GetString("Rotate", Culture); } }
        internal static string ScalingEnabled { get { return ResourceManager.GetString("ScalingEnabled", Culture); } }
        internal static string SelectionFromShape { get { return ResourceManager.GetString("SelectionFromShape", Culture); } }
        internal static string SelectionModeDisplayName { get { return ResourceManager.GetString("SelectionModeDisplayName", Culture); } }
        internal static string SendBackward { get { return ResourceManager.GetString("SendBackward", Culture); } }
        internal static string SendToBack { get { return ResourceManager.GetString("SendToBack", Culture); } }
        internal static string ShapeDisplayName { get { return ResourceManager.GetString("ShapeDisplayName", Culture); } }
        internal static string ShapeFromSelection { get { return ResourceManager.GetString("ShapeFromSelection", Culture); } }
        internal static string SharpenDisplayName { get { return ResourceManager.GetString("SharpenDisplayName", Culture); } }
        internal static string SmoothMagnifyDisplayName { get { return ResourceManager.GetString("SmoothMagnifyDisplayName", Culture); } }
        internal static string SpacingRatioDisplayName { get { return ResourceManager.GetString("SpacingRatioDisplayName", Culture); } }
        internal static string SwirlDisplayName { get { return ResourceManager.GetString("SwirlDisplayName", Culture); } }
        internal static string Text { get { return ResourceManager.GetString("Text", Culture); } }
        internal static string ToneMappingDisplayName { get { return ResourceManager.GetString("ToneMappingDisplayName", Culture); } }
        internal static string Trim { get { return ResourceManager.GetString("Trim", Culture); } }
        internal static string UngroupElements { get { return ResourceManager.GetString("UngroupElements", Culture); } }
    }
}
