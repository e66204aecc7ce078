using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;

namespace Telranix.MediaExpert.Editor
{
    /// <summary>
    /// A class for updating <see cref="Telranix.MediaExpert.Editor.IUndoAware">IUndoAware</see> items.
    /// </summary>
    internal sealed class UndoAwareUpdater : DependencyObject
    {
        /// <summary>
        /// There is one updater per thread, so each UI thread batches its own items.
        /// </summary>
        [ThreadStatic]
        private static UndoAwareUpdater _current;
        private bool _isUpdating;
        private readonly HashSet<IUndoAware> _set;

        /// <summary>
        /// Initializes a new instance of the <see cref="UndoAwareUpdater"/> class.
        /// </summary>
        public UndoAwareUpdater()
        {
            _set = new HashSet<IUndoAware>();
        }

        /// <summary>
        /// Registers the specified <see cref="Telranix.MediaExpert.Editor.IUndoAware">IUndoAware</see> to this instance.
        /// </summary>
        /// <param name="undoAware">The object to be registered to this instance.</param>
        internal void Register(IUndoAware undoAware)
        {
            // Items registered while UpdateAll is iterating are dropped, because adding to the set
            // during the foreach would break the enumeration.
            if (_isUpdating || null == undoAware)
            {
                return;
            }

            // Only the first item added to an empty set schedules a pass; later items ride along
            // with the pass already queued.
            if (_set.Add(undoAware) && 1 == _set.Count)
            {
                Dispatcher.BeginInvoke(DispatcherPriority.DataBind, (Action)UpdateAll);
            }
        }

        /// <summary>
        /// Updates all items.
        /// </summary>
        internal void UpdateAll()
        {
            if (_isUpdating)
            {
                return;
            }

            _isUpdating = true;
            try
            {
                foreach (IUndoAware item in _set)
                {
                    item.Update();
                }
                // Cleared only after every Update returns. If an Update throws, the set keeps its
                // items, so no new pass is scheduled until the next explicit UpdateAll.
                _set.Clear();
            }
            finally
            {
                _isUpdating = false;
            }
        }

        internal static UndoAwareUpdater Current
        {
            get
            {
                return _current ?? (_current = new UndoAwareUpdater());
            }
        }

        /// <summary>
        /// While true, the monitor records no property or collection changes.
        /// </summary>
        internal bool IsInitializing
        {
            get;
            set;
        }
    }
}
