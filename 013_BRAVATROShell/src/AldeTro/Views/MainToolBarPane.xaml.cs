/*
 * Code-behind for a WPF toolbar that uses itself as its DataContext. It exposes two command lists,
 * one for alignment and one for z-order, and keeps a zoom slider in step with the active print or
 * print preview view. The constructor only builds the command lists. Service lookups and event
 * subscriptions wait until Loaded, which then makes the first call to RefreshButtonStates. The
 * slider works on the square root of the zoom, and _ignorePropertyChange stops a zoom change
 * raised by the artboard from being sent back to it. RefreshButtonStates also sets the check state
 * of the selection button and shows or hides the editing panels according to ToolVisibility, which
 * follows the view model's print mode.
 */
using Telranix.Controls;
using Telranix.DesignSurface;
using Telranix.DesignSurface.Tools;

using Telranix.Documents;

using Telranix.AldeTro.DesignSurface.Commands;
using Telranix.AldeTro.DesignSurface.Tools;
using Telranix.AldeTro.DesignSurface.Views;


using CommonServiceLocator;

using BRAVATRO.Shell.AldeTro.ViewModels;
using BRAVATRO.Shell.Properties;

using System;

using System.Collections.ObjectModel;

using System.ComponentModel;
using System.Windows;

using System.Windows.Controls;

namespace BRAVATRO.Shell.AldeTro.Views
{
    /// <summary>
    /// Interaction logic for MainToolBarPane.xaml
    /// </summary>
    public partial class MainToolBarPane : UserControl
    {

        #region Fields

        /// <summary>
        /// Both stay null until MainToolBarPane_Loaded resolves them, so RefreshButtonStates and
        /// the zoom handlers can only work once the control has loaded.
        /// </summary>
        private MainPaneViewModel _viewModel;
        private IViewService _viewService;
        /// <summary>
        /// Filled once in the constructor and read through AlignCommands. The toolbar adds no
        /// commands to or removes none from either list after that.
        /// </summary>
        public ObservableCollection<AldeTroCommand> _alignCommands = new ObservableCollection<AldeTroCommand>();
        public ObservableCollection<AldeTroCommand> _zIndexCommands = new ObservableCollection<AldeTroCommand>();
        // used to ignore property changed events
        private bool _ignorePropertyChange = false;

        #endregion

        #region Properties

        /// <summary>
        /// The XAML binds to this property; it works because DataContext is the control itself.
        /// </summary>
        public ObservableCollection<AldeTroCommand> AlignCommands
        {
            get { return _alignCommands; }
        }

        public ObservableCollection<AldeTroCommand> ZIndexCommands
        {
            get { return _zIndexCommands; }
        }

        /// <summary>
        /// A plain auto-property with no change notification. It starts as Visibility.Visible, the
        /// enum default, and the panels only pick up a new value when RefreshButtonStates runs.
        /// </summary>
        public Visibility ToolVisibility { get; set; }


        #endregion

        #region Constructors

        /// <summary>
        /// Constructor for this class
        /// </summary>
        public MainToolBarPane()
        {
            // Must run before the FindResource calls below so that the brushes defined in this
            // control's XAML are available. FindResource throws if a key cannot be found.
            this.InitializeComponent();

            // XAML bindings to AlignCommands, ZoomCommands and ToolVisibility resolve against this
            // control.
            this.DataContext = this;

            _alignCommands.Add(new AldeTroCommand(SceneCommands.AlignLeft)
            {
                Thumbnail = (System.Windows.Media.Brush)this.FindResource("AlignLeftIconBrush"),
                Description = BRAVATRO.Shell.Properties.Resources.PP_AlignLeft
            });
            _alignCommands.Add(new AldeTroCommand(SceneCommands.AlignCenter)
            {
                Thumbnail = (System.Windows.Media.Brush)this.FindResource("AlignCenterIconBrush"),
                Description = BRAVATRO.Shell.Properties.Resources.PP_AlignCenter
            });
            _alignCommands.Add(new AldeTroCommand(SceneCommands.AlignRight)
            {
                Thumbnail = (System.Windows.Media.Brush)this.FindResource("AlignRightIconBrush"),
                Description = BRAVATRO.Shell.Properties.Resources.PP_AlignRight
            });
            _alignCommands.Add(new AldeTroCommand(SceneCommands.AlignTop)
            {
                Thumbnail = (System.Windows.Media.Brush)this.FindResource("AlignTopIconBrush"),
                Description = BRAVATRO.Shell.Properties.Resources.PP_AlignTop
            });
            _alignCommands.Add(new AldeTroCommand(SceneCommands.AlignMiddle)
            {
                Thumbnail = (System.Windows.Media.Brush)this.FindResource("AlignMiddleIconBrush"),
                Description = BRAVATRO.Shell.Properties.Resources.PP_AlignMiddle
            });
            _alignCommands.Add(new AldeTroCommand(SceneCommands.AlignBottom)
            {
                Thumbnail = (System.Windows.Media.Brush)this.FindResource("AlignBottomIconBrush"),
                Description = BRAVATRO.Shell.Properties.Resources.PP_AlignBottom
            });


            // Four z-order commands, listed from bring to front through send to back; the list
            // order is the display order.
            _zIndexCommands.Add(new AldeTroCommand(SceneCommands.BringToFront)
            {
                Thumbnail = (System.Windows.Media.Brush)this.FindResource("BringToFrontIconBrush"),
                Description = BRAVATRO.Shell.Properties.Resources.PP_BringToFront
            });
            _zIndexCommands.Add(new AldeTroCommand(SceneCommands.BringForward)
            {
                Thumbnail = (System.Windows.Media.Brush)this.FindResource("BringForwardIconBrush"),
                Description = BRAVATRO.Shell.Properties.Resources.PP_BringForward
            });
            _zIndexCommands.Add(new AldeTroCommand(SceneCommands.SendBackward)
            {
                Thumbnail = (System.Windows.Media.Brush)this.FindResource("SendBackwardIconBrush"),
                Description = BRAVATRO.Shell.Properties.Resources.PP_SendBackward
            });
            _zIndexCommands.Add(new AldeTroCommand(SceneCommands.SendToBack)
            {
                Thumbnail = (System.Windows.Media.Brush)this.FindResource("SendToBackIconBrush"),
                Description = BRAVATRO.Shell.Properties.Resources.PP_SendToBack
            });

            // Subscriptions wait for Loaded so that the service locator is queried only once the
            // control is in the visual tree.
            this.Loaded += new RoutedEventHandler(MainToolBarPane_Loaded);

        }

