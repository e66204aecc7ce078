/*
 * Keeps an ordered, freezable list of PropertyBinding items in which each DependencyProperty
 * (taken from the item's PropertyEntry) appears at most once: adding a binding for a property
 * already present replaces the existing item in place. Every mutation is wrapped in the Freezable
 * WritePreamble/WritePostscript pair, so a frozen set rejects changes, and listeners get a
 * CollectionChanged notification afterwards. Items are only added by Add, removed by
 * Remove/RemoveAt/Clear; inserting at a position and assigning through the indexer throw
 * NotSupportedException. ISupportInitialize support lets EndInit finish initialization of every
 * contained binding, and later additions to an initialized set are initialized on the way in. The
 * four Freezable copy paths all go through one helper that copies each item with the matching
 * operation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading;
using System.Windows;

namespace Telranix.MediaExpert.Editor.PropertySystem
{
    /// <summary>
    /// Implements both the generic and non-generic list interfaces so it can be used from XAML and
    /// data binding; the non-generic members forward to the typed ones.
    /// </summary>
    public sealed class PropertyBindingSet : Freezable, ISupportInitialize, IList<PropertyBinding>, IList, INotifyCollectionChanged
    {
        /// <summary>
        /// Backing store; replaced wholesale when this instance is filled as a copy of another set.
        /// </summary>
        private List<PropertyBinding> _collection;

        /// <summary>
        /// Delegate list behind the internal Clearing event, raised by Clear before any item is
        /// removed.
        /// </summary>
        private EventHandler _clearing;

        private NotifyCollectionChangedEventHandler _collectionChanged;

        public PropertyBindingSet()
        {
            _collection = new List<PropertyBinding>();
        }

        /// <summary>
        /// Adds or replaces by DependencyProperty. Example: with bindings for properties A and B at
        /// indexes 0 and 1, adding a new binding for B finds index 1 in the backward scan,
        /// overwrites that slot and raises Replace at index 1; adding a binding for C finds
        /// nothing, appends at index 2 and raises Add at index 2.
        /// </summary>
        public void Add(PropertyBinding value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            // Once the set itself is initialized, an item arriving uninitialized has EndInit
            // called here, because the set's own EndInit can no longer run.
            if (!value.IsInitialized && IsInitialized)
            {
                value.EndInit();
            }
            // Throws if the set is frozen or accessed from the wrong thread, before anything is
            // touched.
            WritePreamble();
            // Hooks the new item into this Freezable (inheritance context and change propagation)
            // before it becomes visible in the list.
            OnFreezablePropertyChanged(null, value);
            int index;
            var dependencyProperty = value.PropertyEntry.DependencyProperty;
            // Scans from the end; -1 after the loop means no item binds the same
            // DependencyProperty.
            for (index = _collection.Count - 1; index > -1; --index)
            {
                if (_collection[index].PropertyEntry.DependencyProperty == dependencyProperty)
                {
                    break;
                }
            }
            NotifyCollectionChangedEventArgs args;
            if (index == -1)
            {
                index = _collection.Count;
                _collection.Add(value);
                args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, value, index);
            }
            else
            {
                var oldItem = _collection[index];
                _collection[index] = value;
                args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, value, oldItem,
                    index);
            }
            // Raises the Freezable Changed notification; the collection event is raised after it.
            WritePostscript();
            OnCollectionChanged(args);
        }

        /// <summary>
        /// Binds the entry's own DependencyProperty as the target property.
        /// </summary>
        public void Add(PropertyEntry propertyEntry)
        {
            if (propertyEntry == null)
            {
                throw new ArgumentNullException("propertyEntry");
            }
            Add(new PropertyBinding
            {
                PropertyEntry = propertyEntry,
                TargetProperty = propertyEntry.DependencyProperty
            });
        }

        public void Add(PropertyEntry propertyEntry, DependencyProperty targetProperty)
        {
            if (propertyEntry == null)
            {
                throw new ArgumentNullException("propertyEntry");
            }
            if (targetProperty == null)
            {
                throw new ArgumentNullException("targetProperty");
            }
            Add(new PropertyBinding
            {
                PropertyEntry = propertyEntry,
                TargetProperty = targetProperty
            });
        }

        /// <summary>
        /// Looks up the PropertyEntry registered for the property and binds the property to itself;
        /// throws ArgumentException when no entry exists.
        /// </summary>
        public void Add(DependencyProperty property)
        {
            if (property == null)
            {
                throw new ArgumentNullException("property");
            }
            var propertyEntry = PropertyEntry.FromProperty(property);
            if (propertyEntry == null)
            {
                throw new ArgumentException("PropertyEntry not found for property '" + property + "'.", "property");
            }
            Add(new PropertyBinding
            {
                PropertyEntry = propertyEntry,
                TargetProperty = property
            });
        }

        int IList.Add(object value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            Add((PropertyBinding) value);
            // Reports the last position, which is where an appended item lands.
            return _collection.Count - 1;
        }

        /// <summary>
        /// Only guards against a second initialization; no state is changed here.
        /// </summary>
        public void BeginInit()
        {
            if (IsInitialized)
            {
                throw new InvalidOperationException(
                    Editor.Properties.Resources.InvalidOperation_ObjectInitialized);
            }
        }

        /// <summary>
        /// Clearing handlers run first, while the items are still in the list; each item is then
        /// detached from this Freezable before the list is emptied and a single Reset notification
        /// is raised.
        /// </summary>
        public void Clear()
        {
            WritePreamble();
            if (_clearing != null)
            {
                _clearing(this, EventArgs.Empty);
            }
            for (var i = _collection.Count - 1; i >= 0; --i)
            {
                OnFreezablePropertyChanged(_collection[i], null);
            }
            _collection.Clear();
            WritePostscript();
            var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
            OnCollectionChanged(args);
        }

        public new PropertyBindingSet Clone()
        {
            return (PropertyBindingSet) base.Clone();
        }

        /// <summary>
        /// Fills this newly created set from source. Each non-null item is copied with the
        /// operation matching cloneType and must still be a PropertyBinding, otherwise
        /// InvalidOperationException is thrown; null items are kept as null. Every copy is attached
        /// to this set in the same order as in the source.
        /// </summary>
        private void CloneCommon(PropertyBindingSet source, CloneCommonType cloneType)
        {
            var count = source._collection.Count;
            _collection = new List<PropertyBinding>(count);
            for (var i = 0; i < count; ++i)
            {
                var obj = source._collection[i];
                if (obj != null)
                {
                    switch (cloneType)
                    {
                        case CloneCommonType.Clone:
                            obj = obj.Clone() as PropertyBinding;
                            break;
                        case CloneCommonType.CloneCurrentValue:
                            obj = obj.CloneCurrentValue() as PropertyBinding;
                            break;
                        case CloneCommonType.GetAsFrozen:
                            obj = obj.GetAsFrozen() as PropertyBinding;
                            break;
                        case CloneCommonType.GetCurrentValueAsFrozen:
                            obj = obj.GetCurrentValueAsFrozen() as PropertyBinding;
                            break;
                    }
                    if (obj == null)
                    {
                        throw new InvalidOperationException("Freezable cloned type is Invalid.");
                    }
                }
                OnFreezablePropertyChanged(null, obj);
                _collection.Add(obj);
            }
        }

        /// <summary>
        /// The overrides of the four Freezable copy hooks all call the base implementation first
        /// and then copy the items with their own variant.
        /// </summary>
        protected override void CloneCore(Freezable source)
        {
            base.CloneCore(source);
            var sourcefreezable = source as PropertyBindingSet;
            CloneCommon(sourcefreezable, CloneCommonType.Clone);
        }

        public new PropertyBindingSet CloneCurrentValue()
        {
            return (PropertyBindingSet) base.CloneCurrentValue();
        }

        protected override void CloneCurrentValueCore(Freezable source)
        {
            base.CloneCurrentValueCore(source);
            var sourcefreezable = source as PropertyBindingSet;
            CloneCommon(sourcefreezable, CloneCommonType.CloneCurrentValue);
        }

        public bool Contains(PropertyBinding value)
        {
            ReadPreamble();
            return (value != null && _collection.Contains(value));
        }

        bool IList.Contains(object value)
        {
            return Contains(value as PropertyBinding);
        }

        /// <summary>
        /// Bounds check example: with 3 items, index 2 needs an array of at least 5 elements, so a
        /// 4-element array throws ArgumentOutOfRangeException.
        /// </summary>
        public void CopyTo(PropertyBinding[] array, int index)
        {
            ReadPreamble();
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }
            if ((index < 0) || ((index + _collection.Count) > array.Length))
            {
                throw new ArgumentOutOfRangeException("index");
            }
            _collection.CopyTo(array, index);
        }

        void ICollection.CopyTo(Array array, int index)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Factory Freezable uses to create the empty instance that the copy hooks then fill.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new PropertyBindingSet();
        }

        /// <summary>
        /// Runs once: a second call throws. Every contained binding that is not yet initialized
        /// gets EndInit before the set is marked initialized.
        /// </summary>
        public void EndInit()
        {
            if (IsInitialized)
            {
                throw new InvalidOperationException(Editor.Properties.Resources.InvalidOperation_ObjectInitialized);
            }
            for (var i = Count - 1; i > -1; --i)
            {
                var item = this[i];
                if (!item.IsInitialized)
                {
                    item.EndInit();
                }
            }
            IsInitialized = true;
        }

        /// <summary>
        /// Freezing (or, with isChecking true, only testing whether freezing is possible) succeeds
        /// only if the base check and every item succeed; the loop stops at the first item that
        /// cannot be frozen.
        /// </summary>
        protected override bool FreezeCore(bool isChecking)
        {
            var canFreeze = base.FreezeCore(isChecking);
            for (int i = _collection.Count, j = 0; j < i && canFreeze != false; ++j)
            {
                var obj = _collection[j];
                if (obj != null)
                {
                    canFreeze &= Freeze(obj, isChecking);
                }
                else
                {
                    canFreeze &= (obj.Dispatcher == null);
                }
            }
            return canFreeze;
        }

        protected override void GetAsFrozenCore(Freezable source)
        {
            base.GetAsFrozenCore(source);
            var sourcefreezable = source as PropertyBindingSet;
            CloneCommon(sourcefreezable, CloneCommonType.GetAsFrozen);
        }

        protected override void GetCurrentValueAsFrozenCore(Freezable source)
        {
            base.GetCurrentValueAsFrozenCore(source);
            var sourcefreezable = source as PropertyBindingSet;
            CloneCommon(sourcefreezable, CloneCommonType.GetCurrentValueAsFrozen);
        }

        public IEnumerator<PropertyBinding> GetEnumerator()
        {
            ReadPreamble();
            return _collection.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public int IndexOf(PropertyBinding value)
        {
            ReadPreamble();
            if (value == null)
            {
                return -1;
            }
            return _collection.IndexOf(value);
        }

        int IList.IndexOf(object value)
        {
            ReadPreamble();
            return _collection.IndexOf(value as PropertyBinding);
        }

        void IList<PropertyBinding>.Insert(int index, PropertyBinding item)
        {
            throw new NotSupportedException();
        }

        void IList.Insert(int index, object value)
        {
            throw new NotSupportedException();
        }

        public bool IsInitialized { get; private set; }

        /// <summary>
        /// Lock-free subscription: the delegate is combined from a snapshot and stored with
        /// CompareExchange; if another thread changed the field in between, the returned value
        /// differs from the snapshot and the loop retries with the newer delegate.
        /// CollectionChanged below uses the same scheme.
        /// </summary>
        internal event EventHandler Clearing
        {
            add
            {
                EventHandler handler = _clearing;
                EventHandler assumed;
                do
                {
                    assumed = handler;
                    EventHandler newHandler = (EventHandler) Delegate.Combine(assumed, value);
                    handler = Interlocked.CompareExchange(ref _clearing, newHandler, assumed);
                } while (handler != assumed);
            }
            remove
            {
                EventHandler handler = _clearing;
                EventHandler assumed;
                do
                {
                    assumed = handler;
                    EventHandler newHandler = (EventHandler) Delegate.Remove(assumed, value);
                    handler = Interlocked.CompareExchange(ref _clearing, newHandler, assumed);
                } while (handler != assumed);
            }
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add
            {
                NotifyCollectionChangedEventHandler handler = _collectionChanged;
                NotifyCollectionChangedEventHandler assumed;
                do
                {
                    assumed = handler;
                    var newHandler =
                        (NotifyCollectionChangedEventHandler) Delegate.Combine(assumed, value);
                    handler = Interlocked.CompareExchange(ref _collectionChanged, newHandler, assumed);
                } while (handler != assumed);
            }
            remove
            {
                NotifyCollectionChangedEventHandler handler = _collectionChanged;
                NotifyCollectionChangedEventHandler assumed;
                do
                {
                    assumed = handler;
                    var newHandler =
                        (NotifyCollectionChangedEventHandler) Delegate.Remove(assumed, value);
                    handler = Interlocked.CompareExchange(ref _collectionChanged, newHandler, assumed);
                } while (handler != assumed);
            }
        }

        private void OnCollectionChanged(NotifyCollectionChangedEventArgs args)
        {
            if (_collectionChanged != null)
            {
                _collectionChanged(this, args);
            }
        }

        /// <summary>
        /// WritePreamble runs before the lookup, so a frozen set throws even when the item is
        /// absent; otherwise returns false when the item is not found.
        /// </summary>
        public bool Remove(PropertyBinding value)
        {
            WritePreamble();
            var index = IndexOf(value);
            if (index >= 0)
            {
                RemoveAt(index);
                return true;
            }
            return false;
        }

        void IList.Remove(object value)
        {
            Remove(value as PropertyBinding);
        }

        /// <summary>
        /// An index out of range throws from the list before any notification is raised; the
        /// removed item is detached from this Freezable before it leaves the list.
        /// </summary>
        public void RemoveAt(int index)
        {
            WritePreamble();
            var oldItem = _collection[index];
            OnFreezablePropertyChanged(oldItem, null);
            _collection.RemoveAt(index);
            WritePostscript();
            var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, oldItem, index);
            OnCollectionChanged(args);
        }

        public int Count
        {
            get
            {
                ReadPreamble();
                return _collection.Count;
            }
        }

        /// <summary>
        /// The collection counts as read-only exactly when it is frozen; IList.IsReadOnly below
        /// matches this.
        /// </summary>
        bool ICollection<PropertyBinding>.IsReadOnly
        {
            get { return IsFrozen; }
        }

        bool IList.IsFixedSize
        {
            get { return false; }
        }

        bool IList.IsReadOnly
        {
            get { return IsFrozen; }
        }

        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        object ICollection.SyncRoot
        {
            get { return _collection; }
        }

        /// <summary>
        /// Read-only in practice: assignment always throws NotSupportedException, so replacing an
        /// item goes through Add with a binding for the same property.
        /// </summary>
        public PropertyBinding this[int index]
        {
            get
            {
                ReadPreamble();
                return _collection[index];
            }
            set { throw new NotSupportedException(); }
        }

        object IList.this[int index]
        {
            get { return this[index]; }
            set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Selects which Freezable copy operation CloneCommon applies to each item.
        /// </summary>
        private enum CloneCommonType
        {
            Clone,
            CloneCurrentValue,
            GetAsFrozen,
            GetCurrentValueAsFrozen
        }
    }
}
