/*
 * Declares the routed UI commands of the design surface and of its views as static fields. Each
 * one is built by Create from a single name, which serves both as the command's Name and as the
 * key of its display text. SceneViewCommands reuses the same factory with its own owner type.
 */
using System.Windows.Input;

namespace Telranix.AldeTro.DesignSurface.Commands
{
    /// <summary>
    /// The routed commands of the design surface. The shell forwards each by its name to the
    /// command service, where the view model has put the command of the same name.
    /// </summary>
    public static class SceneCommands
    {
        /// <summary>
        /// Changing the string passed to Create changes both the command's Name and the resource
        /// key Command_[name]Text that it reads.
        /// </summary>
        public static readonly RoutedUICommand SelectNone = Create("SelectNone", typeof(SceneCommands));
        public static readonly RoutedUICommand SelectPrevious = Create("SelectPrevious", typeof(SceneCommands));
        public static readonly RoutedUICommand SelectNext = Create("SelectNext", typeof(SceneCommands));
        public static readonly RoutedUICommand SelectInvert = Create("SelectInvert", typeof(SceneCommands));
        /// <summary>
        /// Every field of this class passes typeof(SceneCommands) as its owner, which
        /// RoutedUICommand keeps as OwnerType.
        /// </summary>
        public static readonly RoutedUICommand BringToFront = Create("BringToFront", typeof(SceneCommands));
        public static readonly RoutedUICommand BringForward = Create("BringForward", typeof(SceneCommands));
        public static readonly RoutedUICommand SendBackward = Create("SendBackward", typeof(SceneCommands));
        public static readonly RoutedUICommand SendToBack = Create("SendToBack", typeof(SceneCommands));
        /// <summary>
        /// Static fields are initialized in declaration order when the class is first used, and
        /// each one reads StringTable through Create.
        /// </summary>
        public static readonly RoutedUICommand AlignLeft = Create("AlignLeft", typeof(SceneCommands));
        public static readonly RoutedUICommand AlignTop = Create("AlignTop", typeof(SceneCommands));
        public static readonly RoutedUICommand AlignRight = Create("AlignRight", typeof(SceneCommands));
        public static readonly RoutedUICommand AlignBottom = Create("AlignBottom", typeof(SceneCommands));
        public static readonly RoutedUICommand AlignCenter = Create("AlignCenter", typeof(SceneCommands));
        public static readonly RoutedUICommand AlignMiddle = Create("AlignMiddle", typeof(SceneCommands));
        public static readonly RoutedUICommand Group = Create("Group", typeof(SceneCommands));
        public static readonly RoutedUICommand Ungroup = Create("Ungroup", typeof(SceneCommands));
        public static readonly RoutedUICommand MakeCompoundPath = Create("MakeCompoundPath", typeof(SceneCommands));
        public static readonly RoutedUICommand ReleaseCompoundPath = Create("ReleaseCompoundPath", typeof(SceneCommands));
        public static readonly RoutedUICommand ConvertToPath = Create("ConvertToPath", typeof(SceneCommands));
        public static readonly RoutedUICommand AddPhotoCredits = Create("AddPhotoCredits", typeof(SceneCommands));
        public static readonly RoutedUICommand MatchHeight = Create("MatchHeight", typeof(SceneCommands));
        public static readonly RoutedUICommand MatchWidth = Create("MatchWidth", typeof(SceneCommands));
        public static readonly RoutedUICommand MatchSize = Create("MatchSize", typeof(SceneCommands));
        public static readonly RoutedUICommand Duplicate = Create("Duplicate", typeof(SceneCommands));
        public static readonly RoutedUICommand Print = Create("Print", typeof(SceneCommands));

        /// <summary>
        /// A command named name, with the text StringTable holds as Command_[name]Text.
        /// </summary>
        internal static RoutedUICommand Create(string name, System.Type owner)
        {
            // Looks up Command_[name]Text in StringTable.Culture; for example, ZoomIn reads
            // Command_ZoomInText. When the resource is missing, GetString returns null and the
            // name itself becomes the text. The name is also passed as the command's Name, and
            // owner as its OwnerType.
            return new RoutedUICommand(StringTable.ResourceManager.GetString("Command_" + name + "Text", StringTable.Culture) ?? name, name, owner);
        }
    }

    /// <summary>
    /// The routed commands of a view (zoom), forwarded like SceneCommands.
    /// </summary>
    public static class SceneViewCommands
    {
        /// <summary>
        /// These fields share the internal Create, so they follow the same text lookup but report
        /// SceneViewCommands as their owner.
        /// </summary>
        public static readonly RoutedUICommand ZoomIn = SceneCommands.Create("ZoomIn", typeof(SceneViewCommands));
        public static readonly RoutedUICommand ZoomOut = SceneCommands.Create("ZoomOut", typeof(SceneViewCommands));
        public static readonly RoutedUICommand ActualSize = SceneCommands.Create("ActualSize", typeof(SceneViewCommands));
        public static readonly RoutedUICommand Fit = SceneCommands.Create("Fit", typeof(SceneViewCommands));
        /// <summary>
        /// Follows the same pattern; its text key is Command_ZoomFactorText.
        /// </summary>
        public static readonly RoutedUICommand ZoomFactor = SceneCommands.Create("ZoomFactor", typeof(SceneViewCommands));
    }
}