        /// <summary>
        /// WPF Loaded method
        /// we use it to start listening to the view service events when we are loaded, not before
        /// </summary>
        /// <param name="sender">object sender</param>
        /// <param name="e">RoutedEventArgs e</param>
        private void MainToolBarPane_Loaded(object sender, RoutedEventArgs e)
        {
            _viewService = ServiceLocator.Current.GetInstance<IViewService>();
            _viewService.ActiveViewChanged += new ViewChangedEventHandler(ViewService_ActiveViewChanged);
            _viewModel = ServiceLocator.Current.GetInstance<MainPaneViewModel>();
            // The active tool change and the IsInPrintMode change both lead to
            // RefreshButtonStates.
            _viewModel.ToolManager.ActiveToolChanged += new ToolEventHandler(ToolManager_ActiveToolChanged);
            _viewModel.PropertyChanged += new PropertyChangedEventHandler(_viewModel_PropertyChanged);
            // Makes the first sync of button state and panel visibility, because none of the
            // subscribed events has fired yet.
            this.RefreshButtonStates();
        }

        #endregion

        #region Events
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // Copies the delegate into a local so the null check and the call see the same handler
            // list.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region Methods

     

        private void _viewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // IsInPrintMode is the only property acted on: print mode collapses the editing panels
            // and separators, and leaving it shows them again.
            if (e.PropertyName == "IsInPrintMode")
            {
                this.ToolVisibility = _viewModel.IsInPrintMode ? Visibility.Collapsed : Visibility.Visible;
                this.RefreshButtonStates();
            }
               
          
        }

        /// <summary>
        /// Event handler for the ViewService_ActiveViewChanged event of the viewService control
        /// When the new active view is either a PrintView or a PrintPreviewView,
        /// we subscribe to the Artboard_ZoomChanged event so we can refresh the zoom slider
        /// </summary>
        /// <param name="sender">object sender</param>
        /// <param name="e">ViewChangedEventArgs e</param>
        private void ViewService_ActiveViewChanged(object sender, ViewChangedEventArgs e)
        {
            // The slider handler is detached first, so resetting the range and value below is not
            // passed on as a zoom to any view.
            if (e.OldView != null)
            {
                ZoomSlider.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(ZoomSlider_ValueChanged);

                ZoomSlider.Minimum = 0;
                ZoomSlider.Maximum = 1;
                ZoomSlider.Value = 1;

                if (e.OldView is PrintView)
                {
                    ((ZoomViewer)((PrintView)e.OldView).Artboard).ZoomChanged -= new ZoomChangedEventHandler(Artboard_ZoomChanged);
                }
                else if (e.OldView is PrintPreviewView)
                {
                    ((ZoomViewer)((PrintPreviewView)e.OldView).Artboard).ZoomChanged -= new ZoomChangedEventHandler(Artboard_ZoomChanged);
                }
            }

            if (e.NewView != null)
            {
                // The slider range is the square root of the first and last entries of
                // ZoomFactors. For example, factors of 0.25 and 4 give a slider running from 0.5
                // to 2.
                ZoomSlider.Minimum = Math.Sqrt(ZoomContentPresenter.ZoomFactors[0]);
                ZoomSlider.Maximum = Math.Sqrt(ZoomContentPresenter.ZoomFactors[ZoomContentPresenter.ZoomFactors.Length - 1]);

                // Only PrintView and PrintPreviewView artboards report zoom changes back to the
                // slider. Any other view still gets the range and a starting value, but moving the
                // slider does not zoom it.
                if (e.NewView is PrintView)
                {
                    ((ZoomViewer)((PrintView)e.NewView).Artboard).ZoomChanged += new ZoomChangedEventHandler(Artboard_ZoomChanged);
                }
                else if (e.NewView is PrintPreviewView)
                {
                    ((ZoomViewer)((PrintPreviewView)e.NewView).Artboard).ZoomChanged += new ZoomChangedEventHandler(Artboard_ZoomChanged);
                }

                // The slider is positioned before ValueChanged is attached, so this initial
                // placement does not call ZoomToCenter. A zoom of 1 puts the slider at 1.
                ZoomSlider.Value = Math.Sqrt((e.NewView as SceneView).Zoom);
                ZoomSlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(ZoomSlider_ValueChanged);
            }
        }

