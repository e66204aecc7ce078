using Telranix.MediaExpert.Browser.Caching;
using Telranix.MediaExpert.Browser.Helpers;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;

namespace Telranix.MediaExpert.Browser.Indexing
{
    #region Structure: InspectData

    /// <summary>
    /// Inspection state kept on each item; LockState is set to 1 by Interlocked.Exchange in Enqueue
    /// so an item is queued only once.
    /// </summary>
    internal struct InspectData
    {
        internal int LockState;

        /// <summary>
        /// Complete only when both metadata and person recognition are done.
        /// </summary>
        internal bool IsInspectCompleted
        {
            get
            {
                return MetadataDone && PersonRecognitionDone;
            }
        }

        internal bool MetadataDone;
        internal bool PersonRecognitionDone;
        private DateTime _timeStamp;
        internal DateTime TimeStamp
        {
            get
            {
                return _timeStamp;
            }
            set
            {
                _timeStamp = value;
            }
        }
        internal int Writeback;
    }

    #endregion
    #region Class: MediaInspectorQueue
    
    public sealed class MediaInspectorQueue : IDisposable
    {
        #region Inner types

        /// <summary>
        /// A single thread that works through its own queue with one inspector, taking at most
        /// Capacity items per batch.
        /// </summary>
        internal sealed class Worker
        {
            #region Static/Const fields

            private const int Capacity = 10;

            #endregion
            #region Instance fields

            private volatile bool _isCancelled;
            private readonly MediaInspector _inspector;
            internal readonly List<Media> LocalQueue;
            private readonly MediaInspectorQueue _mediaInspectorQueue;
            private readonly List<Media> _workingList;

            #endregion
            #region Constructors/Destructors

            internal Worker(MediaInspectorQueue mediaInspectorQueue, MediaInspector inspector)
            {
                _inspector = inspector;
                LocalQueue = new List<Media>();
                _mediaInspectorQueue = mediaInspectorQueue;
                _workingList = new List<Media>();
            }

            #endregion
            #region Methods: Internal

            /// <summary>
            /// Pulse wakes Run if it is waiting on an empty queue, so it sees the flag and leaves.
            /// </summary>
            internal void Cancel()
            {
                _isCancelled = true;
                _inspector.IsCancelled = true;
                
                lock (LocalQueue)
                    System.Threading.Monitor.Pulse(LocalQueue);
            }

            /// <summary>
            /// Fills the batch in priority order: pending actions or writeback, then visible items
            /// with no metadata, then any item with no metadata, then anything else. Each pass goes
            /// from the end of the queue and stops at Capacity.
            /// </summary>
            private void FillWorkingList()
            {
                Media media;
                
                for (var i = LocalQueue.Count - 1; i > -1; i--)
                {
                    media = LocalQueue[i];

                    if (media.InspectData.Writeback == 0 && !media.Actions.HasActions)
                        continue;

                    LocalQueue.RemoveAt(i);
                    _workingList.Add(media);

                    if (_workingList.Count == Capacity)
                        return;
                }

                for (var i = LocalQueue.Count - 1; i > -1; i--)
                {
                    media = LocalQueue[i];

                    if (!media.IsVisible || media.InspectData.MetadataDone)
                        continue;

                    LocalQueue.RemoveAt(i);
                    _workingList.Add(media);

                    if (_workingList.Count == Capacity)
                        return;
                }

                for (var i = LocalQueue.Count - 1; i > -1; i--)
                {
                    media = LocalQueue[i];

                    if (media.InspectData.MetadataDone)
                        continue;

                    LocalQueue.RemoveAt(i);
                    _workingList.Add(media);

                    if (_workingList.Count == Capacity)
                        return;
                }

                for (var i = LocalQueue.Count - 1; i > -1 && _workingList.Count < Capacity; i--)
                {
                    media = LocalQueue[i];
                    LocalQueue.RemoveAt(i);
                    _workingList.Add(media);
                }

                // The passes added newest first; reversing gives an order that RequeueMedias
                // undoes when it puts items back.
                _workingList.Reverse();
            }

            /// <summary>
            /// Items still in the batch go back on the queue to be picked up again in the next
            /// fill.
            /// </summary>
            private void RequeueMedias()
            {
                for (int i = _workingList.Count - 1; i > -1; i--)
                    LocalQueue.Add(_workingList[i]);

                _workingList.Clear();
            }

