using System.Windows.Controls;

namespace BRAVATRO.Shell.Editor.FileOperations.Panes
{
    /// <summary>
    /// Interaction logic for FileOperationNewPane.xaml
    /// </summary>
    public partial class FileOperationNewPane : UserControl
    {
        #region Constructors/destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="FileOperationNewPane"/> class.
        /// </summary>
        public FileOperationNewPane()
        {
            // Builds the width, height and resolution editors declared in the XAML. The pane has
            // no code of its own beyond this.
            InitializeComponent();
        }

        #endregion Constructors/destructor
    }
}