        /// <summary>
        /// Event handler for the Artboard_ZoomChanged event of the artboard control
        /// We refresh the ZoomSlider
        /// </summary>
        /// <param name="sender">object sender</param>
        /// <param name="e">ZoomChangedEventArgs e</param>
        private void Artboard_ZoomChanged(object sender, ZoomChangedEventArgs e)
        {
            // Example: the artboard zooms to 2.25 and the slider moves to 1.5. That raises
            // ZoomSlider_ValueChanged, which sees the flag set and skips ZoomToCenter, so the
            // change does not loop back to the artboard.
            if (!_ignorePropertyChange)
            {
                _ignorePropertyChange = true;
                ZoomSlider.Value = Math.Sqrt(e.Zoom);
                _ignorePropertyChange = false;
            }
        }

        /// <summary>
        /// Event handler for the ZoomSlider_ValueChanged event of the zoom slider control
        /// We set the Zoom property of our active view to the value of the zoom slider
        /// </summary>
        /// <param name="sender">object sender</param>
        /// <param name="e">RoutedPropertyChangedEventArgs e</param>
        private void ZoomSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!_ignorePropertyChange)
            {
                // The slider value is squared to undo the square-root mapping, so a slider value
                // of 1.5 asks for a zoom of 2.25 centred in the view.
                if (_viewService.ActiveView is PrintView)
                {
                    PrintView printView = (PrintView)_viewService.ActiveView;
                    ((ZoomViewer)printView.Artboard).ZoomToCenter(e.NewValue * e.NewValue);
                }
                else if (_viewService.ActiveView is PrintPreviewView)
                {
                    PrintPreviewView printPreviewView = (PrintPreviewView)_viewService.ActiveView;
                    ((ZoomViewer)printPreviewView.Artboard).ZoomToCenter(e.NewValue * e.NewValue);
                }
            }
        }

        /// <summary>
        /// Event handler for the ToolManager_ActiveToolChanged event of the toolManager
        /// When the tool changes, we refresh the buttons states
        /// </summary>
        /// <param name="sender">object sender</param>
        /// <param name="e">ToolEventArgs e</param>
        private void ToolManager_ActiveToolChanged(object sender, ToolEventArgs e)
        {
            this.RefreshButtonStates();
        }

        /// <summary>
        /// method called by the Click event of the SelectionToolButton control
        /// The active tool is set to the last selection tool
        /// </summary>
        /// <param name="sender">object sender</param>
        /// <param name="e">RoutedEventArgs e</param>
        private void ButtonSelectionTool_Click(object sender, RoutedEventArgs e)
        {
            // Clicking the button puts back whichever selection tool was used last, not a fixed
            // tool.
            _viewModel.ToolManager.ActiveTool = _viewModel.ToolManager.LastSelectionTool;
        }

        /// <summary>
        /// method to refresh the check/uncheck state of the Selection tool
        /// </summary>
        private void RefreshButtonStates()
        {
           
            
            // When another tool is active the button is unchecked. When the active tool is the
            // last selection tool, IsChecked is left as it is.
            if (_viewModel.ToolManager.ActiveTool != _viewModel.ToolManager.LastSelectionTool)
            {
                this.SelectionToolButton.IsChecked = false;

            }

            // With no active tool the button ends up checked. This holds even if the previous test
            // has just cleared it, because a null active tool differs from a non-null last
            // selection tool.
            if (_viewModel.ToolManager.ActiveTool == null)
            {
                this.SelectionToolButton.IsChecked = true;
            }

            // All four panels and all four separators follow the same ToolVisibility value.
            this.SelectionPanel.Visibility = this.ToolVisibility;
            this.UndoPanel.Visibility = this.ToolVisibility;
            this.CopyPastePanel.Visibility = this.ToolVisibility;
            this.AlignPanel.Visibility = this.ToolVisibility;

            this.Separator1.Visibility = this.ToolVisibility;
            this.Separator2.Visibility = this.ToolVisibility;
            this.Separator3.Visibility = this.ToolVisibility;
            this.Separator4.Visibility = this.ToolVisibility;

        }
        #endregion
    }
}
