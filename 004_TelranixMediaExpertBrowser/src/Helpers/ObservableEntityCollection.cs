/*
 * Keeps an ObservableCollection in step with the IBindingList that an Entity Framework
 * EntityCollection or ObjectSet exposes through IListSource, in both directions. Changes reported
 * by the binding list arrive in HandleListChanged and are mirrored through the base-class methods,
 * which touch only the local items. Edits made on this collection go through the overrides. Each
 * override writes to the binding list first and then to the local items while
 * _shouldIgnoreListChanged is set. This stops the ListChanged event raised by that write from
 * being mirrored a second time.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Objects;
using System.Data.Objects.DataClasses;
using System.Linq;

namespace Telranix.MediaExpert.Browser.Helpers
{
    public class ObservableEntityCollection<T> : ObservableCollection<T> where T : EntityObject
    {
        #region fields

        private readonly IBindingList _bindingList;

        /// <summary>
        /// True only inside an override's try block; it is reset in finally even when the binding
        /// list throws, so later outside changes are not ignored.
        /// </summary>
        private bool _shouldIgnoreListChanged;
        #endregion

        #region ctor

        public ObservableEntityCollection(EntityCollection<T> collection) : this((IListSource)collection) { }

        public ObservableEntityCollection(ObjectSet<T> collection) : this((IListSource)collection) { }
        private ObservableEntityCollection(IListSource source)
        {
            _bindingList = (IBindingList)source.GetList();
            _bindingList.ListChanged += HandleListChanged;
            Initialize();
        }

        public ObservableEntityCollection(IQueryable<T> collection) : this((IListSource)collection) {}
        #endregion

        #region handle changed

        private void HandleListChanged(object sender, ListChangedEventArgs e)
        {
            if (_shouldIgnoreListChanged)
                return;

            switch (e.ListChangedType)
            {
                case ListChangedType.ItemAdded:
                    base.InsertItem(e.NewIndex, (T)_bindingList[e.NewIndex]);
                    break;
                case ListChangedType.ItemChanged:
                    base.SetItem(e.NewIndex, (T)_bindingList[e.NewIndex]);
                    break;
                case ListChangedType.ItemDeleted:
                    // A deletion notice carries the removed index in NewIndex; OldIndex is -1.
                    if (e.NewIndex >= 0)
                    {
                        base.RemoveItem(e.NewIndex);
                    }
                    break;
                case ListChangedType.ItemMoved:
                    base.MoveItem(e.OldIndex, e.NewIndex);
                    break;
                // A Reset gives no usable positions, so the whole local list is rebuilt from the
                // binding list.
                case ListChangedType.Reset:
                    Initialize();
                    break;
            }
        }
        #endregion

        #region overrides

        protected override void ClearItems()
        {
            try
            {
                _shouldIgnoreListChanged = true;
                // The binding list is changed first, so if it throws, the local items are left
                // untouched and both lists still match.
                _bindingList.Clear();
                base.ClearItems();
            }
            finally
            {
                _shouldIgnoreListChanged = false;
            }
        }

        private void Initialize()
        {
            base.ClearItems();

            foreach (var item in _bindingList)
            {
                base.InsertItem(Count, (T)item);
            }
        }

        protected override void InsertItem(int index, T item)
        {
            // Only appends are allowed, because the binding list's Add always puts the item at its
            // end; with Count 3, Add(x) calls InsertItem(3, x) and passes, while Insert(0, x)
            // throws.
            if (index != Count)
                throw new NotSupportedException();

            try
            {
                _shouldIgnoreListChanged = true;
                _bindingList.Add(item);
                base.InsertItem(index, item);
            }
            finally 
            {
                _shouldIgnoreListChanged = false;
            }
        }

        protected override void MoveItem(int oldIndex, int newIndex)
        {
            throw new NotSupportedException();
        }

        protected override void RemoveItem(int index)
        {
            try
            {
                _shouldIgnoreListChanged = true;
                _bindingList.RemoveAt(index);
                base.RemoveItem(index);
            }
            finally
            {
                _shouldIgnoreListChanged = false;
            }
        }

        protected override void SetItem(int index, T item)
        {
            try
            {
                _shouldIgnoreListChanged = true;
                _bindingList[index] = item;
                base.SetItem(index, item);
            }
            finally
            {
                _shouldIgnoreListChanged = false;
            }
        }
        #endregion
    }
}
