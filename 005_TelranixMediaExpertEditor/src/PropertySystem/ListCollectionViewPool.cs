/*
 * Keeps ListCollectionView objects for reuse: each record holds its view strongly and its current
 * handle only weakly. GetNewHandle gives out the view of a record whose handle has been collected,
 * and otherwise builds a new view over the passed list and records it.
 */
namespace Telranix.MediaExpert.Editor.PropertySystem
{
    using System;
    using System.Windows.Data;

    internal struct ListCollectionViewPool
    {
        // ReSharper disable InconsistentNaming
        private struct Record
        {
            internal readonly WeakReference Handle;
            internal readonly ListCollectionView View;

            internal Record(ListCollectionViewHandle handle)
            {
                Handle = new WeakReference(handle);
                View = handle.View;
            }
        }
        // ReSharper restore InconsistentNaming

        private System.Collections.Generic.List<Record> _list;

        internal ListCollectionViewHandle GetNewHandle(System.Collections.IList list)
        {
            // A default struct has no list, so the list is made on first use.
            if (_list == null)
            {
                _list = new System.Collections.Generic.List<Record>();
            }

            ListCollectionViewHandle result;

            for (int i = _list.Count - 1; i > -1; i--)
            {
                if (_list[i].Handle.Target == null)
                {
                    result = new ListCollectionViewHandle(_list[i].View);
                    // Pointing the weak reference at the new handle marks the record as taken
                    // again until that handle is collected.
                    _list[i].Handle.Target = result;
                    return result;
                }
            }

            result = new ListCollectionViewHandle(new ListCollectionView(list));
            _list.Add(new Record(result));

            return result;
        }
    }
}
