using System;
using Telranix.Controls;
using CommonServiceLocator;
using Telranix.Core.Services;
using Telranix.Core.ViewModels;
using Telranix.Documents;
using Telranix.AldeTro.DesignSurface.Views;
using Telranix.DesignSurface;
using Telranix.AldeTro.DesignSurface;

namespace BRAVATRO.Shell.AldeTro.ViewModels
{
    /// <summary>
    ///  View model for property grid.
    /// </summary>
    public class PropertiesToolPaneViewModel : ViewModel, IDisposable
    {
        #region Variables

        // The owner view model
        private MainPaneViewModel _mainPaneViewModel;
        // The view service
        private IViewService _viewService;
        // Visibility of the control. True if it's visible and false otherwise
        private bool _isVisible;
        // True if the control is pinned and false otherwise
        private bool _isPinned;
        // Current view in the editor tab are editor mode? Boolean true if it's in editor, false in file manager
        private bool _isInEditorView;
        /// <summary>
        /// The grid is created once with the view model and exposed for the view to host. Its
        /// ButtonClicked handler is attached in the constructor.
        /// </summary>
        private Telranix.Controls.PropertyGrid _propertyGrid = new Telranix.Controls.PropertyGrid();

        #endregion

        #region Public properties

        /// <summary>
        ///  Gets or sets if the control should be visible
        /// </summary>
        public bool IsVisible
        {
            // The pane shows when either flag is set, so a pinned pane stays up even after
            // UpdatePropertyGrid sets IsVisible to false. For example, with _isVisible false and
            // _isPinned true, this returns true.
            get { return _isVisible || _isPinned; }
            set { _isVisible = value; this.RaisePropertyChanged(c => c.IsVisible); }
        }

        // Gets or sets if the control is pinned
        public bool IsPinned
        {
            get { return _isPinned; }
            set
            {
                _isPinned = value;
                // IsVisible depends on _isPinned, so a binding to IsVisible must be told here as
                // well as one to IsPinned.
                this.RaisePropertyChanged(c => c.IsVisible);
                this.RaisePropertyChanged(c => c.IsPinned);
            }
        }

        // The property grid
        public PropertyGrid PropertyGrid
        {
            get { return _propertyGrid; }
            set { _propertyGrid = value; }
        }

        // Gets or sets if the current view in the tab area is editor
        public bool IsInEditorView
        {
            get { return _isInEditorView; }
            set { _isInEditorView = value; this.RaisePropertyChanged(c => c.IsInEditorView); }
        }

        #endregion

        #region Constructors and destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertiesToolPaneViewModel" /> class.
        /// </summary>
        public PropertiesToolPaneViewModel()
        {
            _mainPaneViewModel = ServiceLocator.Current.GetInstance<MainPaneViewModel>();
            _viewService = ServiceLocator.Current.GetInstance<IViewService>();

            // Switching views is what attaches and detaches the selection, tool and grid-edit
            // handlers.
            _viewService.ActiveViewChanged += viewService_ActiveViewChanged;
            _propertyGrid.ButtonClicked += _propertyGrid_ButtonClicked;
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // The null checks let Dispose run more than once without failing.
            if (_viewService != null)
            {
                _viewService.ActiveViewChanged -= viewService_ActiveViewChanged;
                PrintView pView = _viewService.ActiveView as PrintView;
                if (pView != null && _mainPaneViewModel != null)
                {
                    (pView.ViewModel as Telranix.DesignSurface.SceneViewModel).SelectionChanged -= OnSelectionChanged;
                    _mainPaneViewModel.ToolManager.ActiveToolChanged -= ToolManager_ActiveToolChanged;
                    PropertyGrid.CollectionChanged -= PropertyGrid_CollectionChanged;
                    PropertyGrid.PropertyChanged -= PropertyGrid_PropertyChanged;
                }
                _viewService = null;
            }

            if (_mainPaneViewModel != null)
            {
                _mainPaneViewModel = null;
            }
        }

        #endregion

        #region Events Handlers

        // ButtonClicked event handler for the property grid
        void _propertyGrid_ButtonClicked(object sender, ButtonClickedEventArgs e)
        {
            // Without an active view, a button click does nothing.
            if (_viewService.ActiveView != null)
            {
                Telranix.Documents.Commands.ICommandService commandService =
                    (_viewService.ActiveView as Telranix.DesignSurface.SceneView).ViewModel.CommandService;

                // The command runs only when the active scene's command service accepts it.
                // Otherwise the click is ignored.
                if (commandService.CanExecute(e.CommandName))
                {
                    commandService.Execute(e.CommandName);
                }
            }
        }

