/*
 * Lays out the items of an ItemsControl as a virtualized grid of equal-size tiles that scrolls
 * vertically through IScrollInfo. When SelectGroupFunc is set, a header row (GroupElement) is
 * added before each run of consecutive items that map to the same key. Each measure pass works out
 * the column count from the width and rebuilds the group list when it is marked dirty.
 * MeasureCoreHelper then realizes containers from the scroll offset down to the viewport bottom,
 * plus the row just above and the row just below, and recycles the rest through the recycling
 * generator. Arrange places children in InternalChildren order: the leading
 * _previousHiddenChildCount children above the viewport, the trailing _extraChildCount children
 * below it, and the rest in rows between. Scrolling only changes _offset and invalidates measure,
 * while arrange refreshes viewport and extent, and OnPreviewKeyDown moves the owning ListBox's
 * selection across the same row layout.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Telranix.MediaExpert.Browser.Helpers;

namespace Telranix.MediaExpert.Browser.Controls
{
    public class VirtualizingTilePanel : VirtualizingPanel, IScrollInfo
    {
        /// <summary>
        /// Setting ChildHeight writes the value, clamped to at least 0, into ChildSize.Height.
        /// Reading it returns only the last value set here and does not follow later ChildSize
        /// changes.
        /// </summary>
        public static readonly DependencyProperty ChildHeightProperty = DependencyProperty.Register("ChildHeight", typeof(double), typeof(VirtualizingTilePanel),
            new UIPropertyMetadata(OnChildHeight));
        /// <summary>
        /// The size of every tile, 100 by 100 unless set. All row and column arithmetic divides by
        /// this size, and each item container is measured and arranged at exactly this size.
        /// </summary>
        public static readonly DependencyProperty ChildSizeProperty = DependencyProperty.Register("ChildSize", typeof(Size), typeof(VirtualizingTilePanel),
            new PropertyMetadata(new Size(100, 100), OnChildSizeChanged));
        public static readonly DependencyProperty ChildWidthProperty = DependencyProperty.Register("ChildWidth", typeof(double), typeof(VirtualizingTilePanel),
            new PropertyMetadata(OnChildWidth));
        public static readonly DependencyProperty GroupContainerStyleProperty = DependencyProperty.Register("GroupContainerStyle", typeof(Style), typeof(VirtualizingTilePanel),
            new UIPropertyMetadata(null));
        /// <summary>
        /// The header template. Its changes are pushed into the existing headers and clear the
        /// cached measuring instance so the header height is measured again.
        /// </summary>
        public static readonly DependencyProperty GroupTemplateProperty = DependencyProperty.Register("GroupTemplate",
            typeof(DataTemplate), typeof(VirtualizingTilePanel), new PropertyMetadata(OnGroupTemplateChanged));

        /// <summary>
        /// Top of the first visible item row relative to the viewport top, copied from
        /// MeasureCoreHelper.ArrangeY. It is positive when a header above that row is still partly
        /// in view.
        /// </summary>
        private double _arrangeY;
        /// <summary>
        /// Width from the previous measure pass. A change sets _shouldMeasureGroup so that headers
        /// are re-measured at the new width.
        /// </summary>
        private double _availableWidth;
        private int _childrenPerRow;
        private Size _childSize;
        private Size _extent;
        /// <summary>
        /// Count of trailing InternalChildren that form the row below the viewport, which
        /// ArrangeExtraRow lays out instead of the main loop.
        /// </summary>
        private int _extraChildCount;
        /// <summary>
        /// Performs one whole virtualization pass inside its constructor and is discarded
        /// afterwards; MeasureOverride keeps only ArrangeY and FirstGroupY. It walks the items and
        /// the InternalChildren together, keeping children that are still needed in place and
        /// inserting or removing the others so that the child order matches layout order.
        /// </summary>
        private struct MeasureCoreHelper
        {
            private readonly Size _availableSize;
            /// <summary>
            /// Index of the next item to realize, in ItemCollection order.
            /// </summary>
            private int _childIndex;
            private readonly UIElementCollection _children;
            private readonly IRecyclingItemContainerGenerator _generator;
            private int _groupIndex;
            private bool _isFirstGroup;
            /// <summary>
            /// Running Y of the next row relative to the viewport top. Generation stops once it
            /// reaches the available height.
            /// </summary>
            private double _offsetY;
            private readonly VirtualizingTilePanel _panel;
            /// <summary>
            /// Number of item containers generated in this pass. Because earlier containers were
            /// recycled first, it is also the generator position just after the last kept
            /// container.
            /// </summary>
            private int _realizedGenIndex;
            /// <summary>
            /// Slot in InternalChildren where the next header or container goes. Headers take slots
            /// too, so it runs ahead of _realizedGenIndex.
            /// </summary>
            private int _realizedIndex;

            internal MeasureCoreHelper(VirtualizingTilePanel panel, Size availableSize)
                : this()
            {
                _panel = panel;
                _availableSize = availableSize;
                _children = panel.InternalChildren;
                _generator = (IRecyclingItemContainerGenerator) panel.ItemContainerGenerator;
                _isFirstGroup = true;

                // Example without groups, with rows 100 high, 4 per row and offset 250: row 2
                // gives child 8, which sits at 200, so ArrangeY is -50 and the visible rows start
                // 50 above the top.
                _panel.CalculateStartingVisibleIndex(_panel._offset.Y, out _groupIndex, out _childIndex);
                ArrangeY = _panel.CalculateChildOffset(_childIndex) - _panel._offset.Y;

                // With groups, a positive ArrangeY means the header of the start group still
                // shows. Counting then starts from that header's top, and GenerateGroup adds the
                // header height back, so _offsetY reaches the first row at ArrangeY.
                if (_panel._groupElements.Count > 0)
                {
                    FirstGroupY = _panel.CalculateGroupOffset(_groupIndex) - _panel._offset.Y;
                    _offsetY = ArrangeY > 0 ? FirstGroupY : ArrangeY;
                }
                else
                {
                    FirstGroupY = 0;
                    _offsetY = ArrangeY;
                }

                // Every generate and clean step runs here, so the constructor alone updates the
                // panel's children and counters.
                MeasureItems();
            }

            internal double ArrangeY
            {
                get; private set;
            }

            /// <summary>
            /// Sizes the row just past the viewport. Without groups it is the rest of the items, up
            /// to one row. With groups it is the rest of the current group, unless that group is
            /// collapsed or used up: then it moves to the next group's start and returns 1 for that
            /// group's header only.
            /// </summary>
            private int CalculateExtraChildCount(out bool hasOnlyAGroup, out GroupElement group)
            {
                hasOnlyAGroup = false;
                group = null;

                if (_panel._groupElements.Count == 0)
                {
                    if (_panel._items.Count <= _childIndex)
                    {
                        return 0;
                    }

                    return Math.Min(_panel._items.Count - _childIndex, _panel._childrenPerRow);
                }

                if (_groupIndex >= _panel._groupElements.Count)
                {
                    return 0;
                }

                group = _panel._groupElements[_groupIndex];

                var lastChildIndex = group.ChildCount + group.StartChildIndex;
                if (!group.IsCollapsed && lastChildIndex > _childIndex)
                {
                    return Math.Min(lastChildIndex - _childIndex, _panel._childrenPerRow);
                }

                // Mutates _groupIndex and _childIndex so that GenerateExtraRow starts at the next
                // group's header. The main loop has already finished, so nothing else reads the
                // old values.
                _groupIndex++;
                if (_groupIndex >= _panel._groupElements.Count)
                {
                    return 0;
                }

                group = _panel._groupElements[_groupIndex];
                _childIndex = group.StartChildIndex;
                hasOnlyAGroup = true;

                return 1;
            }

            /// <summary>
            /// Finds the row just above the start row and rewinds _childIndex to its first item.
            /// This is the previous row of the same group, else a collapsed previous group's header
            /// alone, else the last row of the previous group. It returns how many children that
            /// row holds, or 0 at the very top.
            /// </summary>
            private int CalculatePreviousGroup(out bool haveOnlyAGroupHeader, out GroupElement group)
            {
                haveOnlyAGroupHeader = false;
                group = _panel._groupElements[_groupIndex];

                // Despite its name, this holds the row index of _childIndex within its group. A
                // value above 0 means the row above still belongs to the same group and is full.
                var childCount = group.IsCollapsed ? 0 : _panel.CalculateRowIndexFromChildIndex(_childIndex - group.StartChildIndex);
                if (childCount > 0)
                {
                    _childIndex = ((childCount - 1) * _panel._childrenPerRow) + group.StartChildIndex;

                    return _panel._childrenPerRow;
                }

                if (_groupIndex > 0)
                {
                    group = _panel._groupElements[_groupIndex - 1];

                    if (group.IsCollapsed)
                    {
                        _childIndex = group.StartChildIndex + group.ChildCount;
                        haveOnlyAGroupHeader = true;

                        return 1;
                    }

                    // Example: a previous group with 10 items and 4 per row has its last item in
                    // row 2, so the row starts at relative item 8 and holds 10 - 8 = 2 items.
                    childCount = _panel.CalculateRowIndexFromChildIndex(group.ChildCount - 1) * _panel._childrenPerRow;
                    _childIndex = group.StartChildIndex + childCount;

                    return group.ChildCount - childCount;
                }

                return 0;
            }

            /// <summary>
            /// Without groups: the row above starts at (row - 1) * columns and is always full. Row
            /// 0 has nothing above it, so 0 is returned and _childIndex stays put.
            /// </summary>
            private int CalculatePreviousRow()
            {
                var rowIndex = _panel.CalculateRowIndexFromChildIndex(_childIndex);
                if (rowIndex <= 0)
                {
                    return 0;
                }

                _childIndex = (rowIndex - 1) * _panel._childrenPerRow;

                return _panel._childrenPerRow;
            }

            /// <summary>
            /// Recycles every realized container before _childIndex and removes those children,
            /// together with any headers among them, from the front of InternalChildren. It runs
            /// after _childIndex has been moved back to the previous row, so that row is kept.
            /// </summary>
            private void CleanPreviousChildren()
            {
                var position = _generator.GeneratorPositionFromIndex(_childIndex);
                // Offset 0 means the item is realized at position.Index, so that many containers
                // come before it. Otherwise position.Index names the realized container just
                // before it, so one more is counted.
                var index = position.Offset == 0 ? position.Index : position.Index + 1;
                if (index <= 0)
                {
                    return;
                }

                var indexOffset = 0;
                int i;
                // i ends at the slot of the first container to keep, counting any headers before
                // it, so the removal below also drops those headers.
                for (i = 0; i < _children.Count; i++)
                {
                    if (_children[i] is GroupElement)
                    {
                        continue;
                    }

                    if (indexOffset == index)
                    {
                        break;
                    }

                    indexOffset++;
                }

                // Recycles positions index-1 down to 0, one at a time from the highest. Removing a
                // realized item shifts the positions that follow it, so going downward keeps each
                // remaining position valid.
                indexOffset--;
                for (; indexOffset > -1; indexOffset--)
                {
                    _generator.Recycle(new GeneratorPosition(indexOffset, 0), 1);
                }

                _panel.RemoveInternalChildRange(0, i);
            }

            /// <summary>
            /// Everything from _realizedIndex onward was not claimed during this pass. Its
            /// containers are recycled at the generator positions following the kept ones, again
            /// from the highest down, and then all these children are removed, headers included.
            /// </summary>
            private void CleanNextChildren()
            {
                var itemCount = _children.Count - _realizedIndex;
                if (itemCount <= 0)
                {
                    return;
                }

                var childrenCount = 0;
                for (var i = _realizedIndex; i < _children.Count; i++)
                {
                    if (!(_children[i] is GroupElement))
                    {
                        childrenCount++;
                    }
                }

                for (var i = childrenCount - 1; i > -1; i--)
                {
                    _generator.Recycle(new GeneratorPosition(_realizedGenIndex + i, 0), 1);
                }

                _panel.RemoveInternalChildRange(_realizedIndex, itemCount);
            }

            /// <summary>
            /// Realizes one extra row (or a single header) below the viewport and records its size
            /// in _extraChildCount. CleanNextChildren runs afterwards, so these children end up as
            /// the last ones in InternalChildren.
            /// </summary>
            private void GenerateExtraRow()
            {
                bool hasOnlyAGroup;
                GroupElement group;

                _panel._extraChildCount = CalculateExtraChildCount(out hasOnlyAGroup, out group);

                if (_panel._extraChildCount == 0)
                {
                    return;
                }

                if (hasOnlyAGroup)
                {
                    GenerateGroupHeader(group);
                }
                else
                {
                    var position = _generator.GeneratorPositionFromIndex(_childIndex);
                    using (_generator.StartAt(position, GeneratorDirection.Forward, true))
                    {
                        GenerateRow(group);
                    }
                }
            }

            /// <summary>
            /// Realizes one group: its header, then rows until the viewport is filled or the group
            /// ends. It returns false when the viewport is full, which stops MeasureItems. Without
            /// groups, the whole item list is treated as one unnamed group with no header.
            /// </summary>
            private bool GenerateGroup()
            {
                var generateEndIndex = _panel._items.Count;
                GroupElement group = null;

                if (_panel._groupElements.Count > 0)
                {
                    group = _panel._groupElements[_groupIndex];
                    GenerateGroupHeader(group);

                    // The first group's header adds height only when it shows above its first row
                    // (ArrangeY > 0). Otherwise it is pinned over the top of the viewport and
                    // takes no space, which matches ArrangeOverride.
                    if (_isFirstGroup)
                    {
                        if (ArrangeY > 0)
                        {
                            _offsetY += _panel._groupSize.Height;
                        }

                        _isFirstGroup = false;
                    }
                    else
                    {
                        _offsetY += _panel._groupSize.Height;
                    }
                    if (HasExceedViewport())
                    {
                        return false;
                    }

                    generateEndIndex = group.StartChildIndex + group.ChildCount;

                    // A collapsed group realizes only its header. Its items are skipped by moving
                    // _childIndex to the next group's start.
                    if (group.IsCollapsed)
                    {
                        _childIndex = generateEndIndex;

                        return true;
                    }
                }

                var position = _generator.GeneratorPositionFromIndex(_childIndex);
                // The third argument lets generation start on an already realized item, so that
                // containers kept from the previous pass are handed back instead of new ones being
                // made.
                using (_generator.StartAt(position, GeneratorDirection.Forward, true))
                {
                    while (_childIndex < generateEndIndex)
                    {
                        GenerateRow(group);

                        _offsetY += _panel._childSize.Height;
                        if (HasExceedViewport())
                        {
                            return false;
                        }
                    }
                }

                return true;
            }

            /// <summary>
            /// Puts the given header at slot _realizedIndex and advances past it. Stale headers at
            /// that slot with an equal or higher GroupIndex are removed. The wanted header is kept
            /// if it is already there, or else moved from a later slot, because an element can have
            /// only one visual parent.
            /// </summary>
            private void GenerateGroupHeader(GroupElement group)
            {
                while (true)
                {
                    var child = _realizedIndex < _children.Count ? _children[_realizedIndex] as GroupElement : null;

                    // A non-header child, or a header of an earlier group, ends the scan, and the
                    // wanted header is inserted in front of it.
                    if (child == null || group.GroupIndex > child.GroupIndex)
                    {
                        break;
                    }

                    if (group == child)
                    {
                        _realizedIndex++;

                        return;
                    }

                    _panel.RemoveInternalChildRange(_realizedIndex, 1);
                }

                var index = _children.IndexOf(group);
                if (index > _realizedIndex)
                {
                    _panel.RemoveInternalChildRange(index, 1);
                }

                _panel.InsertInternalChild(_realizedIndex, group);

                // Headers are measured only after the width changes. Otherwise they keep the size
                // from their earlier measure.
                if (_panel._shouldMeasureGroup)
                {
                    group.Measure(_panel._groupSize);
                }

                _realizedIndex++;
            }

            /// <summary>
            /// Realizes the row above the viewport so that it is ready when scrolling up, and
            /// stores its size in _previousHiddenChildCount. Those children end up first in
            /// InternalChildren, and ArrangePreviousRow places them above the top edge.
            /// </summary>
            private void GeneratePreviousRow()
            {
                GroupElement group = null;
                var haveOnlyAGroupHeader = false;

                _panel._previousHiddenChildCount = _panel._groupElements.Count == 0 ? CalculatePreviousRow()
                    : CalculatePreviousGroup(out haveOnlyAGroupHeader, out group);
                // Cleaning runs after the rewind and before generation, so that only containers
                // before the previous row are recycled and the previous row itself is generated
                // from slot 0.
                CleanPreviousChildren();

                if (_panel._previousHiddenChildCount == 0)
                {
                    return;
                }

                if (haveOnlyAGroupHeader)
                {
                    GenerateGroupHeader(group);
                }
                else
                {
                    var position = _generator.GeneratorPositionFromIndex(_childIndex);
                    using (_generator.StartAt(position, GeneratorDirection.Forward, true))
                    {
                        GenerateRow(group);
                    }
                }
            }

            /// <summary>
            /// Realizes up to one row at the current position. The count is capped by the remaining
            /// items and by the end of the current group, so a group's last row can be short.
            /// Example: 4 per row, with a group that ends 2 items after _childIndex, gives a row of
            /// 2.
            /// </summary>
            private void GenerateRow(GroupElement group)
            {
                var count = _panel._childrenPerRow;
                var itemsLeft = _panel._items.Count - _childIndex;

                if (itemsLeft < count)
                {
                    count = itemsLeft;
                }
                if (group != null)
                {
                    itemsLeft = (group.StartChildIndex + group.ChildCount) - _childIndex;
                    if (itemsLeft < count)
                    {
                        count = itemsLeft;
                    }
                }

                for (var i = 0; i < count; i++)
                {
                    bool isNewlyRealized;
                    var child = (UIElement) _generator.GenerateNext(out isNewlyRealized);

                    // A reused container that still has a parent is already in InternalChildren.
                    // Headers at the current slot are stale and are removed, and the container is
                    // measured again only when ChildSize has changed since the last pass.
                    if (!isNewlyRealized && VisualTreeHelper.GetParent(child) != null)
                    {
                        while (_children[_realizedIndex] is GroupElement)
                        {
                            _panel.RemoveInternalChildRange(_realizedIndex, 1);
                        }

                        if (_panel._isMeasureIsDirty)
                        {
                            child.Measure(_panel._childSize);
                        }
                    }
                    else
                    {
                        // New and recycled containers are inserted at the slot, prepared for their
                        // item and then measured at the tile size, in that order.
                        _panel.InsertInternalChild(_realizedIndex, child);
                        _generator.PrepareItemContainer(child);
                        child.Measure(_panel._childSize);
                    }

                    _realizedIndex++;
                    _realizedGenIndex++;
                    _childIndex++;
                }
            }

            /// <summary>
            /// Infinite available height never counts as exceeded, so every item is realized in
            /// that case.
            /// </summary>
            private bool HasExceedViewport()
            {
                return _offsetY >= _availableSize.Height;
            }

            /// <summary>
            /// Order of the pass: the row above the viewport, then each group from the start group
            /// on, then one extra row below, and finally removal of whatever is left.
            /// </summary>
            private void MeasureItems()
            {
                GeneratePreviousRow();
                // GenerateGroup is called after a pre-increment, so this decrement makes the first
                // iteration use the start group found by CalculateStartingVisibleIndex.
                _groupIndex--;

                while (_childIndex < _panel._items.Count)
                {
                    _groupIndex++;
                    if (!GenerateGroup())
                    {
                        break;
                    }
                }

                GenerateExtraRow();
                CleanNextChildren();
            }

            internal double FirstGroupY
            {
                get; private set;
            }
        }
        /// <summary>
        /// Top of the first realized header relative to the viewport top. A negative value means
        /// that header has scrolled partly above the viewport.
        /// </summary>
        private double _firstGroupY;
        /// <summary>
        /// A header created from the template only to read its DesiredSize. It is never added to
        /// the panel.
        /// </summary>
        private FrameworkElement _groupInstance;
        private Size _groupSize;
        private DataTemplate _groupTemplate;
        private bool _isGroupDirty;
        /// <summary>
        /// Set when ChildSize changes, so that containers reused in the next pass are measured
        /// again at the new size.
        /// </summary>
        private bool _isMeasureIsDirty;
        private ItemCollection _items;
        /// <summary>
        /// Headers in item order. Each one's GroupIndex equals its position here, as set by
        /// MapGroupElements.
        /// </summary>
        private readonly List<GroupElement> _groupElements;
        private Point _offset;
        /// <summary>
        /// Count of leading InternalChildren that form the row above the viewport.
        /// </summary>
        private int _previousHiddenChildCount;
        private Func<object, object> _selectGroupFunc;
        private bool _shouldMeasureGroup;
        /// <summary>
        /// Size from the last arrange. The next measure reads its height to find the start group.
        /// </summary>
        private Size _viewport;

        public VirtualizingTilePanel()
        {
            // Starts the cache with ChildSize's default. Later values arrive through
            // OnChildSizeChanged.
            _childSize = ChildSize;
            _groupElements = new List<GroupElement>();
        }

        public bool CanHorizontallyScroll
        {
            get; set;
        }

        public bool CanVerticallyScroll
        {
            get; set;
        }

        public double ChildHeight
        {
            get
            {
                return (double) GetValue(ChildHeightProperty);
            }
            set
            {
                SetValue(ChildHeightProperty, value);
            }
        }

        private static void OnChildHeight(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var panel = (VirtualizingTilePanel) o;

            var size = panel.ChildSize;
            size.Height = Math.Max(0, (double) e.NewValue);
            panel.ChildSize = size;
        }

        public Size ChildSize
        {
            get
            {
                return (Size) GetValue(ChildSizeProperty);
            }
            set
            {
                SetValue(ChildSizeProperty, value);
            }
        }

        /// <summary>
        /// Keeps _childSize in step with the property and flags reused containers for re-measuring.
        /// Equal sizes return early, so setting ChildWidth or ChildHeight to their current values
        /// causes no layout.
        /// </summary>
        private static void OnChildSizeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var oldValue = (Size) e.OldValue;
            var newValue = (Size) e.NewValue;

            if (oldValue == newValue)
            {
                return;
            }

            var panel = (VirtualizingTilePanel) o;

            panel._childSize = newValue;
            panel._isMeasureIsDirty = true;
            panel.InvalidateMeasure();

            // If there is an item selected then scroll to it to keep it in view
            var listBox = UIHelper.GetVisualParentOfType<ListBox>(panel);
            if(listBox != null)
                listBox.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
                            {
                                if (listBox.SelectedItem != null)
                                {
                                    listBox.ScrollIntoView(listBox.SelectedItem);
                                }
                            }));
        }

        public double ChildWidth
        {
            get
            {
                return (double) GetValue(ChildWidthProperty);
            }
            set
            {
                SetValue(ChildWidthProperty, value);
            }
        }

        private static void OnChildWidth(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var panel = (VirtualizingTilePanel) o;

            var size = panel.ChildSize;
            size.Width = Math.Max(0, (double) e.NewValue);
            panel.ChildSize = size;
        }

        /// <summary>
        /// Notifies the ScrollOwner only when the size actually changes.
        /// </summary>
        private Size Extent
        {
            get
            {
                return _extent;
            }
            set
            {
                if (_extent != value)
                {
                    _extent = value;
                    if (ScrollOwner != null)
                    {
                        ScrollOwner.InvalidateScrollInfo();
                    }
                }
            }
        }

        public double ExtentHeight
        {
            get
            {
                return Extent.Height;
            }
        }

        /// <summary>
        /// CalculateExtent sets only the height, so this stays 0.
        /// </summary>
        public double ExtentWidth
        {
            get
            {
                return Extent.Width;
            }
        }

        public Style GroupContainerStyle
        {
            get {
                return (Style) GetValue(GroupContainerStyleProperty);
            }
            set
            {
                SetValue(GroupContainerStyleProperty, value);
            }
        }

        public DataTemplate GroupTemplate
        {
            get
            {
                return (DataTemplate) GetValue(GroupTemplateProperty);
            }
            set
            {
                SetValue(GroupTemplateProperty, value);
            }
        }

        /// <summary>
        /// Values are compared by reference. Existing headers get the new template directly instead
        /// of being rebuilt.
        /// </summary>
        private static void OnGroupTemplateChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
            {
                return;
            }

            var newValue = (DataTemplate) e.NewValue;

            var panel = (VirtualizingTilePanel) o;
            panel._groupTemplate = newValue;
            panel._groupInstance = null;

            var i = panel._groupElements.Count - 1;
            for (; i > -1; i--)
            {
                panel._groupElements[i].ContentTemplate = newValue;
            }

            panel.InvalidateMeasure();
        }

        /// <summary>
        /// _offset.X is never assigned, and the horizontal IScrollInfo members below do nothing, so
        /// this stays 0.
        /// </summary>
        public double HorizontalOffset
        {
            get
            {
                return _offset.X;
            }
        }

        public ScrollViewer ScrollOwner
        {
            get; set;
        }

        /// <summary>
        /// Must be set on the dispatcher thread, since VerifyAccess throws otherwise. A new
        /// function marks the group list dirty, so the headers are rebuilt at the next measure.
        /// </summary>
        public Func<object, object> SelectGroupFunc
        {
            get
            {
                return _selectGroupFunc;
            }
            set
            {
                Dispatcher.VerifyAccess();

                if (_selectGroupFunc == value)
                {
                    return;
                }

                _selectGroupFunc = value;
                _isGroupDirty = true;
                InvalidateMeasure();
            }
        }

        public double VerticalOffset
        {
            get
            {
                return _offset.Y;
            }
        }

        public double ViewportHeight
        {
            get
            {
                return _viewport.Height;
            }
        }

        public double ViewportWidth
        {
            get
            {
                return _viewport.Width;
            }
        }

        /// <summary>
        /// Lays the trailing _extraChildCount children side by side at Y = finalSize.Height, just
        /// past the bottom of the arranged area. A header placed here gets the full width.
        /// </summary>
        private void ArrangeExtraRow(Size finalSize)
        {
            var children = InternalChildren;
            var offsetX = 0;
            
            for (var i = children.Count - _extraChildCount; i < children.Count; i++)
            {
                var child = children[i];
                var childSize = child is GroupElement ? new Size(finalSize.Width, _groupSize.Height) : _childSize;

                var rect = new Rect(childSize) { X = offsetX * _childSize.Width, Y = finalSize.Height };

                child.Arrange(rect);
                offsetX++;
            }
        }

        /// <summary>
        /// Runs UpdateScrollInfo first, then the row above, the visible children, and the row
        /// below. The main loop fills a row from left to right and closes it when the column count
        /// is reached or a header arrives.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            UpdateScrollInfo(finalSize);

            var children = Children;
            var isFirstGroup = true;
            var count = 0;
            // Starts from the first header's top when that header still shows (as in the
            // MeasureCoreHelper constructor), otherwise from the first row's top.
            double offsetY = _arrangeY > 0 ? _firstGroupY : _arrangeY;
            var countChild = children.Count - _extraChildCount;

            ArrangePreviousRow();

            for (var i = _previousHiddenChildCount; i < countChild; i++)
            {
                var child = children[i];
                var rect = new Rect();

                if (count >= _childrenPerRow)
                {
                    offsetY += _childSize.Height;
                    count = 0;
                }

                rect.Y = offsetY;

                if (child is GroupElement)
                {
                    rect.Width = finalSize.Width;
                    rect.Height = _groupSize.Height;

                    // A header that arrives during a partly filled row first closes that row, so
                    // the group's last short row still takes its full height.
                    if (count != 0)
                    {
                        offsetY += _childSize.Height;
                        count = 0;
                    }

                    rect.Y = offsetY;

                    // The first header is always placed at Y = 0, pinned at the top. It pushes its
                    // rows down only when _arrangeY > 0; otherwise the rows start above the top
                    // and the header covers them.
                    if (isFirstGroup)
                    {
                        isFirstGroup = false;
                        rect.Y = 0;
                        if (_arrangeY > 0)
                        {
                            offsetY += rect.Height;
                        }
                    }
                    else
                    {
                        offsetY += rect.Height;
                    }

                    child.Arrange(rect);
                }
                else
                {
                    rect.X = count * _childSize.Width;
                    rect.Size = _childSize;

                    child.Arrange(rect);
                    count++;
                }
            }

            ArrangeExtraRow(finalSize);

            return finalSize;
        }

        /// <summary>
        /// Places the row above the viewport one row height (or one header height) above Y = 0,
        /// with the columns taken from the loop index.
        /// </summary>
        private void ArrangePreviousRow()
        {
            var children = InternalChildren;
            for (var i = 0; i < _previousHiddenChildCount; i++)
            {
                Rect rect;
                var child = children[i];

                if (child is GroupElement)
                {
                    rect = new Rect(_groupSize) { Y = -_groupSize.Height };
                }
                else
                {
                    rect = new Rect(_childSize) { X = i * _childSize.Width, Y = -_childSize.Height };
                }

                child.Arrange(rect);
            }
        }

        /// <summary>
        /// Scrolls so that the item's row sits one header height below the viewport top.
        /// SetVerticalOffset clamps the value to the extent.
        /// </summary>
        protected override void BringIndexIntoView(int index)
        {
            var offsetY = CalculateChildOffset(index) - _groupSize.Height;
            SetVerticalOffset(offsetY);
        }

        /// <summary>
        /// Y of an item's row in content coordinates. With groups, it adds the header and row
        /// heights of every earlier group, then the item's own header and row. Example: groups of 5
        /// and 3 items, 4 per row, headers 30, rows 100: item 6 is at 30 + 200 + 30 + 0 = 260. An
        /// item in a collapsed group gets the bottom of its header.
        /// </summary>
        private double CalculateChildOffset(int childIndex)
        {
            if (_groupElements.Count == 0)
            {
                var rowIndex = CalculateRowIndexFromChildIndex(childIndex);
                return rowIndex * _childSize.Height;
            }

            var childOffsetY = 0.0;
            var groupCount = _groupElements.Count;
            for (var i = 0; i < groupCount; i++)
            {
                var group = _groupElements[i];
                childOffsetY += _groupSize.Height;

                if (group.StartChildIndex <= childIndex && group.StartChildIndex + group.ChildCount > childIndex)
                {
                    if (group.IsCollapsed)
                    {
                        break;
                    }

                    var rowIndex = Math.Max(0, CalculateRowIndexFromChildIndex(childIndex - group.StartChildIndex));
                    childOffsetY += rowIndex * _childSize.Height;

                    return childOffsetY;
                }

                if (!group.IsCollapsed)
                {
                    var rowCount = CalculateRowCountFromChildCount(group.ChildCount);
                    childOffsetY += rowCount * _childSize.Height;
                }
            }

            return childOffsetY;
        }

        /// <summary>
        /// Example: width 450 with tiles 100 wide gives 4 columns. Infinite width uses the current
        /// child count, and the result is never below 1, so later divisions by it are defined.
        /// </summary>
        private int CalculateChildrenPerRow(Size availableSize)
        {
            var count = double.IsPositiveInfinity(availableSize.Width) ? Children.Count
                : (int) Math.Floor(availableSize.Width / _childSize.Width);
            return Math.Max(1, count);
        }

        /// <summary>
        /// Height of all content: the last item's row offset plus one row. When the last group is
        /// collapsed, the offset already ends at that group's header, so no row is added. Example:
        /// 10 items, 4 per row, rows 100: 200 + 100 = 300.
        /// </summary>
        private Size CalculateExtent()
        {
            var extent = new Size();

            if (_items == null || _items.Count == 0)
            {
                return extent;
            }

            extent.Height = CalculateChildOffset(_items.Count - 1);
            if (_groupElements.Count == 0 || !_groupElements[_groupElements.Count - 1].IsCollapsed)
            {
                extent.Height += _childSize.Height;
            }

            return extent;
        }

        /// <summary>
        /// Top of a group's header: the sum of the header heights of all earlier groups, plus the
        /// row heights of those that are not collapsed.
        /// </summary>
        private double CalculateGroupOffset(int groupIndex)
        {
            var offsetY = 0.0;
            for (var i = 0; i < groupIndex; i++)
            {
                offsetY += _groupSize.Height;
                var group = _groupElements[i];

                if (!group.IsCollapsed)
                {
                    var rowCount = CalculateRowCountFromChildCount(group.ChildCount);
                    offsetY += rowCount * _childSize.Height;
                }
            }

            return offsetY;
        }

        /// <summary>
        /// The template instance is loaded once and kept until GroupTemplate changes. It is
        /// measured at the full available size, so the header height follows the width. Without a
        /// template, headers have zero size.
        /// </summary>
        private Size CalculateGroupSize(Size availableSize)
        {
            if (_groupInstance == null && _groupTemplate != null)
            {
                _groupInstance = _groupTemplate.LoadContent() as FrameworkElement;
            }

            if (_groupInstance != null)
            {
                _groupInstance.Measure(availableSize);

                return _groupInstance.DesiredSize;
            }

            return new Size();
        }

        /// <summary>
        /// Example: child 9 with 4 per row is in row 2, and 10 children need 3 rows (the ceiling in
        /// the next method).
        /// </summary>
        private int CalculateRowIndexFromChildIndex(int childIndex)
        {
            return (int) Math.Floor((double) childIndex / _childrenPerRow);
        }

        private int CalculateRowCountFromChildCount(int childCount)
        {
            return (int) Math.Ceiling((double) childCount / _childrenPerRow);
        }

        /// <summary>
        /// Finds the group and the first item of the row at offsetY. Example: headers 30, rows 100,
        /// 4 per row, and a first group of 5 items spanning 0 to 230: offset 150 gives row
        /// floor((150 - 30) / 100) = 1, so item 4. An offset inside a header clamps to the group's
        /// first item.
        /// </summary>
        private void CalculateStartingVisibleIndex(double offsetY, out int groupIndex, out int childIndex)
        {
            if (_groupElements.Count == 0)
            {
                var rowOffsetY = (int) Math.Floor(offsetY / _childSize.Height);
                childIndex = Math.Min(_items.Count - 1, _childrenPerRow * rowOffsetY);
                groupIndex = 0;
                return;
            }

            var groupOffsetY = 0.0;
            var groupCount = _groupElements.Count;

            for (var i = 0; i < groupCount; i++)
            {
                var group = _groupElements[i];
                var groupMaxOffset = groupOffsetY + _groupSize.Height;

                if (!group.IsCollapsed)
                {
                    var rowCount = CalculateRowCountFromChildCount(group.ChildCount);
                    groupMaxOffset += rowCount * _childSize.Height;
                }

                if (offsetY < groupMaxOffset && (offsetY + _viewport.Height) >= groupOffsetY)
                {
                    groupIndex = i;
                    childIndex = group.StartChildIndex;

                    if (group.IsCollapsed)
                    {
                        return;
                    }

                    var rowOffsetY = (int) Math.Floor((offsetY - groupOffsetY - _groupSize.Height) / _childSize.Height);
                    rowOffsetY = Math.Max(0, rowOffsetY);
                    childIndex = childIndex + Math.Min(group.ChildCount - 1, _childrenPerRow * rowOffsetY);

                    return;
                }

                groupOffsetY = groupMaxOffset;
            }

            // An offset past all groups falls back to the last group and the last item.
            groupIndex = groupCount - 1;
            childIndex = _items.Count - 1;
        }

        /// <summary>
        /// Reuses an old header whose Content is the same key object, so that the instance and its
        /// state carry over. Skipping headers already placed in the new list keeps one old header
        /// from serving two runs with the same key.
        /// </summary>
        private GroupElement CreateGroupElement(object group, GroupElement[] array)
        {
            for (var i = 0; i < array.Length; i++)
            {
                var g = array[i];

                if (g.Content != group || _groupElements.Contains(g))
                {
                    continue;
                }

                g.ChildCount = 0;
                return g;
            }

            return new GroupElement(this)
                {
                    Content = group, ContentTemplate = _groupTemplate, DataContext = group
                };
        }

        /// <summary>
        /// Walks up from the visual to the direct child of this panel that contains it. MakeVisible
        /// first checks IsAncestorOf, so the walk reaches this panel.
        /// </summary>
        private UIElement FindElementThatParentsVisual(DependencyObject visual)
        {
            var item = visual;
            while (visual != this && visual != null)
            {
                item = visual;
                visual = VisualTreeHelper.GetParent(visual);
            }

            return (UIElement) item;
        }

        /// <summary>
        /// Returns the element's slot in InternalChildren and the number of non-header children
        /// before it. That number is its generator position among realized containers. Both are -1
        /// when the element is not a child.
        /// </summary>
        private void FindRealizedIndex(UIElement element, out int realizedIndex, out int realizedChildIndex)
        {
            realizedChildIndex = 0;
            var children = InternalChildren;
            for (realizedIndex = 0; realizedIndex < children.Count; realizedIndex++)
            {
                var visual2 = children[realizedIndex];

                if (visual2 == element)
                {
                    return;
                }

                if (!(visual2 is GroupElement))
                {
                    realizedChildIndex++;
                }
            }

            realizedIndex = -1;
            realizedChildIndex = -1;
        }

        /// <summary>
        /// One line is a fixed 10 pixels. Horizontal line, page and wheel scrolling are not
        /// supported, so those members do nothing.
        /// </summary>
        public void LineDown()
        {
            SetVerticalOffset(VerticalOffset + 10);
        }

        public void LineLeft()
        {
        }

        public void LineRight()
        {
        }

        public void LineUp()
        {
            SetVerticalOffset(VerticalOffset - 10);
        }

        /// <summary>
        /// Scrolls by the least amount that brings the child holding the visual into view: up to
        /// its top if it is above the viewport, or down until its bottom meets the viewport bottom
        /// if it is below. The rectangle is returned unchanged either way.
        /// </summary>
        public Rect MakeVisible(Visual visual, Rect rectangle)
        {
            if (rectangle.IsEmpty || visual == null || visual == this || !IsAncestorOf(visual))
            {
                return Rect.Empty;
            }

            var element = FindElementThatParentsVisual(visual);
            int realizedIndex;
            int realizedChildIndex;

            FindRealizedIndex(element, out realizedIndex, out realizedChildIndex);
            if (realizedIndex == -1)
            {
                return rectangle;
            }

            double offsetY;
            double maxOffsetY;

            var group = element as GroupElement;
            if (group == null)
            {
                // The non-header count from FindRealizedIndex is a generator position with offset
                // 0, which maps back to the item index.
                var index = ItemContainerGenerator.IndexFromGeneratorPosition(new GeneratorPosition(realizedChildIndex, 0));
                offsetY = CalculateChildOffset(index) - _groupSize.Height;
                maxOffsetY = offsetY + _childSize.Height;
            }
            else
            {
                offsetY = CalculateGroupOffset(group.GroupIndex);
                maxOffsetY = offsetY + _groupSize.Height;
            }

            if (offsetY < _offset.Y)
            {
                SetVerticalOffset(offsetY);
            }
            else if (maxOffsetY > _offset.Y + _viewport.Height)
            {
                SetVerticalOffset(maxOffsetY - _viewport.Height);
            }

            return rectangle;
        }

        /// <summary>
        /// Rebuilds the headers from runs of consecutive items whose keys compare equal by
        /// reference. Example: keys A, A, B, A give three groups: A (start 0, count 2), B (2, 1)
        /// and A (3, 1). When grouping is off or there are no items, the list is empty and layout
        /// becomes a plain grid.
        /// </summary>
        protected void MapGroupElements()
        {
            _isGroupDirty = false;

            if (_selectGroupFunc == null || _items == null || _items.Count == 0)
            {
                _groupElements.Clear();
                return;
            }

            // Copy the elements
            var tempGroupElements = _groupElements.ToArray();
            _groupElements.Clear();

            object prevGroup = null;
            GroupElement group = null;
            var count = _items.Count;
            for (var i = 0; i < count; i++)
            {
                var item = _items[i];
                var g = _selectGroupFunc(item);

                // i == 0 forces a header for the first item even when its key is null, which
                // matches the initial prevGroup.
                if (g != prevGroup || i == 0)
                {
                    prevGroup = g;
                    group = CreateGroupElement(g, tempGroupElements);
                    group.GroupIndex = _groupElements.Count;
                    group.StartChildIndex = i;

                    _groupElements.Add(group);
                }

                group.ChildCount++;
            }
        }

        /// <summary>
        /// The order matters: items, columns and header size must all be current before groups are
        /// mapped and the helper computes offsets. The dirty flags are cleared only after the
        /// helper has used them.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            var owner = ItemsControl.GetItemsOwner(this);
            _items = owner == null ? null : owner.Items;
            _childrenPerRow = CalculateChildrenPerRow(availableSize);

            // Invalidate the group measurement when the width change, based only on width because it does not impact the height
            _groupSize = CalculateGroupSize(availableSize);
            if (_availableWidth != availableSize.Width)
            {
                _availableWidth = availableSize.Width;
                _shouldMeasureGroup = true;
            }

            if (_isGroupDirty)
            {
                MapGroupElements();
            }

            // Reset data members
            _arrangeY = 0;
            _extraChildCount = 0;
            _firstGroupY = 0;
            _previousHiddenChildCount = 0;

            // Measure children only if there are items
            if (_items != null && _items.Count > 0)
            {
                var helper = new MeasureCoreHelper(this, availableSize);
                _arrangeY = helper.ArrangeY;
                _firstGroupY = helper.FirstGroupY;
            }
            // Clear off our children when there are no items
            else if (Children.Count > 0)
            {
                RemoveInternalChildRange(0, Children.Count);
            }

            _shouldMeasureGroup = false;
            _isMeasureIsDirty = false;

            // Fills any finite space it is given. In an unbounded direction it reports a desired
            // size of zero.
            if (!double.IsInfinity(availableSize.Width) && !double.IsInfinity(availableSize.Height))
            {
                return availableSize;
            }

            return new Size();
        }

        public void MouseWheelDown()
        {
            // Handle if the ctrl key is down to handle the zoom
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                return;
            }

            // Each wheel notch scrolls 16 pixels per wheel line. For example, 3 lines give 48
            // pixels.
            SetVerticalOffset(VerticalOffset + (SystemParameters.WheelScrollLines * 16));
        }

        public void MouseWheelLeft()
        {
        }

        public void MouseWheelRight()
        {
        }

        public void MouseWheelUp()
        {
            // Handle if the ctrl key is down to handle the zoom
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                return;
            }

            SetVerticalOffset(VerticalOffset - (SystemParameters.WheelScrollLines * 16));
        }

        #region Key Navigation

        /// <summary>
        /// Calculates the number of rows based on the rendering columns and the number of groups
        /// </summary>
        private int GetRowCount()
        {
            // Counts each group's rows as the ceiling of its item count over the columns. It
            // ignores collapsed state and header rows, so this row numbering covers items only.
            var rowCount = 0;
            var groupCount = _groupElements.Count;
            var columnCount = Math.Max(1, _childrenPerRow);
            for (var i = 0; i < groupCount; i++)
            {
                var compiledGroup = _groupElements[i];
                var compiledGroupChildCount = compiledGroup.ChildCount;

                rowCount += (compiledGroupChildCount / columnCount);
                if (compiledGroupChildCount % columnCount != 0)
                    rowCount++;
            }

            return rowCount;
        }

        /// <summary>
        /// Calculates the starting index and the number of items in the row out of groups based on the line index
        /// </summary>
        /// <param name="line">The row index</param>
        /// <param name="start">The index of the first item in the row</param>
        /// <param name="number">The number of items in the row</param>
        private void GetRowInfo(int line, ref int start, ref int number)
        {
            // Maps a row number from the same numbering to its first item and item count. Example:
            // groups of 5 and 3 with 4 columns give rows (0, 4), (4, 1) and (5, 3). A row past the
            // end leaves start and number as they came in.
            if (line < 0) line = 0;

            var columnCount = Math.Max(1, _childrenPerRow);
            var groupCount = _groupElements.Count;
            var currentRow = 0;

            for (var i = 0; i < groupCount; i++)
            {
                var compiledGroup = _groupElements[i];
                var compiledGroupChildCount = compiledGroup.ChildCount;
                var numberOfRows = (compiledGroupChildCount / columnCount);

                if (compiledGroupChildCount % columnCount != 0)
                    numberOfRows++;

                if (line >= currentRow && line < currentRow + numberOfRows)
                {
                    start = compiledGroup.StartChildIndex + (columnCount * (line - currentRow));

                    // If the line is at the last line
                    if (line - currentRow == numberOfRows - 1)
                    {
                        // get the total number of child items until last row
                        number = Math.Max(0, numberOfRows - 1);

                        // get the remainder from the last row
                        number = compiledGroupChildCount - (number * columnCount);
                    }
                    else
                        number = columnCount;

                    break;
                }

                currentRow += numberOfRows;
            }
        }

        /// <summary>
        /// Returns the row that index is in
        /// </summary>
        private int GetRowIndexFromChildIndex(int index)
        {
            // Example with the same groups: item 6 is the 2nd item of the group starting at 5, so
            // it lands in row 2 + ceil(2 / 4) - 1 = 2. An index in no group gives the last row.
            var columnCount = Math.Max(1, _childrenPerRow);
            var groupCount = _groupElements.Count;
            var currentRow = 0;

            for (var i = 0; i < groupCount; i++)
            {
                var compiledGroup = _groupElements[i];

                if (index >= compiledGroup.StartChildIndex && index < compiledGroup.StartChildIndex + compiledGroup.ChildCount)
                {
                    var relativeIndex = (index - compiledGroup.StartChildIndex) + 1;
                    var numberOfArrayIndexInThisRow = (relativeIndex / columnCount);

                    if (relativeIndex % columnCount != 0)
                        numberOfArrayIndexInThisRow++;

                    return currentRow + numberOfArrayIndexInThisRow - 1;
                }

                var compiledGroupChildCount = compiledGroup.ChildCount;
                var numberOfRows = (compiledGroupChildCount / columnCount);

                if (compiledGroupChildCount % columnCount != 0)
                    numberOfRows++;

                currentRow += numberOfRows;
            }

            return currentRow - 1;
        }

        /// <summary>
        /// Handles arrow, Home and End keys, and Ctrl+A, for the ListBox returned by
        /// UIHelper.GetVisualParentOfType. Other Ctrl combinations go straight to the base.
        /// Navigation starts from the ListBox's last action item and sets e.Handled once it has
        /// moved the selection.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Despite its name, this flag is set only for Ctrl+A.
            var controlOrShiftDown = false;

            // Process Ctrl+A command to select all item using shortcut key
            if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)))
            {
                if (Keyboard.IsKeyDown(Key.A))
                {
                    controlOrShiftDown = true;
                    e.Handled = true;
                }
                else
                {
                    base.OnPreviewKeyDown(e);
                    return;
                }
            }

            // Get the listbox that owns the control and handles the selection based on the keydown events
            var listBoxParent = UIHelper.GetVisualParentOfType<ListBox>(this);
            if (listBoxParent != null)
            {
                // Gets the lastitemaction using reflection because it's a readonly property that can't be accessed directly
                var lstActionProp = typeof (ListBox).GetProperty("LastActionItem",
                                                                 System.Reflection.BindingFlags.NonPublic |
                                                                 System.Reflection.BindingFlags.Instance);
                if (lstActionProp != null)
                {
                    var lastActionItem = lstActionProp.GetValue(listBoxParent, null) as ListBoxItem;
                    if (lastActionItem != null)
                    {
                        var o = lastActionItem.DataContext;

                        // Let the base handle the key if there isn't any action item yet
                        if (o == null)
                        {
                            base.OnPreviewKeyDown(e);
                            return;
                        }

                        // Process Ctrl+A Command where we need to select all elements, so we supply the command belonging to the group
                        if (controlOrShiftDown)
                        {
                            var mediaItem = o as MediaItem;
                            if ((mediaItem != null) && mediaItem.Group != null)
                            {
                                mediaItem.Group.SelectGroupCommand.Execute(null);
                                return;
                            }
                        }
                        else
                        {
                            // Process Key navigation
                            var index = listBoxParent.Items.IndexOf(o);

                            // Left and Right are not clamped. Moving past either end leaves the
                            // range check below, which then only focuses the ListBox.
                            switch (e.Key)
                            {
                                case Key.Left: // Go to the left item
                                    index--;
                                    break;

                                case Key.Right: // Go to the right items
                                    index++;
                                    break;

                                case Key.Up: // Go to the item above (same column/above row)
                                    if (_groupElements.Count == 0)
                                    {
                                        index = Math.Max(0, index - Math.Max(1, _childrenPerRow));
                                        break;
                                    }
                                    // Rows of collapsed groups are counted too, so Up or Down can
                                    // land inside a collapsed group, which the code below expands.
                                    var currentRow = GetRowIndexFromChildIndex(index);
                                    var availableRows = GetRowCount();

                                    // If current row is more than 1 (and therefore available rows is more than 1
                                    if (availableRows > 1 && currentRow > 0)
                                    {
                                        var currentStart = 0;
                                        var currentNumber = 0;
                                        var prevStart = 0;
                                        var prevNumber = 0;
                                        GetRowInfo(currentRow, ref currentStart, ref currentNumber);
                                        GetRowInfo(currentRow - 1, ref prevStart, ref prevNumber);
                                        // Keeps the same column in the previous row when that row
                                        // is long enough, otherwise takes its last item. Example:
                                        // item 6 (row 2, column 1) going up to row 1 (start 4,
                                        // count 1) lands on item 4.
                                        if (prevNumber > (index - currentStart))
                                            index = prevStart + (index - currentStart);
                                        else
                                            index = prevStart + Math.Max(0, prevNumber - 1);
                                    }
                                    else
                                        index = 0;

                                    index = Math.Max(0, index);
                                    break;

                                case Key.Down: // Go to the item below (same column/below row)
                                    if (_groupElements.Count == 0)
                                    {
                                        index = Math.Min(listBoxParent.Items.Count - 1, index + Math.Max(1, _childrenPerRow));
                                        break;
                                    }
                                    // Works like Up, but moving from the last row goes to the last
                                    // item.
                                    var currentRow2 = GetRowIndexFromChildIndex(index);
                                    var availableRows2 = GetRowCount();

                                    // If current row is more than 1 (and therefore available rows is more than 1
                                    if (availableRows2 > 1 && currentRow2 < availableRows2 - 1)
                                    {
                                        var currentStart = 0;
                                        var currentNumber = 0;
                                        var nextStart = 0;
                                        var nextNumber = 0;
                                        GetRowInfo(currentRow2, ref currentStart, ref currentNumber);
                                        GetRowInfo(currentRow2 + 1, ref nextStart, ref nextNumber);

                                        if (nextNumber > (index - currentStart))
                                            index = nextStart + (index - currentStart);
                                        else
                                            index = nextStart + Math.Max(0, nextNumber - 1);
                                    }
                                    else
                                        index = Math.Max(0, listBoxParent.Items.Count - 1);

                                    index = Math.Max(0, Math.Min(listBoxParent.Items.Count - 1, index));
                                    break;

                                case Key.Home: // Select first item
                                    index = 0;
                                    break;

                                case Key.End: // Select last item
                                    index = Math.Max(0, listBoxParent.Items.Count - 1);
                                    break;

                                default:
                                    base.OnPreviewKeyDown(e);
                                    return;
                            }

                            // Only move when the index is between 0 and Total count
                            if (index >= 0 && index < listBoxParent.Items.Count)
                            {
                                // Only MediaItem entries are navigated to. Any other item type
                                // falls through to the base handler.
                                var newItem = listBoxParent.Items.GetItemAt(index) as MediaItem;
                                if (newItem != null)
                                {
                                    // Expand collapsed groups
                                    if (newItem.Group != null && newItem.Group.IsCollapsed)
                                    {
                                        // Expanding the group and forcing a layout pass realizes
                                        // the target before its container is looked up.
                                        newItem.Group.IsCollapsed = false;
                                        BringIndexIntoView(index);
                                        UpdateLayout();
                                    }

                                    // Find index
                                    var listBoxItem = listBoxParent.ItemContainerGenerator.ContainerFromItem(newItem) as ListBoxItem;
                                    // A target outside the realized range has no container yet, so
                                    // the panel scrolls to it and forces a layout to realize it.
                                    if (listBoxItem == null)
                                    {
                                        BringIndexIntoView(index);
                                        UpdateLayout();
                                        listBoxItem = listBoxParent.ItemContainerGenerator.ContainerFromItem(newItem) as ListBoxItem;
                                    }

                                    // If shift is down then select it, otherwise just go to it to focus it and change it's selection
                                    if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                                    {
                                        // Shift extends the selection from SelectedIndex to the
                                        // target through each item's ElementInstance, without
                                        // clearing items selected outside that range.
                                        if (listBoxParent.SelectedIndex >= 0)
                                        {
                                            var startSelect = Math.Min(listBoxParent.SelectedIndex, index);
                                            var endSelect = Math.Max(listBoxParent.SelectedIndex, index);

                                            for (var i = startSelect; i <= endSelect; i++)
                                            {
                                                var itemToSelect = listBoxParent.Items.GetItemAt(i) as MediaItem;
                                                if (itemToSelect != null && itemToSelect.ElementInstance != null)
                                                    itemToSelect.ElementInstance.IsSelected = true;
                                            }
                                        }
                                        else if (listBoxItem != null)
                                            listBoxItem.IsSelected = true;
                                    }
                                    else
                                        listBoxParent.SelectedIndex = index;

                                    // Refetch item if it was null
                                    if (listBoxItem == null)
                                    {
                                        newItem = listBoxParent.Items.GetItemAt(index) as MediaItem;
                                        if (newItem != null)
                                            listBoxItem = listBoxParent.ItemContainerGenerator.ContainerFromItem(newItem) as ListBoxItem;
                                    }

                                    if (listBoxItem != null)
                                        listBoxItem.Focus();

                                    e.Handled = true;
                                    return;
                                }
                            }
                            else
                            {
                                listBoxParent.Focus();
                            }
                        }
                    }
                }
            }
            base.OnPreviewKeyDown(e);
        }

        #endregion Key Navigation

        /// <summary>
        /// Removes the children of moved, removed or replaced items right away, then marks the
        /// groups dirty so that the next measure maps them again. Add and Reset only mark the
        /// groups dirty here.
        /// </summary>
        protected override void OnItemsChanged(object sender, ItemsChangedEventArgs args)
        {
            base.OnItemsChanged(sender, args);

            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Move:
                    RemoveChildRange(args.OldPosition, args.ItemUICount);
                    break;

                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Replace:
                    RemoveChildRange(args.Position, args.ItemUICount);
                    break;
            }

            var owner = ItemsControl.GetItemsOwner(this);
            _items = owner == null ? null : owner.Items;
            _isGroupDirty = true;
        }

        /// <summary>
        /// A page is one viewport height.
        /// </summary>
        public void PageDown()
        {
            SetVerticalOffset(VerticalOffset + _viewport.Height);
        }

        public void PageLeft()
        {
        }

        public void PageRight()
        {
        }

        public void PageUp()
        {
            SetVerticalOffset(VerticalOffset - _viewport.Height);
        }

        /// <summary>
        /// Maps a generator position range, which counts only item containers, onto
        /// InternalChildren slots and removes everything in between, headers included. Example:
        /// with children [H0, c0, c1, H1, c2, c3], index 1 and count 2 removes c1, H1 and c2.
        /// </summary>
        private void RemoveChildRange(GeneratorPosition position, int itemCount)
        {
            if (itemCount == 0)
            {
                return;
            }

            var children = InternalChildren;
            var index = position.Index;
            var startIndex = 0;
            var realizedIndex = 0;
            var endIndex = -1;
            int i;

            for (i = 0; i < children.Count; i++)
            {
                if (children[i] is GroupElement)
                {
                    continue;
                }

                if (realizedIndex == index)
                {
                    startIndex = i;
                }

                if (realizedIndex >= (index + itemCount))
                {
                    endIndex = i;
                    break;
                }

                realizedIndex++;
            }

            if (endIndex == -1)
            {
                endIndex = children.Count;
            }

            var count = endIndex - startIndex;
            if (count > 0)
            {
                RemoveInternalChildRange(startIndex, count);
            }
        }

        /// <summary>
        /// Keeps the selection across a refresh of the items view: the selected items are copied
        /// first, and each is then selected again through its ElementInstance. Nothing happens, not
        /// even the refresh, when no ListBox is found.
        /// </summary>
        internal void RefreshItems()
        {
            if (_items != null)
            {
                var listBox = UIHelper.GetVisualParentOfType<ListBox>(this);

                if (listBox != null)
                {
                    var selectedContainer = listBox.SelectedItems;
                    var selectedItems = new MediaItem[selectedContainer.Count];
                    selectedContainer.CopyTo(selectedItems, 0);

                    _items.Refresh();

                    for (var i = 0; i < selectedItems.Length; i++)
                    {
                        selectedItems[i].ElementInstance.IsSelected = true;
                    }
                }
            }
        }

        /// <summary>
        /// When the first realized header has scrolled partly above the top and it is the group
        /// being collapsed, the offset moves up so that the header's top meets the viewport top.
        /// Example: offset 400 and _firstGroupY -50 give 350. CalculateGroupOffset sums only
        /// earlier groups, so the collapsed group's own state does not change the comparison.
        /// </summary>
        public void OnGroupCollapsed(int groupIndex)
        {
            if (_firstGroupY < 0)
            {
                var groupOffset = CalculateGroupOffset(groupIndex);
                if (_offset.Y + _firstGroupY == groupOffset)
                {
                    _offset.Y += _firstGroupY;
                }
            }
        }

        public void SetHorizontalOffset(double offset)
        {
        }

        /// <summary>
        /// Clamps the offset to the range from 0 to the extent minus the viewport, and to 0 when
        /// everything fits. Example: extent 300 and viewport 200 turn 150 into 100. Only a real
        /// change notifies the ScrollOwner and triggers a new measure.
        /// </summary>
        public void SetVerticalOffset(double offset)
        {
            if (offset < 0 || _viewport.Height >= Extent.Height)
            {
                offset = 0;
            }
            else if ((offset + _viewport.Height) >= Extent.Height)
            {
                offset = Extent.Height - _viewport.Height;
            }

            if (_offset.Y != offset)
            {
                _offset.Y = offset;

                if (ScrollOwner != null)
                {
                    ScrollOwner.InvalidateScrollInfo();
                }

                InvalidateMeasure();
            }
        }

        /// <summary>
        /// Called from arrange with the final size, which becomes the viewport. The extent is
        /// recalculated from the current groups and tile size.
        /// </summary>
        private void UpdateScrollInfo(Size availableSize)
        {
            if (availableSize != _viewport)
            {
                _viewport = availableSize;

                if (ScrollOwner != null)
                {
                    ScrollOwner.InvalidateScrollInfo();
                }
            }

            var extent = CalculateExtent();
            if (Extent == extent)
            {
                return;
            }

            Extent = extent;
            // When the content shrinks below the current view, the offset is pulled back so that
            // the viewport ends at the content's end, but it never goes below 0.
            if (extent.Height < _offset.Y + _viewport.Height)
            {
                _offset.Y = Math.Max(0, extent.Height - _viewport.Height);
            }

            if (ScrollOwner != null)
            {
                ScrollOwner.InvalidateScrollInfo();
            }
        }
    }
}
