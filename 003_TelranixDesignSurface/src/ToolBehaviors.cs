using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace Telranix.DesignSurface.Tools
{
    /// <summary>
    /// The edges of a rectangle that snapping may move.
    /// </summary>
    [Flags]
    public enum EdgeFlags
    {
        NoEdge = 0,
        LeftEdge = 1,
        TopEdge = 2,
        RightEdge = 4,
        BottomEdge = 8,
        All = LeftEdge | TopEdge | RightEdge | BottomEdge,
        Left = LeftEdge,
        Top = TopEdge,
        Right = RightEdge,
        Bottom = BottomEdge
    }

    /// <summary>
    /// The modifier keys a view knows of: the keyboard modifiers and the space bar.
    /// </summary>
    [Flags]
    public enum ExtendedModifierKeys
    {
        None = 0,
        Alt = 1,
        Control = 2,
        Shift = 4,
        Windows = 8,
        SpaceBar = 16
    }

    /// <summary>
    /// Snaps moved and resized rectangles to the lines of the other elements of a view.
    /// </summary>
    public interface ISnappingEngine
    {
        bool IsEnabled { get; set; }

        bool IsStarted { get; }

        void Start(ToolBehaviorContext toolContext, SceneElement targetElement, IList<SceneElement> ignoredElements);

        void Stop();

        Vector SnapPoint(Point point);

        Vector SnapRect(Rect rect, EdgeFlags edgeFlags);
    }

    /// <summary>
    /// Makes a behavior while some modifier keys are held (the space bar pans, for example).
    /// </summary>
    public interface IModifierKeyBehaviorFactory
    {
        bool ShouldActivate(ExtendedModifierKeys modifiers);

        ToolBehavior CreateInstance(ToolBehaviorContext context);
    }

    /// <summary>
    /// What the behaviors of a view share: the view, the tool manager, the snapping engine and
    /// the stack of behaviors, whose top one receives the input.
    /// </summary>
    public class ToolBehaviorContext
    {
        private readonly List<ToolBehavior> _behaviors = new List<ToolBehavior>();

        public ToolBehaviorContext(SceneView view, ToolManager toolManager)
        {
            this.View = view;
            this.ToolManager = toolManager;
        }

        public SceneView View { get; private set; }

        public ToolManager ToolManager { get; private set; }

        public ISnappingEngine SnappingEngine { get; set; }

        public ToolBehavior ActiveBehavior
        {
            get { return _behaviors.Count == 0 ? null : _behaviors[_behaviors.Count - 1]; }
        }

        public void PushBehavior(ToolBehavior behavior)
        {
            _behaviors.Add(behavior);
            behavior.Attach();
        }

        /// <summary>
        /// Pushes a behavior and hands it the press that made its parent push it, so it starts as
        /// if the press had been its own.
        /// </summary>
        public bool PushBehavior(ToolBehavior behavior, Point buttonDownPosition)
        {
            this.PushBehavior(behavior);
            return behavior.OnButtonDown(buttonDownPosition);
        }

        /// <summary>
        /// Removes a behavior and every behavior pushed after it.
        /// </summary>
        public void PopBehavior(ToolBehavior behavior)
        {
            int index = _behaviors.IndexOf(behavior);
            while (index >= 0 && _behaviors.Count > index)
            {
                ToolBehavior top = this.ActiveBehavior;
                _behaviors.RemoveAt(_behaviors.Count - 1);
                top.Detach();
            }
        }

        public void Clear()
        {
            if (_behaviors.Count > 0)
            {
                this.PopBehavior(_behaviors[0]);
            }
        }
    }

    /// <summary>
    /// One step of a tool: it reacts to the pointer and the keys while it is on top of the
    /// behavior stack, and records its changes in one edit transaction.
    /// </summary>
    public abstract class ToolBehavior
    {
        protected ToolBehavior(ToolBehaviorContext toolContext)
        {
            this.ToolBehaviorContext = toolContext;
        }

        public ToolBehaviorContext ToolBehaviorContext { get; private set; }

        public SceneView ActiveView
        {
            get { return this.ToolBehaviorContext.View; }
        }

        public SceneViewModel ActiveSceneViewModel
        {
            get { return this.ActiveView == null ? null : this.ActiveView.ViewModel; }
        }

        /// <summary>
        /// Gets or sets the cursor the view shows while this behavior is active.
        /// </summary>
        public Cursor Cursor { get; set; }

        protected bool IsShiftDown
        {
            get { return (Keyboard.Modifiers & ModifierKeys.Shift) != 0; }
        }

        protected bool IsAltDown
        {
            get { return (Keyboard.Modifiers & ModifierKeys.Alt) != 0; }
        }

        protected bool IsControlDown
        {
            get { return (Keyboard.Modifiers & ModifierKeys.Control) != 0; }
        }

        protected SceneEditTransaction EditTransaction { get; private set; }

        protected bool IsEditTransactionOpen
        {
            get { return this.EditTransaction != null; }
        }

        protected void EnsureEditTransaction(string description)
        {
            if (this.EditTransaction == null)
            {
                this.EditTransaction = this.ActiveSceneViewModel.Document.CreateEditTransaction(description);
            }
        }

        protected void CommitEditTransaction()
        {
            if (this.EditTransaction != null)
            {
                this.EditTransaction.Commit();
                this.EditTransaction.Dispose();
                this.EditTransaction = null;
            }
        }

        protected void CancelEditTransaction()
        {
            if (this.EditTransaction != null)
            {
                this.EditTransaction.Dispose();
                this.EditTransaction = null;
            }
        }

        protected void PushBehavior(ToolBehavior behavior)
        {
            this.ToolBehaviorContext.PushBehavior(behavior);
        }

        protected void PopSelf()
        {
            this.ToolBehaviorContext.PopBehavior(this);
        }

        internal void Attach()
        {
            this.OnAttach();
        }

        internal void Detach()
        {
            // A transaction left open is rolled back, so a behavior that is dropped leaves no change.
            this.CancelEditTransaction();
            this.OnDetach();
        }

        protected virtual void OnAttach()
        {
        }

        protected virtual void OnDetach()
        {
        }

        // The input protocol; each handler returns whether it handled the input.
        protected internal virtual bool OnButtonDown(Point pointerPosition)
        {
            return false;
        }

        protected internal virtual bool OnDrag(Point dragStartPosition, Point dragCurrentPosition, bool scrollNow)
        {
            return false;
        }

        protected internal virtual bool OnDragEnd(Point dragStartPosition, Point dragEndPosition)
        {
            return false;
        }

        protected internal virtual bool OnClickEnd(Point pointerPosition, int clickCount)
        {
            return false;
        }

        protected internal virtual bool OnHover(Point pointerPosition)
        {
            return false;
        }

        protected internal virtual bool OnKey(KeyEventArgs e)
        {
            return false;
        }
    }

    /// <summary>
    /// Pushes the behaviors of the registered factories while their modifier keys are held.
    /// </summary>
    public class ModifierKeyBehaviorManager
    {
        private readonly ToolBehaviorContext _context;
        private readonly List<IModifierKeyBehaviorFactory> _factories = new List<IModifierKeyBehaviorFactory>();
        private ToolBehavior _active;

        public ModifierKeyBehaviorManager(ToolBehaviorContext context)
        {
            _context = context;
        }

        public void Register(IModifierKeyBehaviorFactory factory)
        {
            _factories.Add(factory);
        }

        public void Update(ExtendedModifierKeys modifiers)
        {
            IModifierKeyBehaviorFactory factory = _factories.Find(f => f.ShouldActivate(modifiers));
            if (_active != null && factory == null)
            {
                _context.PopBehavior(_active);
                _active = null;
            }
            else if (_active == null && factory != null)
            {
                _active = factory.CreateInstance(_context);
                _context.PushBehavior(_active);
            }
        }
    }

    /// <summary>
    /// Turns the mouse and key events of a view's scope element into the calls of the behavior
    /// protocol, in the coordinates of the root element.
    /// </summary>
    public class EventRouter
    {
        private readonly ToolBehaviorContext _context;
        private UIElement _scope;
        private Point? _buttonDownPosition;
        private bool _isDragging;
        private bool _spaceDown;

        public EventRouter(ToolBehaviorContext context)
        {
            _context = context;
            this.ModifierKeyBehaviorManager = new ModifierKeyBehaviorManager(context);
        }

        public ModifierKeyBehaviorManager ModifierKeyBehaviorManager { get; private set; }

        /// <summary>
        /// Gets or sets the element whose coordinates the behaviors receive.
        /// </summary>
        public FrameworkElement RootElement { get; set; }

        public UIElement Scope
        {
            get { return _scope; }
            set
            {
                if (_scope != null)
                {
                    _scope.MouseLeftButtonDown -= Scope_MouseLeftButtonDown;
                    _scope.MouseMove -= Scope_MouseMove;
                    _scope.MouseLeftButtonUp -= Scope_MouseLeftButtonUp;
                    _scope.PreviewKeyDown -= Scope_Key;
                    _scope.PreviewKeyUp -= Scope_Key;
                }
                _scope = value;
                if (_scope != null)
                {
                    _scope.MouseLeftButtonDown += Scope_MouseLeftButtonDown;
                    _scope.MouseMove += Scope_MouseMove;
                    _scope.MouseLeftButtonUp += Scope_MouseLeftButtonUp;
                    _scope.PreviewKeyDown += Scope_Key;
                    _scope.PreviewKeyUp += Scope_Key;
                }
            }
        }

        private Point GetPosition(MouseEventArgs e)
        {
            return e.GetPosition((IInputElement)this.RootElement ?? _scope);
        }

        private void Scope_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ToolBehavior behavior = _context.ActiveBehavior;
            _buttonDownPosition = GetPosition(e);
            _isDragging = false;
            _scope.CaptureMouse();
            if (behavior != null)
            {
                e.Handled = behavior.OnButtonDown(_buttonDownPosition.Value);
            }
        }

        private void Scope_MouseMove(object sender, MouseEventArgs e)
        {
            ToolBehavior behavior = _context.ActiveBehavior;
            Point position = GetPosition(e);
            if (_buttonDownPosition == null)
            {
                if (behavior != null)
                {
                    behavior.OnHover(position);
                }
            }
            else
            {
                Vector moved = position - _buttonDownPosition.Value;
                _isDragging |= Math.Abs(moved.X) >= SystemParameters.MinimumHorizontalDragDistance || Math.Abs(moved.Y) >= SystemParameters.MinimumVerticalDragDistance;
                if (_isDragging && behavior != null)
                {
                    behavior.OnDrag(_buttonDownPosition.Value, position, false);
                }
            }
            if (behavior != null && behavior.Cursor != null)
            {
                _scope.SetValue(FrameworkElement.CursorProperty, behavior.Cursor);
            }
        }

        private void Scope_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_buttonDownPosition == null)
            {
                return;
            }
            Point start = _buttonDownPosition.Value;
            _buttonDownPosition = null;
            _scope.ReleaseMouseCapture();
            ToolBehavior behavior = _context.ActiveBehavior;
            if (behavior != null)
            {
                e.Handled = _isDragging ? behavior.OnDragEnd(start, GetPosition(e)) : behavior.OnClickEnd(GetPosition(e), e.ClickCount);
            }
        }

        private void Scope_Key(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                _spaceDown = e.IsDown;
            }
            ExtendedModifierKeys modifiers = (ExtendedModifierKeys)(int)Keyboard.Modifiers | (_spaceDown ? ExtendedModifierKeys.SpaceBar : ExtendedModifierKeys.None);
            this.ModifierKeyBehaviorManager.Update(modifiers);
            ToolBehavior behavior = _context.ActiveBehavior;
            if (behavior != null && e.IsDown)
            {
                e.Handled = behavior.OnKey(e);
            }
        }
    }
}
