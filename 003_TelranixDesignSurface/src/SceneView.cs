using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Telranix.Core;
using Telranix.Documents;
using Telranix.DesignSurface.Tools;

namespace Telranix.DesignSurface
{
    /// <summary>
    /// A view of a scene view model: it routes the input of its scope element to the behavior of
    /// the active tool, and finds the elements under a point.
    /// </summary>
    public class SceneView : DisposableObject, IDocumentView, INotifyPropertyChanged
    {
        private FrameworkElement _scopeElement;

        public SceneView(SceneViewModel viewModel)
        {
            this.ViewModel = viewModel;
            viewModel.DefaultView = this;
            ToolManager toolManager = viewModel.DesignerContext == null ? null : viewModel.DesignerContext.ToolManager;
            this.ToolBehaviorContext = new ToolBehaviorContext(this, toolManager);
            this.EventRouter = new EventRouter(this.ToolBehaviorContext);
            if (toolManager != null)
            {
                toolManager.ActiveToolChanged += ToolManager_ActiveToolChanged;
            }
        }

        public SceneViewModel ViewModel { get; protected set; }

        public IDocument Document
        {
            get { return this.ViewModel.Document; }
        }

        public ToolBehaviorContext ToolBehaviorContext { get; private set; }

        public EventRouter EventRouter { get; private set; }

        /// <summary>
        /// Gets or sets the element whose input goes to the tool behaviors.
        /// </summary>
        public FrameworkElement ScopeElement
        {
            get { return _scopeElement; }
            set
            {
                _scopeElement = value;
                this.EventRouter.Scope = value;
                this.ActivateTool();
            }
        }

        public virtual double Zoom
        {
            get { return 1.0; }
        }

        /// <summary>
        /// Gets the element that shows the elements of the scene.
        /// </summary>
        public virtual FrameworkElement ViewRootContainer
        {
            get { return null; }
        }

        /// <summary>
        /// Gets the elements hit, topmost first.
        /// </summary>
        public virtual IList<SceneElement> PerformHitTest(HitTestParameters hitTestParameters, ICollection<SceneElement> ignoredElements, bool stopAfterFirstHit, bool skipFullyContainedSelectionInObject)
        {
            return new List<SceneElement>();
        }

        /// <summary>
        /// The visuals a hit test found, filled by MyHitTestResult.
        /// </summary>
        protected readonly List<DependencyObject> hitResultsList = new List<DependencyObject>();

        /// <summary>
        /// Collects every visual hit into hitResultsList and goes on to the next.
        /// </summary>
        protected HitTestResultBehavior MyHitTestResult(HitTestResult result)
        {
            this.hitResultsList.Add(result.VisualHit);
            return HitTestResultBehavior.Continue;
        }

        public IList<SceneElement> GetElementsAtPoint(Point point)
        {
            return this.PerformHitTest(new PointHitTestParameters(point), null, false, false);
        }

        public SceneElement GetSelectableElementAtPoint(Point point, bool skipFullyContainedSelectionInObject)
        {
            return this.GetSelectableElementAtPoint(point, skipFullyContainedSelectionInObject, null);
        }

        /// <summary>
        /// Gets the topmost selectable element at a point that is not one of the excluded ones.
        /// </summary>
        public SceneElement GetSelectableElementAtPoint(Point point, bool skipFullyContainedSelectionInObject, IList<SceneElement> excludedElements)
        {
            return this.PerformHitTest(new PointHitTestParameters(point), excludedElements, false, skipFullyContainedSelectionInObject).FirstOrDefault(e => e.IsSelectable);
        }

        /// <summary>
        /// Gets the nearest visual (or logical) ancestor of the given type, or null.
        /// </summary>
        public static T FindParent<T>(DependencyObject child) where T : DependencyObject
        {
            while (child != null && !(child is T))
            {
                DependencyObject parent = child is Visual ? VisualTreeHelper.GetParent(child) : null;
                child = parent ?? LogicalTreeHelper.GetParent(child);
            }
            return child as T;
        }

        private void ToolManager_ActiveToolChanged(object sender, ToolEventArgs e)
        {
            this.ActivateTool();
        }

        private void ActivateTool()
        {
            this.ToolBehaviorContext.Clear();
            Tool tool = this.ToolBehaviorContext.ToolManager == null ? null : this.ToolBehaviorContext.ToolManager.ActiveTool;
            ToolBehavior behavior = tool == null || _scopeElement == null ? null : tool.CreateToolBehavior(this.ToolBehaviorContext);
            if (behavior != null)
            {
                this.ToolBehaviorContext.PushBehavior(behavior);
            }
        }

        protected override void DisposeManagedResources()
        {
            if (this.ToolBehaviorContext.ToolManager != null)
            {
                this.ToolBehaviorContext.ToolManager.ActiveToolChanged -= ToolManager_ActiveToolChanged;
            }
            this.ToolBehaviorContext.Clear();
            this.EventRouter.Scope = null;
            base.DisposeManagedResources();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
