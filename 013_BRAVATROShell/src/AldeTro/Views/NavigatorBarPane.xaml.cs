using System.Windows.Controls;

namespace BRAVATRO.Shell.AldeTro.Views
{
    /// <summary>
    /// Interaction logic for NavigatorBarPane.xaml
    /// </summary>
    public partial class NavigatorBarPane : UserControl
    {

        #region Constructors
        /// <summary>
        /// Constructor for this class
        /// </summary>
        public NavigatorBarPane()
        {
            // Only loads the XAML layout; this pane has no behaviour in code.
            InitializeComponent();
        }
        #endregion
    }
}
