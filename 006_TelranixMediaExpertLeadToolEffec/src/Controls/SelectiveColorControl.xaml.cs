#region Using Directives

using System.Windows.Controls;

#endregion

namespace Telranix.MediaExpert.LeadToolEffects.Controls
{
    /// <summary>
    /// The SelectiveColorControl behind-code class.
    /// </summary>
    public partial class SelectiveColorControl : UserControl
    {
        /// <summary>
        /// Initializes a new SelectiveColorControl instance.
        /// </summary>
        public SelectiveColorControl()
        {
            // Loads the XAML layout into this control; without it the panel stays empty and named
            // elements remain null.
            InitializeComponent();
        }
    }
}