            internal void Run()
            {
                _inspector.OnInitialize();

                while (!_isCancelled)
                {
                    lock (LocalQueue)
                    {
                        RequeueMedias();

                        while (!_isCancelled && LocalQueue.Count == 0)
                            System.Threading.Monitor.Wait(LocalQueue);

                        FillWorkingList();
                    }

                    var count = 0;
                    
                    // ProcessMedia returning true keeps the item in the batch for another pass;
                    // false means it is finished and it is counted.
                    for (var i = _workingList.Count - 1; i > -1; i--)
                        if (!_inspector.ProcessMedia(_workingList[i]))
                        {
                            _workingList.RemoveAt(i);
                            count++;
                        }
                    
                    if (count > 0)
                    {
                        System.Threading.Interlocked.Add(ref InspectedCount, count);
                        DelayAction.Invalidate();
                    }
                }

                // On cancel, items still queued or in the batch leave the in-progress count.
                System.Threading.Interlocked.Add(ref InspectingCount, -(_workingList.Count + LocalQueue.Count));
                DelayAction.Invalidate();

                _inspector.OnDispose();

                // Only the last worker to finish wakes Dispose, which is waiting on _workers.
                if (System.Threading.Interlocked.Increment(ref _mediaInspectorQueue._threadJoined) != _mediaInspectorQueue._workers.Length)
                    return;

                lock (_mediaInspectorQueue._workers)
                    System.Threading.Monitor.Pulse(_mediaInspectorQueue._workers);
            }

            #endregion
        }

        #endregion
        #region Static/Const fields

        private static readonly DelayAction DelayAction;
        internal static event EventHandler ProgressChanged;
        public static event Action<Media> UnsupportedDetected;

        #endregion
        #region Instance Fields

        private int _index;
        internal static bool IsSuspended;
        internal static int InspectedCount;
        internal static int InspectingCount;
        private int _threadJoined;
        private readonly Worker[] _workers;

        #endregion

        #region Constructors/Destructors

        static MediaInspectorQueue()
        {
            // Progress is pushed to the UI dispatcher at most once per 250 ms, however many
            // workers call Invalidate.
            DelayAction = new DelayAction(HandleProgressChanged, Application.Current.Dispatcher, 250);
        }

        internal MediaInspectorQueue(MediaSource mediaSource, MediaInspector[] mediaInspectors)
        {
            _workers = new Worker[mediaInspectors.Length];

            for (var i = _workers.Length - 1; i > -1; i--)
            {
                var inspector = mediaInspectors[i];
                inspector.InspectorQueue = this;
                inspector.MediaSource = mediaSource;

                var worker = _workers[i] = new Worker(this, inspector);

                var thread = new System.Threading.Thread(worker.Run)
                {
                    IsBackground = true,
                    Name = inspector.GetType().Name + ' ' + i,
                    Priority = System.Threading.ThreadPriority.BelowNormal
                };
                // Each worker runs in STA, with one inspector per thread.
                thread.SetApartmentState(System.Threading.ApartmentState.STA);
                thread.Start();
            }
        }

        #endregion
        #region Methods: Public

        /// <summary>
        /// Cancels every worker and blocks until the last one signals that it has ended.
        /// </summary>
        public void Dispose()
        {
            lock (_workers)
            {
                for (var i = _workers.Length - 1; i > -1; i--)
                    _workers[i].Cancel();

                System.Threading.Monitor.Wait(_workers);
            }
        }

        #endregion
        #region Methods: Internal

        internal void Enqueue(Media media)
        {
            // An item already queued is skipped, so repeat calls never count it twice.
            if (System.Threading.Interlocked.Exchange(ref media.InspectData.LockState, 1) != 0)
                return;

            System.Threading.Interlocked.Increment(ref InspectingCount);

            DelayAction.Invalidate();

            // Round robin over the workers; the uint cast keeps the index positive after the
            // counter wraps.
            var worker = _workers[(uint)System.Threading.Interlocked.Increment(ref _index) % _workers.Length];
            lock (worker.LocalQueue)
            {
                worker.LocalQueue.Add(media);
                // Only the first item in an empty queue needs a Pulse, since the worker waits only
                // while its queue is empty.
                if (worker.LocalQueue.Count == 1)
                    System.Threading.Monitor.Pulse(worker.LocalQueue);
            }
        }

        /// <summary>
        /// Queues an item whose stored timestamp differs, whose inspection is incomplete or, when
        /// the source is writable, that has pending actions or writeback.
        /// </summary>
        internal void EnqueueIfNeeded(Media media, DateTime timeStamp, bool isReadOnly)
        {
            if (media.InspectData.TimeStamp != timeStamp ||
                !media.InspectData.IsInspectCompleted ||
                (!isReadOnly && (media.Actions.HasActions || media.InspectData.Writeback != 0)))
                Enqueue(media);
        }

        private static void HandleProgressChanged()
        {
            var inspectedCount = System.Threading.Thread.VolatileRead(ref InspectedCount);

            // When every queued item has been inspected, both counters go back to zero so the next
            // round of progress starts fresh.
            if (System.Threading.Interlocked.CompareExchange(ref InspectingCount, 0, inspectedCount) == inspectedCount)
                System.Threading.Interlocked.Add(ref InspectedCount, -inspectedCount);

            if (ProgressChanged != null)
                ProgressChanged(null, EventArgs.Empty);
        }

        internal static void ReportUnsupportedMedia(Media media)
        {
            if (UnsupportedDetected != null)
                UnsupportedDetected(media);
        }

        #endregion
    }

    #endregion
}
