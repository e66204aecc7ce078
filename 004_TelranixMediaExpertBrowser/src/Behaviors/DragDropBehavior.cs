/*
 * Adds reordering and cross-list drag-and-drop to an ItemsControl, with one behavior instance
 * acting as both drag source and drop target for its control. A left-button press records a
 * payload: the item under the pointer, or what DataSelector maps it to. A mouse move past the
 * system drag distance then starts a blocking DoDragDrop. On the target side, DragEnter, DragOver
 * and Drop show the adorners, auto-scroll near the edges and insert the item. The per-gesture
 * fields are cleared by ResetState after the drag returns, on button up, or on Escape. Both
 * adorners are removed by DetachAdorners on leave, drop, cancel or Dispose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using Telranix.MediaExpert.Browser.Helpers;

namespace Telranix.MediaExpert.Browser.Behaviors
{
	public class DragDropBehavior : Behavior<ItemsControl>, IDisposable
	{
		/// <summary>
		/// Data format name for the payload when ItemType is not set.
		/// </summary>
		private const string DefaultDataFormatString = "Telranix.DragDropBehavior.DataFormat";
		/// <summary>
		/// Number of DragOver events skipped between two scroll steps while the pointer is near a
		/// top or bottom edge.
		/// </summary>
		private const int DragWaitCounterLimit = 10;

		private DragDropAdorner _dragAdorner;
		/// <summary>
		/// Payload picked on mouse down; null means no drag can start. ResetState clears it.
		/// </summary>
		private object _dragDropData;
		private Point _dragStartPosition;
		private DropAdorner _dropAdorner;
		private bool _isMouseDown;
		private bool _isDragging;
		/// <summary>
		/// True from this control's DragEnter until its DragLeave, and still true when a drop lands
		/// on this same control. DragStarted then skips removing the item, because AddItem has
		/// already moved it within the list.
		/// </summary>
		private bool _isMouseOverSource;
		/// <summary>
		/// Starts at the limit so the first edge event scrolls at once; only ResetState puts it
		/// back.
		/// </summary>
		private int _dragScrollWaitCounter = DragWaitCounterLimit;

		#region Dependency Properties

		public static readonly DependencyProperty CanRemoveItemProperty =
			DependencyProperty.Register("CanRemoveItem", typeof (bool), typeof (DragDropBehavior),
			                            new UIPropertyMetadata(true));

		/// <summary>
		/// When false, the source keeps its item even after a Move drop on another control.
		/// </summary>
		public bool CanRemoveItem
		{
			get { return (bool) GetValue(CanRemoveItemProperty); }
			set { SetValue(CanRemoveItemProperty, value); }
		}

		/// <summary>
		/// Template for the floating drag adorner; when null no drag adorner is shown.
		/// </summary>
		public DataTemplate DataTemplate { get; set; }

		public static readonly DependencyProperty DataSelectorProperty =
			DependencyProperty.Register("DataSelector", typeof (Func<object, object>), typeof (DragDropBehavior),
			                            new UIPropertyMetadata());

		/// <summary>
		/// Maps the item under the pointer to the payload. A null result makes the press start no
		/// drag.
		/// </summary>
		public Func<object, object> DataSelector
		{
			get { return (Func<object, object>) GetValue(DataSelectorProperty); }
			set { SetValue(DataSelectorProperty, value); }
		}

		public static readonly DependencyProperty DragAdornerOpacityProperty =
			DependencyProperty.Register("DragAdornerOpacity", typeof (double), typeof (DragDropBehavior),
			                            new UIPropertyMetadata(0.9, OnDragAdornerOpacityChange));

		public double DragAdornerOpacity
		{
			get { return (double) GetValue(DragAdornerOpacityProperty); }
			set { SetValue(DragAdornerOpacityProperty, value); }
		}

		/// <summary>
		/// Pushes the new opacity onto a drag adorner that is already shown; later adorners read it
		/// in their constructor.
		/// </summary>
		private static void OnDragAdornerOpacityChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var dragDropAttached = d as DragDropBehavior;
			var newValue = (double) e.NewValue;

			if (dragDropAttached != null && dragDropAttached._dragAdorner != null)
				dragDropAttached._dragAdorner.Opacity = newValue;
		}

		public static readonly DependencyProperty DraggableChildsProperty =
			DependencyProperty.Register("DraggableChilds", typeof (IEnumerable<string>), typeof (DragDropBehavior),
			                            new UIPropertyMetadata());

		/// <summary>
		/// When non-empty, a press starts a drag only if UIHelper.IsLocatedInVisualParent accepts
		/// the hit element for these entries.
		/// </summary>
		public IEnumerable<string> DraggableChilds
		{
			get { return (IEnumerable<string>) GetValue(DraggableChildsProperty); }
			set { SetValue(DraggableChildsProperty, value); }
		}

		public static readonly DependencyProperty DropStrokeProperty =
			DependencyProperty.Register("DropStroke", typeof (Brush), typeof (DragDropBehavior),
			                            new UIPropertyMetadata(Brushes.Orange));

		public Brush DropStroke
		{
			get { return (Brush) GetValue(DropStrokeProperty); }
			set { SetValue(DropStrokeProperty, value); }
		}

		private Orientation _dropIndication = Orientation.Vertical;

		/// <summary>
		/// Plain CLR property, not a dependency property. Horizontal judges before/after by X and
		/// draws the marker as a vertical edge line; otherwise it uses Y.
		/// </summary>
		public Orientation DropIndication
		{
			get { return _dropIndication; }
			set { _dropIndication = value; }
		}

		public static readonly DependencyProperty HorizontalDragMoveDisabledOverSourceProperty =
			DependencyProperty.Register("HorizontalDragMoveDisabledOverSource", typeof (bool), typeof (DragDropBehavior),
			                            new UIPropertyMetadata(true));

		/// <summary>
		/// While the pointer is over this control, pins the drag adorner's X to HorizontalOffSet,
		/// so it moves only vertically.
		/// </summary>
		public bool HorizontalDragMoveDisabledOverSource
		{
			get { return (bool) GetValue(HorizontalDragMoveDisabledOverSourceProperty); }
			set { SetValue(HorizontalDragMoveDisabledOverSourceProperty, value); }
		}

		public static readonly DependencyProperty HorizontalOffSetProperty =
			DependencyProperty.Register("HorizontalOffSet", typeof (int), typeof (DragDropBehavior),
			                            new UIPropertyMetadata(0));

		public int HorizontalOffSet
		{
			get { return (int) GetValue(HorizontalOffSetProperty); }
			set { SetValue(HorizontalOffSetProperty, value); }
		}

		public static readonly DependencyProperty IsDragAdornerSizeEqualAttachedObjSizeProperty =
			DependencyProperty.Register("IsDragAdornerSizeEqualAttachedObjSize", typeof (bool), typeof (DragDropBehavior),
			                            new UIPropertyMetadata(false));

		public bool IsDragAdornerSizeEqualAttachedObjSize
		{
			get { return (bool) GetValue(IsDragAdornerSizeEqualAttachedObjSizeProperty); }
			set { SetValue(IsDragAdornerSizeEqualAttachedObjSizeProperty, value); }
		}

		/// <summary>
		/// Enables/disables dragging from this listbox
		/// </summary>
		public static readonly DependencyProperty IsDragEnabledProperty =
			DependencyProperty.Register("IsDragEnabled", typeof (bool), typeof (DragDropBehavior), new UIPropertyMetadata(true));

		public bool IsDragEnabled
		{
			get { return (bool) GetValue(IsDragEnabledProperty); }
			set { SetValue(IsDragEnabledProperty, value); }
		}

		/// <summary>
		/// Enables/disables dropping to this listbox
		/// </summary>
		public static readonly DependencyProperty IsDropEnabledProperty =
			DependencyProperty.Register("IsDropEnabled", typeof (bool), typeof (DragDropBehavior), new UIPropertyMetadata(true));

		public bool IsDropEnabled
		{
			get { return (bool) GetValue(IsDropEnabledProperty); }
			set { SetValue(IsDropEnabledProperty, value); }
		}

		public static readonly DependencyProperty IsStartDragOnClickProperty =
			DependencyProperty.Register("IsStartDragOnClick", typeof (bool), typeof (DragDropBehavior),
			                            new UIPropertyMetadata(false));

		/// <summary>
		/// When true, the drag threshold is measured from the control's origin instead of from the
		/// press point.
		/// </summary>
		public bool IsStartDragOnClick
		{
			get { return (bool) GetValue(IsStartDragOnClickProperty); }
			set { SetValue(IsStartDragOnClickProperty, value); }
		}

		public static readonly DependencyProperty FireCommandManagerInvalidateAfterDropProperty =
			DependencyProperty.Register("FireCommandManagerInvalidateAfterDrop", typeof (bool), typeof (DragDropBehavior),
			                            new UIPropertyMetadata(false));

		public bool FireCommandManagerInvalidateAfterDrop
		{
			get { return (bool) GetValue(FireCommandManagerInvalidateAfterDropProperty); }
			set { SetValue(FireCommandManagerInvalidateAfterDropProperty, value); }
		}

		/// <summary>
		/// When set, restricts which items may be dragged or dropped and names the data format;
		/// when null, any data is accepted.
		/// </summary>
		public Type ItemType { get; set; }

		public static readonly DependencyProperty VerticalOffsetProperty =
			DependencyProperty.Register("VerticalOffset", typeof (int), typeof (DragDropBehavior),
			                            new UIPropertyMetadata(0));

		public int VerticalOffset
		{
			get { return (int) GetValue(VerticalOffsetProperty); }
			set { SetValue(VerticalOffsetProperty, value); }
		}

		#endregion

		/// <summary>
		/// Hooks both source-side (mouse, QueryContinueDrag) and target-side (drag
		/// enter/over/leave, drop) events on the same control.
		/// </summary>
		protected override void OnAttached()
		{
			if (Helper.IsInDesignMode) return;

			AssociatedObject.AllowDrop = true;

			AssociatedObject.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
			AssociatedObject.MouseMove += OnMouseMove;
			AssociatedObject.PreviewMouseLeftButtonUp += OnPreviewMouseLeftButtonUp;
			AssociatedObject.Drop += OnPreviewDrop;
			AssociatedObject.QueryContinueDrag += OnPreviewQueryContinueDrag;
			AssociatedObject.DragEnter += OnPreviewDragEnter;
			AssociatedObject.DragOver += OnPreviewDragOver;
			AssociatedObject.DragLeave += OnDragLeave;
		}

		/// <summary>
		/// Reinserts an item already in the list, or inserts a new one. Example: list [A,B,C], A
		/// dropped at index 2: A sits at 0 &lt; 2, so the index becomes 1; removing A leaves [B,C],
		/// and inserting at 1 gives [B,A,C].
		/// </summary>
		protected virtual void AddItem(ItemsControl itemsControl, object item, int insertIndex)
		{
			if (itemsControl == null) return;

			// A bound ItemsSource that is an IList is changed directly; otherwise the Items
			// collection is used.
			var contItemsSrc = itemsControl.ItemsSource as IList;

			// Same as ItemsSource as IList
			if (contItemsSrc != null)
			{
				if (contItemsSrc.Contains(item))
				{
					if (contItemsSrc.IndexOf(item) < insertIndex)
						insertIndex--;

					contItemsSrc.Remove(item);
				}

				// A negative index removes an existing item without reinserting it.
				if (insertIndex > -1)
					contItemsSrc.Insert(insertIndex, item);
			}
			else
			{
				if (itemsControl.Items.Contains(item))
				{
					if (itemsControl.Items.IndexOf(item) < insertIndex)
						insertIndex--;

					itemsControl.Items.Remove(item);
				}

				if (insertIndex > -1)
					itemsControl.Items.Insert(insertIndex, item);
			}
		}

		/// <summary>
		/// Virtual hook; by default any item matches when ItemType is null.
		/// </summary>
		protected virtual bool CanDrag(ItemsControl itemsControl, object item)
		{
			return ItemType == null || ItemType.IsInstanceOfType(item);
		}

		protected virtual bool CanDrop(ItemsControl itemsControl, object item)
		{
			return ItemType == null || ItemType.IsInstanceOfType(item);
		}

		/// <summary>
		/// Combines format presence, the type check on the extracted object and IsDropEnabled.
		/// </summary>
		protected bool CanDrop(ItemsControl itemsControl, DragEventArgs e)
		{
			return DataIsPresent(e) && CanDrop(itemsControl, GetData(e)) && IsDropEnabled;
		}

		/// <summary>
		/// Without ItemType, any data format counts. With it, the typed format is checked first,
		/// then only the object under the first listed format.
		/// </summary>
		private bool DataIsPresent(DragEventArgs e)
		{
			if (ItemType == null) return !e.Data.GetFormats().IsNullOrEmpty();

			if (e.Data.GetDataPresent(ItemType)) return true;

			//get first format only
			var firstFormat = e.Data.GetFormats().FirstOrDefault();

			if (string.IsNullOrEmpty(firstFormat)) return false;

			var data = e.Data.GetData(firstFormat);

			return data != null && ItemType.IsInstanceOfType(data);
		}

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
				DetachAdorners();
		}

		#endregion

		private void DetachAdorners()
		{
			if (_dropAdorner != null)
			{
				_dropAdorner.Dispose();
				_dropAdorner = null;
			}

			if (_dragAdorner != null)
			{
				_dragAdorner.Dispose();
				_dragAdorner = null;
			}
		}

		/// <summary>
		/// DoDragDrop blocks until the drop or cancel. Its result is the Effects value the target
		/// set, e.g. Move from OnPreviewDrop.
		/// </summary>
		private void DragStarted(ItemsControl itemsControl)
		{
			if (!CanDrag(itemsControl, _dragDropData)) return;

			_isDragging = true;

			// The payload is stored under ItemType's name when one is set (a group as "MediaGroup", the
			// format the drop commands of MediaGroup and ElementInstance read); DataIsPresent and GetData
			// on the target find it as the first format. Otherwise it uses a private format name.
			var data = ItemType != null ? new DataObject(ItemType.Name, _dragDropData) : new DataObject(DefaultDataFormatString, _dragDropData);

			// Start drag'n drop
			var result = DragDrop.DoDragDrop(itemsControl, data, DragDropEffects.Copy | DragDropEffects.Move);

			// The source removes the item only on Move; a Copy, None or Escape result leaves the
			// list unchanged.
			if ((result & DragDropEffects.Move) != 0)
			{
				if (!_isMouseOverSource && CanRemoveItem)
				{
					RemoveItem(itemsControl, _dragDropData);
				}
			}

			ResetState();
		}

		/// <summary>
		/// Mirrors DataIsPresent but returns the object, or null when no format yields an instance
		/// of ItemType.
		/// </summary>
		private object GetData(DragEventArgs e)
		{
			if (ItemType != null && e.Data.GetDataPresent(ItemType)) return e.Data.GetData(ItemType);

			var firstFormat = e.Data.GetFormats().FirstOrDefault();

			if (string.IsNullOrEmpty(firstFormat)) return null;

			var data = e.Data.GetData(firstFormat);

			if (data == null) return null;

			return ItemType != null && !ItemType.IsInstanceOfType(data) ? null : data;
		}

		/// <summary>
		/// Upper (or left) half of the item at index 3 gives 3, lower half gives 4. A drop on empty
		/// space appends at Items.Count.
		/// </summary>
		private int GetInsertionIndex(ItemsControl itemsControl, DragEventArgs e)
		{
			var target = UIHelper.GetItemContainerFromPointInItemsControl(itemsControl, e.GetPosition(itemsControl));

			// Dropping on a list item
			if (target != null)
			{
				var targetIndex = itemsControl.ItemContainerGenerator.IndexFromContainer(target);
				return IsDropPointBeforeItem(itemsControl, e) ? targetIndex : targetIndex + 1;
			}

			// Dropping on the 'canvas' where there are no items
			return itemsControl.Items.Count;
		}

		/// <summary>
		/// Near the top or bottom edge, scrolls one step every DragWaitCounterLimit + 1 events.
		/// With the limit of 10, it scrolls on the first event, and the counter then climbs 0..10
		/// over the next ten events before the next scroll. A step is one item under logical
		/// scrolling, one pixel otherwise.
		/// </summary>
		private void HandleDragScrolling(FrameworkElement itemsControl, DragEventArgs e)
		{
			var positionOrTopOrBottom = UIHelper.GetRelativeVerticalMousePosition(itemsControl, e.GetPosition(itemsControl));

			// Drag drop scrolling
			if (positionOrTopOrBottom != UIHelper.RelativeVerticalMousePosition.Middle)
			{
				//ignore only events for a while
				if (_dragScrollWaitCounter == DragWaitCounterLimit)
				{
					_dragScrollWaitCounter = 0;
					var scrollViewer = UIHelper.GetVisualChild<ScrollViewer>(itemsControl);

					if (scrollViewer != null && scrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible)
					{
						e.Effects = DragDropEffects.Scroll;

						//Top
						var value = positionOrTopOrBottom == UIHelper.RelativeVerticalMousePosition.Top ? -1 : 1;

						scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset + value);
					}
				}
				else
				{
					_dragScrollWaitCounter++;
					//Do nothing so ignore event
				}
			}
			else
			{
				// In the middle zone, Ctrl means Copy, any other state means Move.
				e.Effects = (e.KeyStates & DragDropKeyStates.ControlKey) != 0 ? DragDropEffects.Copy : DragDropEffects.Move;
			}
		}

		/// <summary>
		/// Creates the floating adorner once per enter; the early return keeps an existing one
		/// until DetachAdorners removes it.
		/// </summary>
		private void InitializeDragAdorner(ItemsControl itemsControl, object dragData, Point startPosition)
		{
			if (DataTemplate == null) return;
			if (_dragAdorner != null) return;

			//get adorner layer
			var layer = AdornerLayer.GetAdornerLayer(itemsControl);

			if (layer == null) return;

			//draw drag
			_dragAdorner = new DragDropAdorner(dragData, itemsControl, layer, DragAdornerOpacity, false, 0, 0) { ContentTemplate = DataTemplate };

			//Change size
			var container = base.AssociatedObject.ItemContainerGenerator.ContainerFromItem(dragData) as FrameworkElement;

			if (container != null)
			{
				if (IsDragAdornerSizeEqualAttachedObjSize)
				{
					_dragAdorner.Height = container.ActualHeight;
					_dragAdorner.Width = container.ActualWidth;
				}
			}

			//custom
			if (HorizontalDragMoveDisabledOverSource)
			{
				_dragAdorner.UpdatePosition(HorizontalOffSet, startPosition.Y + VerticalOffset);
			}
			else
			{
				_dragAdorner.UpdatePosition(startPosition.X + HorizontalOffSet, startPosition.Y + VerticalOffset);
			}
		}

		/// <summary>
		/// Needs the pointer over an item container at enter time. UpdateDropAdorner only changes
		/// an existing adorner, so entering over empty space shows no line.
		/// </summary>
		private void InitializeDropAdorner(ItemsControl itemsControl, DragEventArgs e)
		{
			if (_dropAdorner != null || !IsDropEnabled) return;

			var layer = AdornerLayer.GetAdornerLayer(itemsControl);
			var itemContainerAtPosition = UIHelper.GetItemContainerFromPointInItemsControl(itemsControl, e.GetPosition(itemsControl));

			if (layer == null || itemContainerAtPosition == null) return;

			var isDropPointedBeforeItem = IsDropPointBeforeItem(itemsControl, e);
			var horizontal = DropIndication == Orientation.Horizontal;

			_dropAdorner = new DropAdorner(isDropPointedBeforeItem, horizontal, itemContainerAtPosition, layer, DropStroke);
		}

		/// <summary>
		/// Splits the item at its midpoint. For a 40-pixel-high item, Y = 15 means before and Y =
		/// 25 means after. Empty space gives false.
		/// </summary>
		private bool IsDropPointBeforeItem(ItemsControl itemsControl, DragEventArgs e)
		{
			var uiElement = UIHelper.GetItemContainerFromPointInItemsControl(itemsControl, e.GetPosition(itemsControl)) as FrameworkElement;
			if (uiElement == null) return false;

			var pointedPosition = e.GetPosition(uiElement);

			return DropIndication == Orientation.Horizontal
			       	? pointedPosition.X < (uiElement.ActualWidth/2)
			       	: pointedPosition.Y < (uiElement.ActualHeight/2);
		}

		/// <summary>
		/// A point that hits nothing counts as draggable.
		/// </summary>
		protected bool IsPointOverDraggableChild(ItemsControl itemsControl, Point p)
		{
			var hitEl = itemsControl.InputHitTest(p) as DependencyObject;
			return hitEl == null || UIHelper.IsLocatedInVisualParent(hitEl, DraggableChilds, itemsControl);
		}

		/// <summary>
		/// When ItemsSource is set but is not an IList, nothing is removed.
		/// </summary>
		protected virtual void RemoveItem(ItemsControl itemsControl, object itemToRemove)
		{
			if (itemsControl == null) return;
			if (itemToRemove == null) return;

			//no Binding
			if (itemsControl.ItemsSource != null)
			{
				var collection = itemsControl.ItemsSource as IList;

				if (collection != null)
					collection.Remove(itemToRemove);
			}
			else
			{
				itemsControl.Items.Remove(itemToRemove);
			}
		}

		/// <summary>
		/// Leaves the adorners and _isMouseOverSource alone; callers detach the adorners separately
		/// when needed.
		/// </summary>
		private void ResetState()
		{
			_isMouseDown = false;
			_isDragging = false;
			_dragDropData = null;
			_dragScrollWaitCounter = DragWaitCounterLimit;
		}

		private void UpdateDragAdorner(Point currentPosition)
		{
			if (_dragAdorner == null) return;

			// Keeps X pinned only while over this control; elsewhere the adorner follows both
			// axes.
			if (_isMouseOverSource && HorizontalDragMoveDisabledOverSource)
			{
				_dragAdorner.UpdatePosition(HorizontalOffSet, currentPosition.Y + VerticalOffset);
			}
			else
			{
				_dragAdorner.UpdatePosition(currentPosition.X + HorizontalOffSet, currentPosition.Y + VerticalOffset);
			}
		}

		private void UpdateDropAdorner(ItemsControl itemsControl, DragEventArgs e)
		{
			if (_dropAdorner == null) return;

			// Flips the line between the two edges as the pointer crosses the item's midpoint.
			_dropAdorner.IsTopHalf = IsDropPointBeforeItem(itemsControl, e);
			_dropAdorner.InvalidateVisual();
		}

		#region Event Handlers

		/// <summary>
		/// Removes both adorners; the next DragEnter builds them again.
		/// </summary>
		private void OnDragLeave(object sender, DragEventArgs e)
		{
			_isMouseOverSource = false;
			DetachAdorners();

			e.Handled = true;
		}

		/// <summary>
		/// Acts only after a press recorded a payload. Once DoDragDrop runs, pointer updates arrive
		/// as drag events instead.
		/// </summary>
		private void OnMouseMove(object sender, MouseEventArgs e)
		{
			if (!_isMouseDown) return;

			var itemsControl = (ItemsControl) sender;
			var currentPosition = e.GetPosition(itemsControl);
			bool startDrag;

			if (IsStartDragOnClick)
			{
				startDrag = !_isDragging && Math.Abs(currentPosition.X) > SystemParameters.MinimumHorizontalDragDistance
				            || Math.Abs(currentPosition.Y) > SystemParameters.MinimumVerticalDragDistance;
			}
			else
			{
				startDrag = !_isDragging && Math.Abs(currentPosition.X - _dragStartPosition.X) > SystemParameters.MinimumHorizontalDragDistance
				            || Math.Abs(currentPosition.Y - _dragStartPosition.Y) > SystemParameters.MinimumVerticalDragDistance;
			}

			if (startDrag)
				DragStarted(itemsControl);
		}

		private void OnPreviewDragEnter(object sender, DragEventArgs e)
		{
			_isMouseOverSource = true;
			var control = (ItemsControl) sender;

			// Rejected data leaves the event unhandled and shows no adorners.
			if (!DataIsPresent(e) || !CanDrop(control, GetData(e))) return;

			InitializeDragAdorner(control, GetData(e), e.GetPosition(control));

			if (IsDropEnabled) InitializeDropAdorner(control, e);

			e.Handled = true;
		}

		private void OnPreviewDragOver(object sender, DragEventArgs e)
		{
			var itemsControl = (ItemsControl) sender;

			// Rejected data leaves Effects untouched and the event unhandled.
			if (!DataIsPresent(e) || !CanDrop(itemsControl, GetData(e))) return;

			UpdateDragAdorner(e.GetPosition(itemsControl));

			if (IsDropEnabled)
			{
				UpdateDropAdorner(itemsControl, e);
				HandleDragScrolling(itemsControl, e);
			}

			e.Handled = true;
		}

		private void OnPreviewDrop(object sender, DragEventArgs e)
		{
			var itemsControl = (ItemsControl) sender;
			// Adorners go first so they disappear whether or not the drop is accepted.
			DetachAdorners();
			e.Handled = true;

			if (CanDrop(itemsControl, e))
			{
				var data = GetData(e);
				var copy = (e.KeyStates & DragDropKeyStates.ControlKey) != 0;

				// A Ctrl copy into a list that already holds the item is refused with None, so the
				// source keeps it as well.
				if (copy && itemsControl.Items != null && itemsControl.Items.Contains(data))
				{
					e.Effects = DragDropEffects.None;
					return;
				}

				// Move only reorders or inserts here; removal from another source happens in that
				// source's DragStarted when DoDragDrop returns Move.
				e.Effects = copy ? DragDropEffects.Copy : DragDropEffects.Move;
				AddItem(itemsControl, data, GetInsertionIndex(itemsControl, e));

				if (FireCommandManagerInvalidateAfterDrop)
					CommandManager.InvalidateRequerySuggested();
			}
			else
			{
				e.Effects = DragDropEffects.None;
			}
		}

		private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (Helper.IsInDesignMode) return;

			if (!IsDragEnabled) return;

			var itemsControl = (ItemsControl) sender;
			var position = e.GetPosition(itemsControl);

			// With DraggableChilds set, presses outside the allowed children are ignored.
			if (!DraggableChilds.IsNullOrEmpty() && !IsPointOverDraggableChild(itemsControl, position)) return;

			//get drag data
			_dragDropData = DataSelector == null
			                	? UIHelper.GetItemFromPointInItemsControl(itemsControl, position)
			                	: DataSelector(UIHelper.GetItemFromPointInItemsControl(itemsControl, position));

			if (_dragDropData == null) return;

			_isMouseDown = true;
			_dragStartPosition = new Point(position.X, position.Y);
		}

		/// <summary>
		/// A release without a drag clears the pending payload.
		/// </summary>
		private void OnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			ResetState();
		}

		private void OnPreviewQueryContinueDrag(object sender, QueryContinueDragEventArgs e)
		{
			// Escape cancels, so DoDragDrop returns without Move; DragStarted then calls
			// ResetState again.
			if (!e.EscapePressed) return;

			e.Action = DragAction.Cancel;
			ResetState();
			DetachAdorners();
			e.Handled = true;
		}

		#endregion
	}
}
