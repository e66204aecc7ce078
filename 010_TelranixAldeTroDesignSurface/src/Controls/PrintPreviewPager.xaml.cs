using System.Windows.Controls;

namespace Telranix.AldeTro.DesignSurface.Controls
{
    /// <summary>
    /// Interaction logic for PrintPreviewPager.xaml
    /// </summary>
    public partial class PrintPreviewPager : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the markup content; without it the control stays empty.
        /// </summary>
        public PrintPreviewPager() { InitializeComponent(); }
    }
}
