/*
 * Runs an in-window drag entirely from preview mouse handlers hooked on one root element, keeping
 * every piece of state in static fields, so at most one drag exists at a time. SetRootVisual has
 * to be called first; until then no handler runs. A press records the point and the element under
 * it, a move past the system drag distance starts the drag (source query, info event, popup cue,
 * mouse capture), and the release tears that down before searching for a drop target. The query
 * events choose the source and target; the info events only tell the chosen element.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Telranix.Controls
{
    /// <summary>
    /// Status stays DragFromLocal for the whole drag and becomes DropFromLocal only just before
    /// DropInfoEvent is raised.
    /// </summary>
    public enum DragStatus
    {
        DragFromLocal,
        DropFromLocal
    }

    /// <summary>
    /// What a drag carries: its source and data, the cue shown under the pointer, and where it is
    /// (CurrentDragPoint, relative to the root visual) and is dropped.
    /// </summary>
    public class DragDropOptions
    {
        public DragStatus Status { get; set; }
        public FrameworkElement Source { get; set; }
        public FrameworkElement Destination { get; set; }
        public object DataObject { get; set; }
        public object DragCue { get; set; }
        /// <summary>
        /// Updated on every move while dragging, and set to the release position before the drop
        /// target is hit-tested.
        /// </summary>
        public Point CurrentDragPoint { get; set; }
    }

    public class DragDropEventArgs : EventArgs
    {
        public DragDropEventArgs(DragDropOptions options)
        {
            Options = options;
        }

        public DragDropOptions Options { get; private set; }
    }

    /// <summary>
    /// Asks the handlers whether an element may start (or receive) the drag; false unless one says yes.
    /// </summary>
    public class DragDropQueryEventArgs : DragDropEventArgs
    {
        public DragDropQueryEventArgs(DragDropOptions options)
            : base(options)
        {
        }

        /// <summary>
        /// Every handler of one query gets the same args object, so a later handler can overwrite
        /// the answer of an earlier one.
        /// </summary>
        public bool QueryResult { get; set; }
    }

    /// <summary>
    /// Drag and drop inside one window, without the system's drag loop. Pressing and moving the
    /// pointer over an element asks DragQueryEvent, from the element under the pointer up to the
    /// root, which one is the source (the sender); DragInfoEvent then lets it set the data and the
    /// cue. While dragging, the nearest element whose AllowDrop attached property is set and that
    /// DropQueryEvent accepts is the target; releasing over it raises DropInfoEvent.
    /// </summary>
    public static class DragAndDropManager
    {
        /// <summary>
        /// Only checked when looking for a drop target, never when choosing a source; it defaults
        /// to false, so a target must opt in.
        /// </summary>
        public static readonly DependencyProperty AllowDropProperty =
            DependencyProperty.RegisterAttached("AllowDrop", typeof(bool), typeof(DragAndDropManager), new PropertyMetadata(false));

        public static event EventHandler<DragDropQueryEventArgs> DragQueryEvent;
        public static event EventHandler<DragDropEventArgs> DragInfoEvent;
        public static event EventHandler<DragDropQueryEventArgs> DropQueryEvent;
        public static event EventHandler<DragDropEventArgs> DropInfoEvent;

        /// <summary>
        /// Set by a press and cleared when a drag starts or the button is released; a move only
        /// starts a drag while it is set.
        /// </summary>
        private static Point? _pressPoint;
        private static DependencyObject _pressSource;
        /// <summary>
        /// Non-null exactly while a drag runs; the move and release handlers use it to tell
        /// dragging from plain pointer movement, and _cue exists alongside it.
        /// </summary>
        private static DragDropOptions _options;
        private static Popup _cue;

        public static bool GetAllowDrop(DependencyObject element)
        {
            return (bool)element.GetValue(AllowDropProperty);
        }

        public static void SetAllowDrop(DependencyObject element, bool value)
        {
            element.SetValue(AllowDropProperty, value);
        }

        public static FrameworkElement RootVisual { get; private set; }

        /// <summary>
        /// The old root's handlers are removed first, so calling this again does not leave handlers
        /// on two roots or doubled on one; passing null detaches the manager.
        /// </summary>
        public static void SetRootVisual(FrameworkElement rootVisual)
        {
            if (RootVisual != null)
            {
                RootVisual.PreviewMouseLeftButtonDown -= Root_PreviewMouseLeftButtonDown;
                RootVisual.PreviewMouseMove -= Root_PreviewMouseMove;
                RootVisual.PreviewMouseLeftButtonUp -= Root_PreviewMouseLeftButtonUp;
            }
            RootVisual = rootVisual;
            if (RootVisual != null)
            {
                RootVisual.PreviewMouseLeftButtonDown += Root_PreviewMouseLeftButtonDown;
                RootVisual.PreviewMouseMove += Root_PreviewMouseMove;
                RootVisual.PreviewMouseLeftButtonUp += Root_PreviewMouseLeftButtonUp;
            }
        }

        /// <summary>
        /// Only records the press and leaves the event unhandled, so the element still gets its
        /// normal click.
        /// </summary>
        private static void Root_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _pressPoint = e.GetPosition(RootVisual);
            _pressSource = e.OriginalSource as DependencyObject;
        }

        private static void Root_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            Point point = e.GetPosition(RootVisual);
            if (_options == null)
            {
                if (_pressPoint == null || e.LeftButton != MouseButtonState.Pressed)
                    return;
                Vector moved = point - _pressPoint.Value;
                // The drag starts once either axis reaches its threshold; with both thresholds at
                // 4, a move of (3, 5) starts it because 5 is not below 4.
                if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
                    return;
                StartDrag(point);
                return;
            }
            // During a drag the move is marked handled so elements underneath do not react, and
            // the cue follows 8 pixels right of and below the pointer.
            _options.CurrentDragPoint = point;
            _cue.HorizontalOffset = point.X + 8;
            _cue.VerticalOffset = point.Y + 8;
            e.Handled = true;
        }

        private static void StartDrag(Point point)
        {
            DragDropOptions options = new DragDropOptions { Status = DragStatus.DragFromLocal, CurrentDragPoint = point };
            // Walks from the pressed element towards the root and stops at the first element that
            // DragQueryEvent accepts; with no handler attached, Query answers false and no drag
            // ever starts.
            for (DependencyObject element = _pressSource; element != null && options.Source == null; element = GetParent(element))
            {
                FrameworkElement candidate = element as FrameworkElement;
                if (candidate != null && Query(DragQueryEvent, candidate, options))
                    options.Source = candidate;
            }
            // Cleared even when no source was found, so a refused drag is not queried again on
            // every further move until the next press.
            _pressPoint = null;
            if (options.Source == null)
                return;
            // Raised before the popup is built so the handler can fill DataObject and DragCue; a
            // cue that is not a UIElement leaves the popup empty.
            if (DragInfoEvent != null)
                DragInfoEvent(options.Source, new DragDropEventArgs(options));
            _options = options;
            _cue = new Popup
            {
                Child = options.DragCue as UIElement,
                PlacementTarget = RootVisual,
                Placement = PlacementMode.Relative,
                AllowsTransparency = true,
                IsHitTestVisible = false,
                HorizontalOffset = point.X + 8,
                VerticalOffset = point.Y + 8,
                IsOpen = true
            };
            // Capture keeps the moves and the release coming to the root even when the pointer
            // leaves it.
            RootVisual.CaptureMouse();
        }

        private static void Root_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _pressPoint = null;
            DragDropOptions options = _options;
            if (options == null)
                return;
            // All drag state is cleared before any drop event is raised, so the manager is ready
            // for a new drag whatever the handlers do.
            _options = null;
            _cue.IsOpen = false;
            _cue.Child = null;
            _cue = null;
            RootVisual.ReleaseMouseCapture();
            e.Handled = true;

            options.CurrentDragPoint = e.GetPosition(RootVisual);
            // Nothing under the release point, or no accepting ancestor, ends the drag without any
            // event.
            HitTestResult hit = VisualTreeHelper.HitTest(RootVisual, options.CurrentDragPoint);
            for (DependencyObject element = hit == null ? null : hit.VisualHit; element != null; element = GetParent(element))
            {
                FrameworkElement candidate = element as FrameworkElement;
                // The nearest element that both allows drops and is accepted by DropQueryEvent
                // wins; the walk stops there.
                if (candidate != null && GetAllowDrop(candidate) && Query(DropQueryEvent, candidate, options))
                {
                    options.Destination = candidate;
                    options.Status = DragStatus.DropFromLocal;
                    if (DropInfoEvent != null)
                        DropInfoEvent(candidate, new DragDropEventArgs(options));
                    return;
                }
            }
        }

        private static bool Query(EventHandler<DragDropQueryEventArgs> handler, FrameworkElement sender, DragDropOptions options)
        {
            if (handler == null)
                return false;
            DragDropQueryEventArgs args = new DragDropQueryEventArgs(options);
            handler(sender, args);
            return args.QueryResult;
        }

        /// <summary>
        /// Uses the visual parent for visuals, and the logical parent when there is none, which
        /// lets the walks climb out of elements that are not visuals.
        /// </summary>
        private static DependencyObject GetParent(DependencyObject element)
        {
            DependencyObject parent = element is Visual || element is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetParent(element) : null;
            return parent ?? LogicalTreeHelper.GetParent(element);
        }
    }
}
