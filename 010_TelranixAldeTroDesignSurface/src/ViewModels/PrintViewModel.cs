/*
 * Holds the editing state of a design: it builds the scene commands in a dictionary keyed by name,
 * registers them on the command service when there is one, and on disposal unregisters those still
 * mapped to them and disposes every command. Selection changes are copied into a tracker helper
 * that keeps the selected elements, the primary one and their shared handles; refreshing the
 * selection only invalidates the tracker. The refresh flag raises a plain event and a property
 * change, only when its value actually changes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Telranix.DesignSurface;
using Telranix.DesignSurface.Commands;
using Telranix.AldeTro.DesignSurface.Commands;

namespace Telranix.AldeTro.DesignSurface.ViewModels
{
    /// <summary>
    /// The view model of a design being edited: its selection, and the scene commands it puts on
    /// the command service under the names the shell's routed commands carry.
    /// </summary>
    public class PrintViewModel : SceneViewModel, ITrackerHelper
    {
        /// <summary>
        /// Changed only through NeedsRefresh, so both notifications always follow a change.
        /// </summary>
        private bool _needsRefresh;
        /// <summary>
        /// Dictionary.Add throws on a repeated key, so each name can be registered once.
        /// </summary>
        private readonly Dictionary<string, ICommand> _commands = new Dictionary<string, ICommand>();

        public PrintViewModel(SceneDocument document, DesignerContext designerContext)
            : base(document, designerContext)
        {
            TrackerHelper = new TrackerHelper();
            // Some command classes serve two names through a flag: Undo and Redo, SelectAll and
            // SelectNone, BringToFront and SendToBack.
            _commands.Add("Undo", new UndoCommand(this, false));
            _commands.Add("Redo", new UndoCommand(this, true));
            _commands.Add("SelectAll", new SelectAllCommand(this, false));
            _commands.Add("SelectNone", new SelectAllCommand(this, true));
            _commands.Add("Delete", new DeleteCommand(this, StringTable.UndoUnit_Delete));
            _commands.Add("SelectNext", new SelectNextCommand(this));
            _commands.Add("SelectPrevious", new SelectPreviousCommand(this));
            _commands.Add("SelectInvert", new SelectInvertCommand(this));
            _commands.Add("BringToFront", new BringToFrontCommand(this, true));
            _commands.Add("BringForward", new BringForwardCommand(this));
            _commands.Add("SendToBack", new BringToFrontCommand(this, false));
            _commands.Add("SendBackward", new SendBackwardCommand(this));
            _commands.Add("SendBehindText", new SendBehindTextCommand(this));
            _commands.Add("Group", new GroupCommand(this));
            _commands.Add("MatchWidth", new MatchWidthCommand(this));
            _commands.Add("MatchHeight", new MatchHeightCommand(this));
            _commands.Add("MatchSize", new MatchSizeCommand(this));
            _commands.Add("AlignLeft", new AlignLeftCommand(this));
            _commands.Add("AlignCenter", new AlignCenterCommand(this));
            _commands.Add("AlignRight", new AlignRightCommand(this));
            _commands.Add("AlignTop", new AlignTopCommand(this));
            _commands.Add("AlignMiddle", new AlignMiddleCommand(this));
            _commands.Add("AlignBottom", new AlignBottomCommand(this));
            _commands.Add("Ungroup", new UngroupCommand(this));
            _commands.Add("Refresh", new RefreshCommand(this));
            _commands.Add("Copy", new CopyCommand(this));
            _commands.Add("Cut", new CutCommand(this));
            _commands.Add("Paste", new PasteCommand(this));
            _commands.Add("DistributeRight", new DistributeRightCommand(this));
            _commands.Add("DistributeBottom", new DistributeBottomCommand(this));
            _commands.Add("DistributeTop", new DistributeTopCommand(this));
            _commands.Add("DistributeHorizontalCenters", new DistributeHorizontalCentersCommand(this));
            _commands.Add("RotateLeft", new RotateLeftCommand(this));
            _commands.Add("ConvertToPath", new ConvertToPathCommand(this));
            _commands.Add("MakeCompoundPath", new MakeCompoundPathCommand(this));
            _commands.Add("ReleaseCompoundPath", new ReleaseCompoundPathCommand(this));
            _commands.Add("SaveXps", new SaveXpsCommand(this, true));
            // Without a command service the commands are still built and later disposed, but no
            // name reaches them.
            if (CommandService != null)
            {
                foreach (KeyValuePair<string, ICommand> command in _commands)
                {
                    CommandService.AddCommand(command.Key, command.Value);
                }
            }
        }

        protected override void DisposeManagedResources()
        {
            foreach (KeyValuePair<string, ICommand> command in _commands)
            {
                // The name is removed only while the service still maps it to this instance, so a
                // command registered later under the same name stays. Each command must implement
                // IDisposable, or the cast below throws.
                if (CommandService != null && CommandService.GetCommand(command.Key) == command.Value)
                {
                    CommandService.RemoveCommand(command.Key);
                }
                ((IDisposable)command.Value).Dispose();
            }
            base.DisposeManagedResources();
        }

        /// <summary>
        /// Gets or sets whether some picture could not be loaded, so the view offers a refresh.
        /// </summary>
        public bool NeedsRefresh
        {
            get { return _needsRefresh; }
            set
            {
                // Setting the same value does nothing, so no event is raised.
                if (_needsRefresh != value)
                {
                    _needsRefresh = value;
                    if (NeedsRefreshChanged != null)
                    {
                        // The event is raised before the property change notification.
                        NeedsRefreshChanged(this, EventArgs.Empty);
                    }
                    OnPropertyChanged("NeedsRefresh");
                }
            }
        }

        public event EventHandler NeedsRefreshChanged;

        /// <summary>
        /// Gets the tracker (the shared bounds and handles) of the selected elements.
        /// </summary>
        public TrackerHelper TrackerHelper { get; private set; }

        public new PrintDocument Document
        {
            get { return base.Document as PrintDocument; }
        }

        /// <summary>
        /// Gets the points and segments of paths selected for editing with the pen.
        /// </summary>
        public PathPartSelectionSet PathPartSelectionSet { get; } = new PathPartSelectionSet();

        /// <summary>
        /// The tracker gets a fresh collection filled from the selection, then its primary element,
        /// and is invalidated so its bounds and handles are recomputed.
        /// </summary>
        protected override void OnSelectionChanged()
        {
            SceneElementCollection elements = new SceneElementCollection();
            elements.AddRange(ElementSelectionSet.Selection);
            TrackerHelper.Elements = elements;
            TrackerHelper.PrimaryElement = ElementSelectionSet.PrimarySelection;
            TrackerHelper.Invalidate();
        }

        /// <summary>
        /// Only invalidates the tracker; its elements and primary element stay as the last
        /// selection change set them.
        /// </summary>
        public override void RefreshSelection()
        {
            TrackerHelper.Invalidate();
        }

        /// <summary>
        /// Clearing goes through the selection set, whose change then updates the tracker.
        /// </summary>
        public void ClearSelection()
        {
            ElementSelectionSet.Clear();
        }
    }
}
