namespace Telranix.MediaExpert.Editor.Behaviors
{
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
	using Telranix.MediaExpert.Editor.Helpers;

	/// <summary>
	///     Represents the a drag and drop behavior that can be attached to an framework element
	/// </summary>
	public class DragDropBehavior : Behavior<ItemsControl>, IDisposable
	{
		#region ListView Drag & Drop

		/// <summary>
		/// This format name is used only when ItemType is null.
		/// </summary>
		private const string DefaultDataFormatString = "Telranix.DragDropBehavior.DataFormat";
		/// <summary>
		/// This is the number of DragOver events skipped between scroll steps.
		/// </summary>
		private const int DragWaitCounterLimit = 10;

		/// <summary>
		///     Identifies the <see cref="CanRemoveItem" /> dependency property
		/// </summary>
		public static readonly DependencyProperty CanRemoveItemProperty = DependencyProperty.Register("CanRemoveItem",
																									  typeof(bool),
																									  typeof(
																									  	DragDropBehavior),
																									  new UIPropertyMetadata(
																									  	true));

		/// <summary>
		///     Identifies the <see cref="DataSelector" /> dependency property
		/// </summary>
		public static readonly DependencyProperty DataSelectorProperty = DependencyProperty.Register("DataSelector",
																								  typeof(Func<object,
																								  	object>),
																								  typeof(
																								  	DragDropBehavior),
																								  new UIPropertyMetadata());

		/// <summary>
		///     Identifies the <see cref="DragAdornerOpacity" /> dependency property
		/// </summary>
		public static readonly DependencyProperty DragAdornerOpacityProperty = DependencyProperty.Register("DragAdornerOpacity",
																											typeof(double),
																											typeof(
																												DragDropBehavior),
																											new UIPropertyMetadata(
																												0.9,
																												OnDragAdornerOpacityChange));

		/// <summary>
		///     Identifies the <see cref="DraggableChilds" /> dependency property
		/// </summary>
		public static readonly DependencyProperty DraggableChildsProperty = DependencyProperty.Register("DraggableChilds",
																										 typeof(IEnumerable<
																										 	string>),
																										 typeof(
																										 	DragDropBehavior),
																										 new UIPropertyMetadata());

		/// <summary>
		///     Identifies the <see cref="DropStroke" /> dependency property
		/// </summary>
		public static readonly DependencyProperty DropStrokeProperty = DependencyProperty.Register("DropStroke", typeof(Brush),
																								   typeof(
																								   	DragDropBehavior),
																								   new UIPropertyMetadata(
																								   	Brushes.Orange));

		/// <summary>
		///     Identifies the <see cref="HorizontalDragMoveDisabledOverSource" /> dependency property
		/// </summary>
		public static readonly DependencyProperty HorizontalDragMoveDisabledOverSourceProperty = DependencyProperty.Register(
			"HorizontalDragMoveDisabledOverSource", typeof(bool), typeof(
				DragDropBehavior),
			new UIPropertyMetadata(true));

		/// <summary>
		///     Identifies the <see cref="HorizontalOffSet" /> dependency property
		/// </summary>
		public static readonly DependencyProperty HorizontalOffSetProperty = DependencyProperty.Register("HorizontalOffSet",
																										 typeof(int), typeof(
																										 	DragDropBehavior),
																										 new UIPropertyMetadata(
																										 	0));

		/// <summary>
		///     Identifies the <see cref="IsDragAdornerSizeEqualAttachedObjSize" /> dependency property.
		/// </summary>
		public static readonly DependencyProperty IsDragAdornerSizeEqualAttachedObjSizeProperty =
			DependencyProperty.Register("IsDragAdornerSizeEqualAttachedObjSize", typeof(bool), typeof(DragDropBehavior),
										new UIPropertyMetadata(false));

		/// <summary>
		///     Identifies the <see cref="IsDragEnabled" /> dependency property
		/// </summary>
		public static readonly DependencyProperty IsDragEnabledProperty = DependencyProperty.Register("IsDragEnabled",
																									  typeof(bool),
																									  typeof(
																									  	DragDropBehavior),
																									  new UIPropertyMetadata(
																									  	true));

		/// <summary>
		///     Identifies the <see cref="IsDropEnabled" /> dependency property
		/// </summary>
		public static readonly DependencyProperty IsDropEnabledProperty = DependencyProperty.Register("IsDropEnabled",
																									  typeof(bool),
																									  typeof(
																									  	DragDropBehavior),
																									  new UIPropertyMetadata(
																									  	true));

