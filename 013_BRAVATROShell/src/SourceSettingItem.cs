/*
 * Pairs a Source with its settings pane and, on construction, gives the pane a SourceWrapper
 * around that source.
 */
#region

using Telranix.MediaExpert.Browser;
using BRAVATRO.Shell.Browser;

#endregion

namespace BRAVATRO.Shell
{
    internal class SourceSettingItem
    {
        public SourceSettingItem(Source source, BaseMediaSourceSettingPane pane)
        {
            Source = source;
            SourceSettingPane = pane;
            // The wrapper is made only here; assigning Source later leaves the pane's wrapper
            // unchanged.
            pane.SourceWrapper = new SourceWrapper(source);
        }

        public Source Source { get; set; }
        public BaseMediaSourceSettingPane SourceSettingPane { get; set; }
    }
}
