/*
 * Holds editor-wide options in one shared instance that the static constructor creates. Animation,
 * crop destination-size visibility, color-space visibility and effect transitions start on, and
 * the megapixel limit starts at 2.0.
 */
namespace Telranix.MediaExpert.Editor
{
    public sealed class EditorSettings
    {
        static EditorSettings()
        {
            Current = new EditorSettings();
        }

        /// <summary>
        /// The constructor is private, so Current is the only instance; callers change settings by
        /// writing that instance's members.
        /// </summary>
        EditorSettings()
        {
            this.IsAnimationEnabled = true;
            this.IsCropKeepDestinationSizeVisible = true;
            this.IsColorSpacesVisible = true;
            this.MaxMegaPixel=2.0;

            this.UseEffectTransition = true;
        }

        public static readonly EditorSettings Current;

        public bool IsAnimationEnabled;

        public bool IsCropKeepDestinationSizeVisible { set; get; }
       
        public bool IsColorSpacesVisible { set; get; }
        
        public double MaxMegaPixel;

        public bool UseEffectTransition;
    }
}