		/// <summary>
		///     Identifies the <see cref="IsStartDragOnClick" /> dependency property
		/// </summary>
		public static readonly DependencyProperty IsStartDragOnClickProperty = DependencyProperty.Register("IsStartDragOnClick",
																										   typeof(bool),
																										   typeof(
																										   	DragDropBehavior),
																										   new UIPropertyMetadata(
																										   	false));

		/// <summary>
		///     Identifies the <see cref="FireCommandManagerInvalidateAfterDrop" /> dependency property
		/// </summary>
		public static readonly DependencyProperty FireCommandManagerInvalidateAfterDropProperty =
			DependencyProperty.Register("FireCommandManagerInvalidateAfterDrop", typeof(bool), typeof(DragDropBehavior),
										new UIPropertyMetadata(false));

		/// <summary>
		///     Identifies the <see cref="VerticalOffset" /> dependency property
		/// </summary>
		public static readonly DependencyProperty VerticalOffsetProperty = DependencyProperty.Register("VerticalOffset",
																									   typeof(int),
																									   typeof(
																									   	DragDropBehavior),
																									   new UIPropertyMetadata(
																									   	0));

		/// <summary>
		/// Starting at the limit makes the first edge event scroll immediately.
		/// </summary>
		private int _dragScrollWaitCounter = DragWaitCounterLimit;
		private object _dragDropData;
		private Point _dragStartPosition;
		private DragAdorner _dragAdorner;
		private DropAdorner _dropAdorner;
		private Orientation _dropIndication = Orientation.Vertical;
		private bool _isMouseDown;
		private bool _isDragging;
		private bool _isMouseOverSource;

		/// <summary>
		///     When an item is dragged and dropped, this property determines if is removed or not.
		/// </summary>
		public bool CanRemoveItem
		{
			get { return (bool)GetValue(CanRemoveItemProperty); }
			set { SetValue(CanRemoveItemProperty, value); }
		}

		/// <summary>
		///     Use to specify the template that will be applied to the drag adorner
		/// </summary>
		public DataTemplate DataTemplate { get; set; }

		/// <summary>
		///     Is used to select the data context from the container. (For example: when the drop happens, you want to transfer
		///     the the datacontext of the UI-container.
		///     You can create a method that iterates throught the variable tree of the datacontext in for example a listview. You
		///     drop it onto a standard listbox, and the empy method will extract the actual object that visual tree and will
		///     use it as the object.
		/// </summary>
		public Func<object, object> DataSelector
		{
			get { return (Func<object, object>)GetValue(DataSelectorProperty); }
			set { SetValue(DataSelectorProperty, value); }
		}

		/// <summary>
		///     Gets or sets the opacity of the drag adorner.
		/// </summary>
		/// <value>The opacity of the drag adorner.</value>
		/// <remarks>
		///     The default is 0.9D.
		/// </remarks>
		public double DragAdornerOpacity
		{
			get { return (double)GetValue(DragAdornerOpacityProperty); }
			set { SetValue(DragAdornerOpacityProperty, value); }
		}

		private static void OnDragAdornerOpacityChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var behaviour = d as DragDropBehavior;
			var opacity = (double)e.NewValue;

			// Only a live adorner is updated here. New adorners receive DragAdornerOpacity when
			// they are created.
			if (behaviour != null && behaviour._dragAdorner != null)
			{
				behaviour._dragAdorner.Opacity = opacity;
			}
		}

		/// <summary>
		///     Gets or sets a value indicating whether this DragDropBehavior is allowed to do the drag of any child element of the
		///     itemControl.
		/// </summary>
		public IEnumerable<string> DraggableChilds
		{
			get { return (IEnumerable<string>)GetValue(DraggableChildsProperty); }
			set { SetValue(DraggableChildsProperty, value); }
		}

		/// <summary>
		///     Obtendrá o establecerá el valor al tipo de  indicador que mostrará del drop: flecha vertical/flecha horizontal.
		/// </summary>
		public Orientation DropIndication
		{
			// This is a plain CLR property, so it can be set but not bound. It chooses whether
			// GetDropPosition splits by width or by height.
			get { return _dropIndication; }
			set { _dropIndication = value; }
		}

		/// <summary>
		///     Gets or sets the drop adorner stroke.
		/// </summary>
		/// <value>The drop adorner stroke.</value>
		public Brush DropStroke
		{
			get { return (Brush)GetValue(DropStrokeProperty); }
			set { SetValue(DropStrokeProperty, value); }
		}

		/// <summary>
		///     Gets or sets a value indicating whether this instance disable horizontal drag move over source.
		/// </summary>
		/// <value>
		///     <c>true</c> if this instance disable horizontal drag move over source; otherwise, <c>false</c>.
		/// </value>
		public bool HorizontalDragMoveDisabledOverSource
		{
			get { return (bool)GetValue(HorizontalDragMoveDisabledOverSourceProperty); }
			set { SetValue(HorizontalDragMoveDisabledOverSourceProperty, value); }
		}

