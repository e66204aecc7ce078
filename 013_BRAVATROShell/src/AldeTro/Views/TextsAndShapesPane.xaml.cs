/*
 * Code-behind for a pane whose DataContext must be a MainPaneViewModel, while each of its buttons
 * carries a ToolViewModel as its own DataContext. Checking a radio button makes that tool the
 * active tool. Close calls CancelCreateTool with the tool's UndoUnitToRemove, and Apply calls
 * DoneCreateTool.
 */
using Telranix.DesignSurface;
using Telranix.DesignSurface.Tools;

using Telranix.AldeTro.DesignSurface.Tools;

using Telranix.AldeTro.DesignSurface;

using CommonServiceLocator;


using Telranix.AldeTro.DesignSurface.Commands;
using BRAVATRO.Shell.Properties;


using System.Windows;
using System.Windows.Controls;

using BRAVATRO.Shell.AldeTro.ViewModels;

namespace BRAVATRO.Shell.AldeTro.Views
{
    /// <summary>
    /// Interaction logic for TextsAndShapesPane.xaml
    /// </summary>
    public partial class TextsAndShapesPane : UserControl
    {
        #region Constructors
        /// <summary>
        /// Constructor for this class
        /// </summary>
        public TextsAndShapesPane()
        {
            InitializeComponent();
        }
        #endregion

        #region Methods

        private void RB_FileTools_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            // The cast throws if the pane's DataContext is not a MainPaneViewModel.
            var viewmodel = (MainPaneViewModel)DataContext;
            // The checked radio button's DataContext must be a ToolViewModel; the tool it holds
            // becomes the ToolManager's active tool.
            viewmodel.ToolManager.ActiveTool = (((RadioButton)sender).DataContext as ToolViewModel).Tool;           
            
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            var toolViewModel = ((Button)sender).DataContext as ToolViewModel;
            var viewmodel = (MainPaneViewModel)DataContext;
            // Passes the tool's UndoUnitToRemove to the view model when creation is cancelled.
            viewmodel.CancelCreateTool(toolViewModel.UndoUnitToRemove);
        }

        private void ButtonApply_Click(object sender, RoutedEventArgs e)
        {
            var viewmodel = (MainPaneViewModel)DataContext;
            viewmodel.DoneCreateTool();
        }
        #endregion
    }
}
