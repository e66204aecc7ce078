using System;
using System.Windows.Controls;

namespace Telranix.MediaExpert.Viewer
{
    /// <summary>
    /// A toolbar button of the viewer. Its icons are not in the sources, so a button without content
    /// shows its name (buttonPrev shows "Prev").
    /// </summary>
    public class TelranixImageButton : Button
    {
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            if (Content == null && !string.IsNullOrEmpty(Name))
                Content = Name.StartsWith("button") ? Name.Substring("button".Length) : Name;
        }
    }
}