		/// <summary>
		///     Gets or sets the horizontal offset.
		/// </summary>
		/// <value>The horizontal offset.</value>
		/// <remarks>
		///     Default is <c>0</c>.
		/// </remarks>
		public int HorizontalOffSet
		{
			get { return (int)GetValue(HorizontalOffSetProperty); }
			set { SetValue(HorizontalOffSetProperty, value); }
		}

		/// <summary>
		///     Gets or sets a value indicating if the initial drag adorner size is equal to the dragged source object size.
		/// </summary>
		public bool IsDragAdornerSizeEqualAttachedObjSize
		{
			get { return (bool)GetValue(IsDragAdornerSizeEqualAttachedObjSizeProperty); }
			set { SetValue(IsDragAdornerSizeEqualAttachedObjSizeProperty, value); }
		}

		/// <summary>
		///     Gets or sets a value indicating whether this instance is drag enabled.
		/// </summary>
		/// <value><c>true</c> if this instance is drag enabled; otherwise, <c>false</c>.</value>
		/// <remarks>
		///     Default is true
		/// </remarks>
		public bool IsDragEnabled
		{
			get { return (bool)GetValue(IsDragEnabledProperty); }
			set { SetValue(IsDragEnabledProperty, value); }
		}

		/// <summary>
		///     Gets or sets a value indicating whether this instance is drop enabled.
		/// </summary>
		/// <value><c>true</c> if this instance is drop enabled; otherwise, <c>false</c>.</value>
		/// <remarks>
		///     Default is true
		/// </remarks>
		public bool IsDropEnabled
		{
			get { return (bool)GetValue(IsDropEnabledProperty); }
			set { SetValue(IsDropEnabledProperty, value); }
		}

		/// <summary>
		///     Gets or sets a value indicating whether this instance is start drag on click.
		/// </summary>
		/// <value><c>true</c> if this instance is start drag on click; otherwise, <c>false</c>.</value>
		public bool IsStartDragOnClick
		{
			get { return (bool)GetValue(IsStartDragOnClickProperty); }
			set { SetValue(IsStartDragOnClickProperty, value); }
		}

		/// <summary>
		///     Determines if fire command manager invalidate when the drop occurs.
		/// </summary>
		public bool FireCommandManagerInvalidateAfterDrop
		{
			get { return (bool)GetValue(FireCommandManagerInvalidateAfterDropProperty); }
			set { SetValue(FireCommandManagerInvalidateAfterDropProperty, value); }
		}

		/// <summary>
		///     Use ItemType to only accept drops of a certain item type. This is compared agains the DataContext of
		///     dropped items
		/// </summary>
		public Type ItemType { get; set; }

		/// <summary>
		///     Gets or sets the vertical offset.
		/// </summary>
		/// <value>The vertical offset.</value>
		/// <remarks>
		///     Default is <c>0</c>.
		/// </remarks>
		public int VerticalOffset
		{
			get { return (int)GetValue(VerticalOffsetProperty); }
			set { SetValue(VerticalOffsetProperty, value); }
		}

		/// <summary>
		///     If true, the drop location is based on wether the value is in the left or right part of an item (instead of before
		///     and after)
		///     This lets you easaly decide wether new items should be added insisde groups or between them
		/// </summary>
		public bool SupportGroupBy { get; set; }