        // ActiveViewChanged event handler for the view service
        void viewService_ActiveViewChanged(object sender, ViewChangedEventArgs e)
        {
            // Was a print view active?
            if (e.OldView is Telranix.AldeTro.DesignSurface.Views.PrintView)
            {
                // get a reference to the print view
                PrintView pView = (PrintView)e.OldView;

                // Remove event handler from the selection changed
                (pView.ViewModel as Telranix.DesignSurface.SceneViewModel).SelectionChanged -= OnSelectionChanged;
                // Remove event handler on the tool changed event
                _mainPaneViewModel.ToolManager.ActiveToolChanged -= ToolManager_ActiveToolChanged;
                // Remove event handlers from the property grid
                PropertyGrid.CollectionChanged -= PropertyGrid_CollectionChanged;
                PropertyGrid.PropertyChanged -= PropertyGrid_PropertyChanged;
                // Empty the property grid
                PropertyGrid.SetSelection(new System.Collections.Generic.List<object>(), null);
                // We aren't any longer in editor
                IsInEditorView = false;
            }

            // Is the new view active a print view?
            if (e.NewView is Telranix.AldeTro.DesignSurface.Views.PrintView)
            {
                // The new view's SceneViewModel now feeds selection changes, and grid edits are
                // routed back to it.
                PrintView pView = (PrintView)e.NewView;

                // Add event handlers for the selection changed, the active event tool and the property grid events
                (pView.ViewModel as Telranix.DesignSurface.SceneViewModel).SelectionChanged += OnSelectionChanged;
                // The handlers for the old view are removed above before these are added.
                // Switching straight from one print view to another therefore leaves exactly one
                // subscription on the tool manager and the grid, instead of two.
                _mainPaneViewModel.ToolManager.ActiveToolChanged += ToolManager_ActiveToolChanged;
                PropertyGrid.CollectionChanged += PropertyGrid_CollectionChanged;
                PropertyGrid.PropertyChanged += PropertyGrid_PropertyChanged;
                // We are in editor now
                IsInEditorView = true;
            }
        }

        // Update property grid when selection changes
        private void OnSelectionChanged(object sender, EventArgs e)
        {
            // The grid is always rebuilt from the current selection set and tool. It never relies
            // on the event's arguments.
            UpdatePropertyGrid();
        }

        // Update property grid when tool changes
        private void ToolManager_ActiveToolChanged(object sender, Telranix.DesignSurface.Tools.ToolEventArgs e)
        {
            // A tool change alone can show or hide the pane while the selection stays the same.
            UpdatePropertyGrid();
        }

        // CollectionChanged event handler for the property grid
        private void PropertyGrid_CollectionChanged(object sender, Telranix.Controls.CollectionChangedEventArgs<object> e)
        {
            // Grid edits go to whichever print view is active at the moment of the edit. If the
            // active view is not a print view, the edit is dropped.
            if(_viewService.ActiveView is Telranix.AldeTro.DesignSurface.Views.PrintView)
	        {
                (((_viewService.ActiveView as Telranix.AldeTro.DesignSurface.Views.PrintView).ViewModel as Telranix.DesignSurface.SceneViewModel)).ApplyCollectionChange(e.PropertyName, e.Index, e.OldValue, e.NewValue);    
	        }
        }

        // PropertyChanged event handler for the property grid
        private void PropertyGrid_PropertyChanged(object sender, Telranix.Controls.PropertyChangedEventArgs<object> e)
        {
            // Same routing as collection edits: only the active print view's scene receives the
            // new value.
            if(_viewService.ActiveView is Telranix.AldeTro.DesignSurface.Views.PrintView)
	        {
                (((_viewService.ActiveView as Telranix.AldeTro.DesignSurface.Views.PrintView).ViewModel as Telranix.DesignSurface.SceneViewModel)).ApplyPropertyChange(e.PropertyName, e.NewValue);    
	        }
        }
        #endregion

        #region Private methods

        
        // Updates property grid with properties of the selected elements
        private void UpdatePropertyGrid()
        {
            // Selection is read only from a print view's SceneViewModel.
            if (_viewService.ActiveView is Telranix.AldeTro.DesignSurface.Views.PrintView)
            {
                PrintView pView = (PrintView)_viewService.ActiveView;

                SceneElementSelectionSet selectionSet = (pView.ViewModel as SceneViewModel).ElementSelectionSet;
                // if selection set is empty then hide control and exit method
                if (selectionSet.Count == 0 || !(_mainPaneViewModel.ToolManager.ActiveTool is Telranix.DesignSurface.Tools.ISelectionTool))
                {
                    // The grid is hidden when nothing is selected or when the active tool is not a
                    // selection tool. A pinned pane still shows, but with the grid emptied below.
                    IsVisible = false;
                    // Clearing the grid drops references to the previously selected elements, so a
                    // pinned pane never edits a stale selection.
                    PropertyGrid.SetSelection(new System.Collections.Generic.List<object>(), null);
                    return;
                }

                // Create a List<Object> from the selection set
                var selection = new System.Collections.Generic.List<object>(selectionSet.Selection);

                // update property grid with the current selection set
                PropertyGrid.SetSelection(selection, selectionSet.PrimarySelection);

                // This is reached only with at least one element selected and a selection tool
                // active.
                IsVisible = true;
            }
            else
            {
                // Hide the tool pane
                IsVisible = false;
                // When the view is not a print view, there is no scene to edit, so the grid is
                // emptied as well as hidden.
                PropertyGrid.SetSelection(new System.Collections.Generic.List<object>(), null);
            }
        }

        #endregion
    }
}
