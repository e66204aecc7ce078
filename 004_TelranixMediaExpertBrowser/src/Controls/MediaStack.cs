/*
 * Shows up to Count items of Elements as a fanned pile, each layer given its own rotation and
 * offset. RefreshStack does the work: it re-coerces the count properties, picks the items,
 * computes each layer's angle and offset and publishes the result as StackedElements. The change
 * callback of that property raises the VisibilityCount of each newly shown item and lowers it for
 * items no longer shown. A refresh runs on Loaded, on template application, when Elements is
 * replaced, and once per batch of changes to an observable Elements collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;

namespace Telranix.MediaExpert.Browser.Controls
{
    /// <summary>
    /// Pairs one ElementInstance with the rotation and offset at which it is drawn in the stack.
    /// </summary>
    public class StackedElement : DependencyObject
    {
        public static readonly DependencyProperty AngleProperty = DependencyProperty.Register("Angle", typeof(double), typeof(StackedElement), new UIPropertyMetadata(0d));
        public static readonly DependencyProperty ElementProperty = DependencyProperty.Register("Element", typeof(ElementInstance), typeof(StackedElement), new UIPropertyMetadata());
        public static readonly DependencyProperty OffsetProperty = DependencyProperty.Register("Offset", typeof(Point), typeof(StackedElement), new UIPropertyMetadata(new Point(0, 0)));
        public double Angle
        {
            get { return (double)GetValue(AngleProperty); }
            set { SetValue(AngleProperty, value); }
        }
        public ElementInstance Element
        {
            get { return (ElementInstance)GetValue(ElementProperty); }
            set { SetValue(ElementProperty, value); }
        }
        public Point Offset
        {
            get { return (Point)GetValue(OffsetProperty); }
            set { SetValue(OffsetProperty, value); }
        }
    }
    public class MediaStack : Control
    {
        public static readonly DependencyProperty AngleProperty = DependencyProperty.Register("Angle", typeof(double), typeof(MediaStack), new UIPropertyMetadata((double)-4));
        /// <summary>
        /// The default of 3 is clamped by OnCountCoercion to the number of Elements.
        /// </summary>
        public static readonly DependencyProperty CountProperty = DependencyProperty.Register("Count", typeof(int), typeof(MediaStack), new UIPropertyMetadata(3, null, OnCountCoercion));
        public static readonly DependencyProperty DropShadowOpacityProperty = DependencyProperty.Register("DropShadowOpacity", typeof(double), typeof(MediaStack), new UIPropertyMetadata(0.5));
        public static readonly DependencyProperty ElementsProperty = DependencyProperty.Register("Elements", typeof(IEnumerable<ElementInstance>), typeof(MediaStack), new UIPropertyMetadata(null, OnElementsChanged));
        public static readonly DependencyProperty ElementsCountProperty = DependencyProperty.Register("ElementsCount", typeof(int), typeof(MediaStack), new UIPropertyMetadata(0, null, OnElementsCountCoercion));

        /// <summary>
        /// True while a refresh is queued on the dispatcher; further collection changes are dropped
        /// until that refresh has run.
        /// </summary>
        private bool _selectionChangedProcessingIsDirty;
        public static readonly DependencyProperty IsCountLabelVisibleProperty = DependencyProperty.Register("IsCountLabelVisible", typeof(bool), typeof(MediaStack), new UIPropertyMetadata(true, null, OnIsCountLabelVisibleCoercion));
        public static readonly DependencyProperty OffsetProperty = DependencyProperty.Register("Offset", typeof(Point), typeof(MediaStack), new UIPropertyMetadata(new Point(0.2, 0.2)));
        public static readonly DependencyProperty StackedElementsProperty = DependencyProperty.Register("StackedElements", typeof(IEnumerable<StackedElement>), typeof(MediaStack), new UIPropertyMetadata(null, OnStackedElementsChanged));
        public static readonly DependencyProperty StartFromEndProperty = DependencyProperty.Register("StartFromEnd", typeof(bool), typeof(MediaStack), new UIPropertyMetadata(true));

        static MediaStack()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MediaStack), new FrameworkPropertyMetadata(typeof(MediaStack)));
        }

        public MediaStack()
        {
            // By Loaded the control is initialized, so this refresh applies the count clamps that
            // the coercions skip earlier on.
            Loaded += (o, args) =>
            {
                RefreshStack();
            };
        }
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            RefreshStack();
        }

        public double Angle
        {
            get { return (double)GetValue(AngleProperty); }
            set { SetValue(AngleProperty, value); }
        }
        public int Count
        {
            get { return (int)GetValue(CountProperty); }
            set { SetValue(CountProperty, value); }
        }

        private static object OnCountCoercion(DependencyObject d, object basevalue)
        {
            var c = (MediaStack)d;
            int count = (int)basevalue;

            // Before initialization the requested value passes through unchanged. Coercion always
            // starts again from the base value, so Count 3 with 2 elements gives 2, and gives 3
            // again after a third element arrives and RefreshStack runs.
            if (!c.IsInitialized) { return basevalue; }
            if (c.Elements == null) return 0;
            if (c.Elements.Count() < count)
            {
                return c.Elements.Count();
            }

            return basevalue;
        }
        public double DropShadowOpacity
        {
            get { return (double)GetValue(DropShadowOpacityProperty); }
            set { SetValue(DropShadowOpacityProperty, value); }
        }
        public IEnumerable<ElementInstance> Elements
        {
            get { return (IEnumerable<ElementInstance>)GetValue(ElementsProperty); }
            set { SetValue(ElementsProperty, value); }
        }

        private static void OnElementsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = (MediaStack)d;

            IEnumerable<ElementInstance> oldInstances = (IEnumerable<ElementInstance>)e.OldValue;
            IEnumerable<ElementInstance> newInstances = (IEnumerable<ElementInstance>)e.NewValue;

            // The handler moves from the old collection to the new one, so changes to a replaced
            // collection no longer trigger refreshes.
            if (oldInstances != null && oldInstances is INotifyCollectionChanged)
            {
                (oldInstances as INotifyCollectionChanged).CollectionChanged -= c.OnCollectionChangedHandler;
            }

            if (newInstances != null && newInstances is INotifyCollectionChanged)
            {
                (newInstances as INotifyCollectionChanged).CollectionChanged += c.OnCollectionChangedHandler;
            }

            c.RefreshStack();
        }
        public int ElementsCount
        {
            get { return (int)GetValue(ElementsCountProperty); }
            set { SetValue(ElementsCountProperty, value); }
        }
        private static object OnElementsCountCoercion(DependencyObject d, object basevalue)
        {
            var c = (MediaStack)d;
            // A bound value is kept as it is; otherwise any value that was set is replaced by the
            // real count, taken from IList.Count when possible and by enumerating otherwise.
            if (BindingOperations.IsDataBound(d, ElementsCountProperty)) { return basevalue; }
            if (c.Elements == null) return 0;
            if (c.Elements is System.Collections.IList) { return (c.Elements as System.Collections.IList).Count; }
            return c.Elements.Count();
        }
        public bool IsCountLabelVisible
        {
            get { return (bool)GetValue(IsCountLabelVisibleProperty); }
            set { SetValue(IsCountLabelVisibleProperty, value); }
        }
        private static object OnIsCountLabelVisibleCoercion(DependencyObject d, object basevalue)
        {
            var c = (MediaStack)d;
            if (!c.IsInitialized) { return basevalue; }
            // The count label is forced off when there are fewer than 2 elements, whatever value
            // was requested.
            if (c.Elements == null || c.ElementsCount < 2) return false;

            return basevalue;
        }
        public Point Offset
        {
            get { return (Point)GetValue(OffsetProperty); }
            set { SetValue(OffsetProperty, value); }
        }
        public IEnumerable<StackedElement> StackedElements
        {
            get { return (IEnumerable<StackedElement>)GetValue(StackedElementsProperty); }
            protected set { SetValue(StackedElementsProperty, value); }
        }
        private static void OnStackedElementsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IEnumerable<StackedElement> oldElements = (IEnumerable<StackedElement>)e.OldValue;
            IEnumerable<StackedElement> newElements = (IEnumerable<StackedElement>)e.NewValue;

            // (un)register update visibility count statements
            if (newElements != null)
            {
                // New elements are counted up before old ones are counted down, so an item shown
                // both before and after never drops below its ongoing count between the two loops.
                foreach (var se in newElements) { se.Element.VisibilityCount++; }
            }
            if (oldElements != null)
            {
                foreach (var se in oldElements) { se.Element.VisibilityCount--; }
            }
        }
        public bool StartFromEnd
        {
            get { return (bool)GetValue(StartFromEndProperty); }
            set { SetValue(StartFromEndProperty, value); }
        }

        public void RefreshStack()
        {
            List<StackedElement> stackedElements = new List<StackedElement>();

            // ElementsCount is coerced before IsCountLabelVisible because that coercion reads
            // ElementsCount.
            CoerceValue(ElementsCountProperty);
            CoerceValue(CountProperty);
            CoerceValue(IsCountLabelVisibleProperty);

            if (Elements != null)
            {
                IList<ElementInstance> instances;

                if (StartFromEnd)
                {
                    // StartFromEnd takes the last Count items with the last one first. For A,B,C,D
                    // and Count 3 this gives D,C,B.
                    instances = Elements.Reverse().Take(Count).ToList();
                }
                else
                {
                    instances = Elements.Take(Count).ToList();
                }

                for (int i = 0; i < instances.Count; i++)
                {
                    int currentIndex = i;

                    double angle = 0;
                    double offsetX = 0;
                    double offsetY = 0;

                    // The first picked item keeps angle and offset 0. Every other layer scales the
                    // base value by (i/1.5 - 1 + 1/i). With Angle -4 this gives -2.67 for i=1 and
                    // -3.33 for i=2; with an Offset of 0.2 it gives 0.133 and 0.167.
                    if (i != 0)
                    {
                        angle = i / 1.5 * Angle - Angle + Angle / i;
                        offsetX = i / 1.5 * Offset.X - Offset.X + Offset.X / i;
                        offsetY = i / 1.5 * Offset.Y - Offset.Y + Offset.Y / i;
                    }

                    stackedElements.Add(new StackedElement
                    {
                        Element = instances[currentIndex],
                        Angle = angle,
                        Offset = new Point(offsetX, offsetY),
                    });
                }

                // Reversed so that the first picked item, the unrotated one, ends last; D,C,B from
                // the example becomes B,C,D.
                stackedElements.Reverse();
            }

            // A new list is assigned even when Elements is null, so the old items' visibility
            // counts are still lowered through the change callback.
            StackedElements = stackedElements;
        }

        private void OnCollectionChangedHandler(object sender, NotifyCollectionChangedEventArgs args)
        {
            // Changes that arrive while a refresh is queued are dropped, because the queued
            // refresh reads the whole collection when it runs.
            if (_selectionChangedProcessingIsDirty) { return; }

            Action action = () =>
                                {
                                    RefreshStack();
                                    _selectionChangedProcessingIsDirty = false;
                                };

            _selectionChangedProcessingIsDirty = true;
            // Background priority lets a burst of collection changes finish before the single
            // refresh runs; the flag is cleared only after RefreshStack returns.
            Dispatcher.BeginInvoke(DispatcherPriority.Background, action);
        }
    }
}
