/*
 * Code-behind for a pane whose DataContext is a MainPaneViewModel: checking a tool radio button
 * makes that button's tool the active one in the ToolManager, close cancels tool creation, and
 * apply finishes it via DoneCreateTool.
 */
using System.Windows;
using System.Windows.Controls;
using BRAVATRO.Shell.AldeTro.ViewModels;

namespace BRAVATRO.Shell.AldeTro.Views
{
    /// <summary>
    /// Interaction logic for PhotosAndClipartsPane.xaml
    /// </summary>
    public partial class PhotosAndClipartsPane
    {
        public PhotosAndClipartsPane()
        {
            InitializeComponent();
        }

        private void RB_FileTools_Checked(object sender, RoutedEventArgs e)
        {
            var model = (MainPaneViewModel) DataContext;
            var toolVM = ((RadioButton) sender).DataContext as ToolViewModel;

            model.ToolManager.ActiveTool = toolVM.Tool;
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            var viewModel = ((Button) sender).DataContext as ToolViewModel;
            var model = (MainPaneViewModel) DataContext;
            // Close passes the clicked tool view model's UndoUnitToRemove to CancelCreateTool.
            model.CancelCreateTool(viewModel.UndoUnitToRemove);
        }

        private void ButtonApply_Click(object sender, RoutedEventArgs e)
        {
            var model = (MainPaneViewModel) DataContext;
            model.DoneCreateTool();
        }
    }
}
