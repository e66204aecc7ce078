/*
 * Keeps a queue of IDataLoader items that one background STA thread, started by the first
 * AddWorkItem, takes one at a time and calls with Load(null). Adding, clearing and taking all lock
 * the same object, and Monitor.Wait and Monitor.Pulse hand new items to the waiting thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Telranix.Core;

namespace Telranix.AldeTro.Data
{
    /// <summary>
    /// Runs queued IDataLoader.Load calls one after the other on a background thread.
    /// </summary>
    public class AsyncLoader
    {
        private readonly object _sync = new object();
        private readonly Queue<IDataLoader> _queue = new Queue<IDataLoader>();
        private Thread _thread;

        public void AddWorkItem(IDataLoader item)
        {
            lock (_sync)
            {
                _queue.Enqueue(item);
                // The first item creates and starts the thread. Later items only pulse it in case
                // it is waiting on an empty queue.
                if (_thread == null)
                {
                    _thread = new Thread(Run) { IsBackground = true, Priority = ThreadPriority.BelowNormal };
                    _thread.SetApartmentState(ApartmentState.STA);
                    _thread.Start();
                }
                else
                {
                    Monitor.Pulse(_sync);
                }
            }
        }

        /// <summary>
        /// Only items still waiting are removed. An item already taken by Run keeps loading.
        /// </summary>
        public void ClearWorkItem()
        {
            lock (_sync)
            {
                _queue.Clear();
            }
        }

        private void Run()
        {
            while (true)
            {
                IDataLoader item;
                lock (_sync)
                {
                    // The loop checks the count again after each wake-up, so the thread goes back
                    // to waiting whenever it finds the queue empty.
                    while (_queue.Count == 0)
                        Monitor.Wait(_sync);
                    item = _queue.Dequeue();
                }
                // A failing item is dropped; the thread keeps serving the queue.
                try { item.Load(null); }
                catch (Exception) { }
            }
        }
    }
}
