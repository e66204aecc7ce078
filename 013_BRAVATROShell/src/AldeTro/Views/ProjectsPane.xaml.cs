/*
 * Code-behind for a projects pane where only the apply button acts: it opens the file currently
 * selected in the Lister held as Child of the clicked button's CommandViewModel, through the
 * pane's MainPaneViewModel.
 */
using Telranix.Controls;
using BRAVATRO.Shell.AldeTro.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace BRAVATRO.Shell.AldeTro.Views
{
    /// <summary>
    /// Interaction logic for ProjectsPane.xaml
    /// </summary>
    public partial class ProjectsPane : UserControl
    {
        public ProjectsPane()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The checked and close handlers are empty, so those events do nothing in this pane.
        /// </summary>
        private void RB_FileTools_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
        }

        private void ButtonApply_Click(object sender, RoutedEventArgs e)
        {
            var lister = ((Button)sender).DataContext as CommandViewModel;
            var containedLister = lister.Child as Lister;

            // With no file selected in the lister, apply does nothing.
            if (containedLister.CurrentFile != null)
            {
                var mainPane = (MainPaneViewModel)DataContext;
                mainPane.Open(containedLister.CurrentFile.Path, true);
            }
        }
    }
}