		/// <summary>
		///     Called after the behavior is attached to an AssociatedObject.
		/// </summary>
		protected override void OnAttached()
		{
			// Nothing is hooked up in the designer.
			if (Helper.IsInDesignMode)
			{
				return;
			}

			// Without AllowDrop, WPF raises no drag or drop events on the control.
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
		///     Adds the item.
		/// </summary>
		/// <param name="itemsControl">The items control.</param>
		/// <param name="item">The item.</param>
		/// <param name="insertIndex">The insert index.</param>
		protected virtual void AddItem(ItemsControl itemsControl, object item, int insertIndex)
		{
			if (itemsControl == null)
			{
				return;
			}
			var itemsSourceList = itemsControl.ItemsSource as IList;
			if (itemsSourceList != null)
			{
				if (itemsSourceList.Contains(item))
				{
					// An item already in the list is removed before it is reinserted, so if it sat
					// before the target the target slides down by one. Example: in [A,B,C,D],
					// moving A to index 3 (before D) leaves [B,C,D] after removal, and inserting
					// at 2 gives [B,C,A,D].
					if (itemsSourceList.IndexOf(item) < insertIndex)
					{
						insertIndex--;
					}
					itemsSourceList.Remove(item);
				}
				else
				{
					var decorator = item as DecoratorBase;
					if (decorator != null)
					{
						decorator.RemoveDecorator(true);
					}
				}

				// GetInsertionIndex returns -1 for a drop on the middle band of an item. Nothing
				// is inserted then.
				if (insertIndex > -1)
				{
					itemsSourceList.Insert(insertIndex, item);
				}
			}
			else
			{
				if (itemsControl.Items.Contains(item))
				{
					if (itemsControl.Items.IndexOf(item) < insertIndex)
					{
						insertIndex--;
					}
					itemsControl.Items.Remove(item);
				}

				if (insertIndex > -1)
				{
					itemsControl.Items.Insert(insertIndex, item);
				}
			}
		}

		/// <summary>
		///     Gets a value that determines if the DRAG operation is allowed!
		/// </summary>
		/// <param name="itemsControl">The ItemsControl this DragDropBehavior is attached to.</param>
		/// <param name="item">The data object that is used for the drag/drop.</param>
		/// <returns>True if drag operation is allowed, false otherwise.</returns>
		protected virtual bool CanDrag(ItemsControl itemsControl, object item)
		{
			return ItemType == null || ItemType.IsInstanceOfType(item);
		}

		/// <summary>
		///     Gets a value that determines if the DROP operation is allowed!
		/// </summary>
		/// <param name="itemsControl">The ItemsControl this DragDropBehavior is attached to.</param>
		/// <param name="item">The data object that is used for the drag/drop.</param>
		/// <returns>True if drop operation is allowed, false otherwise.</returns>
		protected virtual bool CanDrop(ItemsControl itemsControl, object item)
		{
			return ItemType == null || ItemType.IsInstanceOfType(item);
		}

		/// <summary>
		///     Determines whether this instance can drop the specified items control.
		/// </summary>
		/// <param name="itemsControl">The items control.</param>
		/// <param name="e">The <see cref="System.Windows.DragEventArgs" /> instance containing the event data.</param>
		/// <returns>
		///     <c>true</c> if this instance can drop the specified items control; otherwise, <c>false</c>.
		/// </returns>
		protected bool CanDrop(ItemsControl itemsControl, DragEventArgs e)
		{
			object data = GetData(e);
			object dropOnElement = UIHelper.GetItemFromPointInItemsControl(itemsControl, e.GetPosition(itemsControl));
			DropPosition dropPosition = GetDropPosition(itemsControl, e);
			// A drop in the Group band never involves a decorator, either as the dragged data or
			// as the target.
			if (dropPosition == DropPosition.Group)
			{
				//allow single notes to be merged in an group - NOT decorators
				if (data is DecoratorBase || dropOnElement is DecoratorBase || data == dropOnElement)
				{
					return false;
				}
			}
			// A dragged group may use the Group band only when the target is also a group. Before
			// and After stay allowed.
			if (data is ElementGroup && !(dropOnElement is ElementGroup) && dropPosition == DropPosition.Group)
			{
				//forbid a group to be added to a group
				return false;
			}
			// A group cannot be dropped onto any of its own descendants. The walk stops at the
			// first match.
			if (data is ElementGroup)
			{
				//forbid drop for recursive situations
				var group = (ElementGroup)data;
				bool found = false;
				group.ForEachChildElement(element =>
				{
					if (element == dropOnElement)
					{
						found = true;
						return TreeNavigationResult.Stop;
					}
					return TreeNavigationResult.Continue;
				});
				//If the drop is attempted in one of the child elements => Not allowed
				if (found)
				{
					return false;
				}
			}
			// The type check comes last. With ItemType null, CanDrop(object) accepts anything,
			// including null data.
			return DataIsPresent(e) && CanDrop(itemsControl, data) && IsDropEnabled;
		}

		private bool DataIsPresent(DragEventArgs e)
		{
			// With ItemType null, any payload that has at least one format counts as present.
			if (ItemType == null)
			{
				return !e.Data.GetFormats().IsNullOrEmpty();
			}

			// Direct type check
			if (e.Data.GetDataPresent(ItemType))
			{
				return true;
			}

			// Texty formats, the CLR types works better, no dependency
			string format = e.Data.GetFormats().FirstOrDefault();
			if (string.IsNullOrEmpty(format))
			{
				return false;
			}

			// Marshal data
			object data = e.Data.GetData(format);
			return data != null && ItemType.IsInstanceOfType(data);
		}

		/// <summary>
		///     Releases the resources used by this instance.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		///     Releases unmanaged and - optionally - managed resources.
		/// </summary>
		/// <param name="disposing">
		///     <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only
		///     unmanaged resources.
		/// </param>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				DetachAdorners();
			}
		}

		/// <summary>
		/// This can be called repeatedly. Each adorner is disposed once and its field is nulled.
		/// </summary>
		private void DetachAdorners()
		{
			if (_dropAdorner != null)
			{
				_dropAdorner.Dispose();
				_dropAdorner = null;
			}
			if (_dragAdorner == null)
			{
				return;
			}
			_dragAdorner.Dispose();
			_dragAdorner = null;
		}

		private void DragStarted(ItemsControl itemsControl)
		{
			// When CanDrag refuses, _isMouseDown stays set, so every later mouse move retries
			// until the button is released.
			if (!CanDrag(itemsControl, _dragDropData))
			{
				return;
			}
			_isDragging = true;

			// Build drag data
			var data = ItemType != null ? new DataObject(ItemType, _dragDropData) : new DataObject(DefaultDataFormatString, _dragDropData);

			// Drag
			DragDropEffects de = DragDrop.DoDragDrop(itemsControl, data, DragDropEffects.Copy | DragDropEffects.Move);

			// Remove on MOVE
			if ((de & DragDropEffects.Move) != 0 && !_isMouseOverSource && CanRemoveItem)
			{
				RemoveItem(itemsControl, _dragDropData);
			}
			ResetState();
		}

		/// <summary>
		/// This returns null when nothing matches, instead of throwing.
		/// </summary>
		private object GetData(DragEventArgs e)
		{
			// Direct type check
			if (ItemType != null && e.Data.GetDataPresent(ItemType))
			{
				return e.Data.GetData(ItemType);
			}

			// System types are easy
			string format = e.Data.GetFormats().FirstOrDefault();
			if (string.IsNullOrEmpty(format))
			{
				return null;
			}

			// Marshal data
			object data = e.Data.GetData(format);
			if (data == null)
			{
				return null;
			}

			// Check type supportedness
			if (ItemType != null && !ItemType.IsInstanceOfType(data))
			{
				return null;
			}

			// Done
			return data;
		}

		// Find current position

		private int GetInsertionIndex(ItemsControl itemsControl, DragEventArgs e)
		{
			UIElement itemContainerFromPointInItemsControl = UIHelper.GetItemContainerFromPointInItemsControl(itemsControl,
																											  e.GetPosition(itemsControl));
			// Before maps to the container's index, After to index + 1, and Group to -1.
			if (itemContainerFromPointInItemsControl != null)
			{
				int index = itemsControl.ItemContainerGenerator.IndexFromContainer(itemContainerFromPointInItemsControl);
				DropPosition pos = GetDropPosition(itemsControl, e);
				if (pos == DropPosition.Before)
				{
					return index;
				}
				if (pos == DropPosition.After)
				{
					return index + 1;
				}
				return -1; //drop on the element - no reordering
			}
			return itemsControl.Items.Count;
		}

		private void HandleDragScrolling(FrameworkElement itemsControl, DragEventArgs e)
		{
			var position = UIHelper.GetRelativeVerticalMousePosition(itemsControl, e.GetPosition(itemsControl));

			// Scroll up or down
			if (position != UIHelper.RelativeVerticalMousePosition.Middle)
			{
				// Strange, normal sleep won't do
				if (_dragScrollWaitCounter == DragWaitCounterLimit)
				{
					_dragScrollWaitCounter = 0;

					ScrollViewer scrollViewer = UIHelper.GetVisualChild<ScrollViewer>(itemsControl);
					if (scrollViewer != null && scrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible)
					{
						// Scroll is reported only while the vertical scroll bar is visible.
						e.Effects = DragDropEffects.Scroll;

						double direction = position == UIHelper.RelativeVerticalMousePosition.Top ? -1 : 1;
						// The offset moves one unit per step. That is one item under logical
						// scrolling, otherwise one device-independent pixel.
						scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset + direction);
					}
				}
				else
				{
					_dragScrollWaitCounter++; // Count between evaluations
				}
			}
			else
			{
				// Normal drop effects
				e.Effects = (e.KeyStates & DragDropKeyStates.ControlKey) != 0 ? DragDropEffects.Copy : DragDropEffects.Move;
			}
		}

		private void InitializeDragAdorner(ItemsControl itemsControl, object dragData, Point startPosition)
		{
			// If template is not set, do not create an adorner
			if (DataTemplate == null)
			{
				return;
			}

			// There is at most one preview at a time. It is disposed on DragLeave, drop or Escape.
			if (_dragAdorner != null)
			{
				return;
			}

			var layer = AdornerLayer.GetAdornerLayer(itemsControl);
			if (layer == null)
			{
				return;
			}

			_dragAdorner = new DragAdorner(dragData, DataTemplate, itemsControl, layer, DragAdornerOpacity);

			// When no container exists for the item, the preview keeps its template size.
			var container = AssociatedObject.ItemContainerGenerator.ContainerFromItem(dragData) as FrameworkElement;

			if (container != null && IsDragAdornerSizeEqualAttachedObjSize)
			{
				_dragAdorner.Height = container.ActualHeight;
				_dragAdorner.Width = container.ActualWidth;
			}

			// When HorizontalDragMoveDisabledOverSource is set, X is pinned to HorizontalOffSet so
			// the preview only slides vertically.
			if (HorizontalDragMoveDisabledOverSource)
			{
				_dragAdorner.UpdatePosition(HorizontalOffSet, startPosition.Y + VerticalOffset);
			}
			else
			{
				_dragAdorner.UpdatePosition(startPosition.X + HorizontalOffSet, startPosition.Y + VerticalOffset);
			}
		}

		private void InitializeDropAdorner(ItemsControl itemsControl, DragEventArgs e)
		{
			if (_dropAdorner != null)
			{
				return;
			}

			// The marker also needs an adorner layer and a container under the pointer. If either
			// is missing on entry, UpdateDropAdorner has nothing to move until the next DragEnter.
			if (!IsDropEnabled)
			{
				return;
			}

			AdornerLayer layer = AdornerLayer.GetAdornerLayer(itemsControl);
			UIElement container = UIHelper.GetItemContainerFromPointInItemsControl(itemsControl, e.GetPosition(itemsControl));
			if (layer == null || container == null)
			{
				return;
			}

			// Get position
			DropPosition dropPosition = GetDropPosition(itemsControl, e);
			Console.WriteLine(dropPosition);
			// Create
			bool isHorizontal = DropIndication == Orientation.Horizontal;
			_dropAdorner = new DropAdorner(dropPosition, isHorizontal, container, layer, DropStroke);
		}

		private DropPosition GetDropPosition(ItemsControl itemsControl, DragEventArgs e)
		{
			var container = UIHelper.GetItemContainerFromPointInItemsControl(itemsControl, e.GetPosition(itemsControl)) as FrameworkElement;
			// Empty space with no container under the pointer counts as After. GetInsertionIndex
			// then appends at Items.Count.
			if (container == null)
			{
				return DropPosition.After;
			}
			Console.WriteLine(container);
			var position = e.GetPosition(container);
			if (DropIndication == Orientation.Horizontal)
			{
				double border = container.ActualWidth / 2;
				if (SupportGroupBy)
				{
					// This is the same banding as the vertical case, measured across the width.
					if (position.X > 0 && position.X < border - 10)
					{
						return DropPosition.Before;
					}
					if (position.X > border + 10 && position.X < container.ActualWidth)
					{
						return DropPosition.After;
					}
					return DropPosition.Group;
				}
				// Without SupportGroupBy the midline splits Before from After, and Group never
				// occurs.
				return position.X < border ? DropPosition.Before : DropPosition.After;
			}
			else
			{
				double border = container.ActualHeight / 2;
				if (SupportGroupBy)
				{
					// With SupportGroupBy, a band 10 units either side of the midline means Group.
					// Example: a container 40 high gives Before for Y in (0,10), After for Y in
					// (30,40), and Group for 10 to 30 and for the edges 0 and 40 themselves. A
					// container 20 high or less never yields Before or After.
					if (position.Y > 0 && position.Y < border - 10)
					{
						return DropPosition.Before;
					}
					if (position.Y > border + 10 && position.Y < container.ActualHeight)
					{
						return DropPosition.After;
					}
					return DropPosition.Group;
				}
				return position.Y < border ? DropPosition.Before : DropPosition.After;
			}
		}

		/// <summary>
		///     Determines whether the specified point p is over draggable child.
		/// </summary>
		/// <param name="itemsControl">The items control.</param>
		/// <param name="p">The point.</param>
		/// <returns><c>true</c> if [is point over draggable child] [the specified items control]; otherwise, <c>false</c>.</returns>
		protected bool IsPointOverDraggableChild(ItemsControl itemsControl, Point p)
		{
			var hitTestResult = itemsControl.InputHitTest(p) as DependencyObject;
			// A point that hits nothing counts as draggable.
			bool canDrag = hitTestResult == null || hitTestResult.IsLocatedInVisualParent<DependencyObject>(
																				 DraggableChilds, itemsControl);
			return canDrag;
		}

		/// <summary>
		///     Removes the item.
		/// </summary>
		/// <param name="itemsControl">The items control.</param>
		/// <param name="itemToRemove">The data.</param>
		protected virtual void RemoveItem(ItemsControl itemsControl, object itemToRemove)
		{
			if (itemsControl == null)
			{
				return;
			}
			if (itemToRemove == null)
			{
				return;
			}
			// Items.Remove is used only without an ItemsSource. When ItemsSource is set but is not
			// an IList, nothing is removed.
			if (itemsControl.ItemsSource != null)
			{
				var itemsSourceList = itemsControl.ItemsSource as IList;
				if (itemsSourceList != null)
				{
					itemsSourceList.Remove(itemToRemove);
				}
			}
			else
			{
				itemsControl.Items.Remove(itemToRemove);
			}
		}

		private void ResetState()
		{
			_isMouseDown = false;
			_isDragging = false;

			_dragDropData = null;

			// The counter goes back to the limit so the next drag scrolls on its first edge event.
			_dragScrollWaitCounter = DragWaitCounterLimit;
		}

		private void UpdateDragAdorner(Point currentPosition)
		{
			if (_dragAdorner == null)
			{
				return;
			}
			// The X pin applies only while over the source. Elsewhere the preview follows the
			// pointer.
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
			if (_dropAdorner == null)
			{
				return;
			}
			_dropAdorner.DropPosition = GetDropPosition(itemsControl, e);
			_dropAdorner.InvalidateVisual();
		}

		private void OnDragLeave(object sender, DragEventArgs e)
		{
			// Clearing this flag is what lets DragStarted remove a moved item that was dropped
			// elsewhere. The adorners disposed here are rebuilt on the next DragEnter.
			_isMouseOverSource = false;
			DetachAdorners();
			e.Handled = true;
		}

		private void OnMouseMove(object sender, MouseEventArgs e)
		{
			if (!_isMouseDown)
			{
				return;
			}

			var itemsControl = (ItemsControl)sender;
			Point currentPosition = e.GetPosition(itemsControl);

			bool startDrag;
			if (IsStartDragOnClick)
			{
				// With IsStartDragOnClick, distances are measured from the control's origin rather
				// than from the press point.
				startDrag = !_isDragging && Math.Abs(currentPosition.X) > SystemParameters.MinimumHorizontalDragDistance ||
				            Math.Abs(currentPosition.Y) > SystemParameters.MinimumVerticalDragDistance;
			}
			else
			{
				// The drag starts once movement from the press point exceeds the system minimum
				// drag distances.
				startDrag = !_isDragging &&
				            Math.Abs(currentPosition.X - _dragStartPosition.X) > SystemParameters.MinimumHorizontalDragDistance ||
				            Math.Abs(currentPosition.Y - _dragStartPosition.Y) > SystemParameters.MinimumVerticalDragDistance;
			}
			if (startDrag)
			{
				DragStarted(itemsControl);
			}
		}

		private void OnPreviewDragEnter(object sender, DragEventArgs e)
		{
			// UpdateDragAdorner and DragStarted read this flag.
			_isMouseOverSource = true;

			var originalSource = e.OriginalSource as FrameworkElement;
			var itemsControl = originalSource.FindVisualParent<ItemsControl>();
			itemsControl = itemsControl.FindVisualParent<ItemsControl>();
			if (itemsControl == null)
			{
				return;
			}
			if (DataIsPresent(e) && CanDrop(itemsControl, GetData(e)))
			{
				object data = GetData(e);
				InitializeDragAdorner(itemsControl, data, e.GetPosition(itemsControl));
				if (IsDropEnabled)
				{
					InitializeDropAdorner(itemsControl, e);
				}
				e.Handled = true;
			}
		}

		private void OnPreviewDragOver(object sender, DragEventArgs e)
		{
			var itemsControl = (ItemsControl)sender;
			if (DataIsPresent(e) && CanDrop(itemsControl, GetData(e)))
			{
				UpdateDragAdorner(e.GetPosition(itemsControl));
				if (IsDropEnabled)
				{
					UpdateDropAdorner(itemsControl, e);
					HandleDragScrolling(itemsControl, e);
				}
				e.Handled = true;
			}
		}

		private void OnPreviewDrop(object sender, DragEventArgs e)
		{
			var originalSource = (FrameworkElement)e.OriginalSource;
			var itemsControl = originalSource.FindVisualParent<ItemsControl>();
			itemsControl = itemsControl.FindVisualParent<ItemsControl>();
			if (itemsControl == null)
			{
				e.Effects = DragDropEffects.None;
				return;
			}

			DetachAdorners();
			e.Handled = true;

			if (CanDrop(itemsControl, e))
			{
				object data = GetData(e);

				bool isControl = (e.KeyStates & DragDropKeyStates.ControlKey) != 0;
				// Copy data in the case of dragging the element outside and back in the same container.
				if (isControl && itemsControl.Items != null && itemsControl.Items.Contains(data))
				{
					e.Effects = DragDropEffects.None;
					return;
				}
				e.Effects = isControl ? DragDropEffects.Copy : DragDropEffects.Move;

				DropPosition pos = GetDropPosition(itemsControl, e);

				object hovered = UIHelper.GetItemFromPointInItemsControl(itemsControl, e.GetPosition(itemsControl));
				if (pos == DropPosition.Group)
				{
					// When the target is already a group, the data is appended after its last
					// child.
					if (hovered is ElementGroup)
					{
						var elements = new[] { (ElementBase)data };
						var group = (ElementGroup)hovered;
						DocumentHelper.MoveElementsToGroup(elements, group, group.Children.Count);
						group.IsSelected = true;
						return;
					}
					// Both casts throw if hovered or data is not an ElementBase.
					var toGroup = new[] { (ElementBase)hovered, (ElementBase)data };
					var context = EditorContext.Current;
					// The new group goes under the shared logical parent when SingleOrNothing
					// yields an ElementGroup. Otherwise it goes under the document.
					ElementGroup root = toGroup.Select(x => x.LogicalParent).Distinct().SingleOrNothing() as ElementGroup
					                    ?? context.Document;
					ElementGroup newGroup = DocumentHelper.GroupElements(toGroup, root);
					string name = context.Designer.RootElement.GetNextElementName(Editor.Properties.Resources.GroupDisplayName);
					DisplayInfo.SetDisplayName(newGroup, name);
					newGroup.IsSelected = true;
					return;
				}
				int index = GetInsertionIndex(itemsControl, e);
				if (data is ElementBase)
				{
					var element = (ElementBase)data;
					// An element from the same parent is just reordered. One from elsewhere is
					// moved through DocumentHelper into the collection's group at the computed
					// index. That move is skipped when ItemsSource is not an ElementCollection or
					// the index is -1.
					if (element.LogicalParent == itemsControl.DataContext)
					{
						AddItem(itemsControl, data, index);
					}
					else
					{
						var elements = itemsControl.ItemsSource as ElementCollection;
						if (elements != null && index != -1)
						{
							DocumentHelper.MoveElementToGroup(element, elements.Group, index);
						}
					}
				}
				else
				{
					AddItem(itemsControl, data, index);
				}

				// You want code to refresh as binding would do when a button is pressed for example!
				if (FireCommandManagerInvalidateAfterDrop)
				{
					CommandManager.InvalidateRequerySuggested();
				}
			}
			else
			{
				e.Effects = DragDropEffects.None;
			}
		}

		private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (Helper.IsInDesignMode)
			{
				return;
			}

			if (!IsDragEnabled)
			{
				return;
			}

			var originalSource = e.OriginalSource as FrameworkElement;
			var itemsControl = originalSource.FindVisualParent<ItemsControl>();
			itemsControl = itemsControl.FindVisualParent<ItemsControl>();
			if (itemsControl == null)
			{
				return;
			}
			Point p = e.GetPosition(itemsControl);
			// With DraggableChilds set, the press must land inside one of the named children. A
			// null or empty list lets any point start a drag.
			if (!DraggableChilds.IsNullOrEmpty() && !IsPointOverDraggableChild(itemsControl, p))
			{
				return;
			}
			_dragDropData = DataSelector != null
								? DataSelector(itemsControl.GetItemFromPointInItemsControl(p))
								: itemsControl.GetItemFromPointInItemsControl(p);
			// With no item under the pointer, _isMouseDown stays false and OnMouseMove ignores
			// movement.
			if (_dragDropData == null)
			{
				return;
			}
			// e.Handled is not set, so the press still reaches the control.
			_isMouseDown = true;
			_dragStartPosition = new Point(p.X, p.Y);
		}

		private void OnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			// Releasing before the threshold is crossed discards the pending drag.
			ResetState();
		}

		private void OnPreviewQueryContinueDrag(object sender, QueryContinueDragEventArgs e)
		{
			if (!e.EscapePressed)
			{
				return;
			}

			// Cancel makes DoDragDrop return, and DragStarted then calls ResetState again, which
			// only reassigns fields.
			e.Action = DragAction.Cancel;
			ResetState();
			DetachAdorners();
			e.Handled = true;
		}

		#endregion //ListView Drag & Drop
	}
}
