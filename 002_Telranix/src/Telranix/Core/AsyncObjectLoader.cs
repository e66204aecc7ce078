/*
 * A process-wide loader fetches raw bytes and WPF images, synchronously or asynchronously, and
 * reports results through the caller's callback or through the LoadCompleted event with a user
 * state. Byte downloads use a new WebClient per call, while images are decoded with BitmapImage
 * using OnLoad caching so the data is read up front. Named AsyncLoaderQueue2 instances, kept in a
 * dictionary on the singleton, serialize image loads: each starts the next item only after the
 * previous one's callback, going through the application dispatcher. The nested AsyncLoaderQueue
 * instead runs one worker thread per processor; each pulls items off a locked queue, loads them
 * synchronously through Current and freezes the result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.Core
{
    public class AsyncObjectLoader
    {
        private static AsyncObjectLoader s_current;
        /// <summary>
        /// Created lazily on first access; the constructor is private, so this is the only way to
        /// get an instance.
        /// </summary>
        public static AsyncObjectLoader Current 
        {
            get 
            {
                if (s_current == null)
                    s_current = new AsyncObjectLoader();
                return s_current;
            }
        }

        private AsyncObjectLoader()
        { 
        }

        Dictionary<string, AsyncLoaderQueue2> _queue = new Dictionary<string, AsyncLoaderQueue2>();

        public byte[] LoadData(Uri uriSource)
        {
            WebClient wcl = new WebClient();
            return wcl.DownloadData(uriSource);
        }

        public void LoadDataAsync(Uri uriSource, Action<byte[]> callback)
        {
            WebClient wcl = new WebClient();
            // The callback gets null when the download reports an error, otherwise the downloaded
            // bytes.
            wcl.DownloadDataCompleted += new DownloadDataCompletedEventHandler((s, e) => callback(e.Error == null ? e.Result : null));
            wcl.DownloadDataAsync(uriSource);
        }

        public void LoadDataAsync(Uri uriSource, object userState)
        {
            WebClient wcl = new WebClient();
            wcl.DownloadDataCompleted += new DownloadDataCompletedEventHandler((s, e) => 
            {
                if (LoadCompleted != null)
                    LoadCompleted(this, new LoadCompletedEventArgs(e.Error == null && !e.Cancelled ? e.Result : null, e.Error, e.Cancelled, e.UserState));
            });
            wcl.DownloadDataAsync(uriSource, userState);
        }

        public ImageSource LoadImage(Uri uriSource)
        {
            byte[] data = LoadData(uriSource);
            if (data != null)
            {
                BitmapImage bimg = new BitmapImage();
                using (MemoryStream ms = new MemoryStream(data))
                {
                    bimg.BeginInit();
                    // OnLoad makes EndInit read the whole stream, which is why the MemoryStream
                    // can be disposed before the bitmap is returned.
                    bimg.CacheOption = BitmapCacheOption.OnLoad;
                    bimg.StreamSource = ms;
                    bimg.EndInit();
                }
                return bimg;
            }
            else
            {
                return null;
            }
        }

        public void LoadImageAsync(Uri uriSource, Action<ImageSource> callback)
        {
            BitmapImage bi = new BitmapImage();
            bi.BeginInit();
            bi.CacheOption = BitmapCacheOption.OnLoad;
            bi.UriSource = uriSource;
            bi.EndInit();
            // If the image still has to be downloaded, the outcome arrives later through these
            // events. Otherwise decoding has already finished and the callback runs synchronously
            // before this method returns.
            if (bi.IsDownloading)
            {
                bi.DecodeFailed += new EventHandler<System.Windows.Media.ExceptionEventArgs>((s, e) => callback(null));
                bi.DownloadCompleted += new EventHandler((s, e) => callback(bi));
                bi.DownloadFailed += new EventHandler<System.Windows.Media.ExceptionEventArgs>((s, e) => callback(null));
            }
            else
            {
                callback(bi);
            }
        }

        public void LoadImageAsync(Stream streamSource, Action<ImageSource> callback)
        {
            BitmapImage bi = new BitmapImage();
            bi.BeginInit();
            bi.CacheOption = BitmapCacheOption.OnLoad;
            bi.StreamSource = streamSource;
            bi.EndInit();
            if (bi.IsDownloading)
            {
                bi.DecodeFailed += new EventHandler<System.Windows.Media.ExceptionEventArgs>((s, e) => callback(null));
                bi.DownloadCompleted += new EventHandler((s, e) => callback(bi));
                bi.DownloadFailed += new EventHandler<System.Windows.Media.ExceptionEventArgs>((s, e) => callback(null));
            }
            else
            {
                callback(bi);
            }
        }

        public void LoadImageAsync(Uri uriSource, object userState)
        {
            // Built with the constructor, so the default cache option applies. userState is
            // captured by the handlers and handed back in LoadCompleted, whose Cancelled flag is
            // always false here.
            BitmapImage bi = new BitmapImage(uriSource);
            if (bi.IsDownloading)
            {
                bi.DecodeFailed += new EventHandler<System.Windows.Media.ExceptionEventArgs>((s, e) => 
                {
                    if (LoadCompleted != null)
                        LoadCompleted(this, new LoadCompletedEventArgs(null, e.ErrorException, false, userState));
                });
                bi.DownloadCompleted += new EventHandler((s, e) =>
                {
                    if (LoadCompleted != null)
                        LoadCompleted(this, new LoadCompletedEventArgs(bi, null, false, userState));
                });
                bi.DownloadFailed += new EventHandler<System.Windows.Media.ExceptionEventArgs>((s, e) =>
                {
                    if (LoadCompleted != null)
                        LoadCompleted(this, new LoadCompletedEventArgs(null, e.ErrorException, false, userState));
                });
            }
            else
            {
                if (LoadCompleted != null)
                    LoadCompleted(this, new LoadCompletedEventArgs(bi, null, false, userState));
            }
        }

        public event LoadCompletedEventHandler LoadCompleted;

        /// <summary>
        /// A queue is created once per name and reused after that; each new one gets the default
        /// connection count.
        /// </summary>
        public AsyncLoaderQueue2 GetOrCreateQueue(String name)
        {
            AsyncLoaderQueue2 queue;
            if(!_queue.TryGetValue(name, out queue))
            {
                queue = new AsyncLoaderQueue2();
                _queue.Add(name, queue);
            }
            return queue;
        }

        /// <summary>
        /// Removing an unknown name does nothing; a later GetOrCreateQueue with the same name
        /// starts a fresh queue.
        /// </summary>
        public void DeleteQueue(string name)
        {
            _queue.Remove(name);
        }

        public class AsyncLoaderQueue
        {
            private class WorkItem
            {
                public Uri UriSource { get; set; }
                public Action<ImageSource> Callback { get; set; }
            }

            Thread[] _loadThread;
            readonly object _loadSyncObject = new object();
            readonly Queue<WorkItem> _loadQueue = new Queue<WorkItem>();
            readonly AutoResetEvent _loadEvent = new AutoResetEvent(false);

            public AsyncLoaderQueue()
            {
                // One worker per processor. Each is a background thread, so it doesn't keep the
                // process alive; it runs below normal priority in an STA apartment.
                _loadThread = new Thread[Environment.ProcessorCount];
                int threads = Environment.ProcessorCount;
                for (int i = 0; i < threads; i++)
                {
                    _loadThread[i] = new Thread(LoadThreadProc);
                    _loadThread[i].SetApartmentState(ApartmentState.STA);
                    _loadThread[i].IsBackground = true;
                    _loadThread[i].Priority = ThreadPriority.BelowNormal;
                    _loadThread[i].Start(this);
                }
            }

            private static void LoadThreadProc(object state)
            {
                AsyncLoaderQueue loader = (AsyncLoaderQueue)state;
                loader.LoadThread();
            }

            private bool ProcessLoad()
            {
                WorkItem wi = null;
                // Only the dequeue happens under the lock; the load itself runs outside it, so
                // other workers can take items meanwhile.
                lock (_loadSyncObject)
                {
                    if (_loadQueue.Count > 0)
                    {
                        wi = _loadQueue.Dequeue();
                    }
                }

                if (wi != null)
                {
                    ImageSource src = null;
                    try
                    {
                        // Loads synchronously on this worker. Freezing lets the image be used from
                        // other threads, and any failure becomes a null result. The callback runs
                        // on the worker thread.
                        src = AsyncObjectLoader.Current.LoadImage(wi.UriSource);
                        if (src != null && src.CanFreeze)
                            src.Freeze();
                    }
                    catch (Exception)
                    {
                        src = null;
                    }
                    wi.Callback(src);
                    return true;
                }

                return false;
            }

            private void LoadThread()
            {
                while (true)
                {
                    try
                    {
                        // The AutoResetEvent releases one waiting worker per Set. That worker
                        // drains the queue, pausing 10 ms between items, then waits again.
                        _loadEvent.WaitOne();

                        while (ProcessLoad())
                        {
                            Thread.Sleep(10);
                        }
                    }
                    catch (Exception e)
                    {
                        Exception e2 = e.InnerException;
                        // Signals again after an exception, so queued work is picked up rather
                        // than left waiting for the next enqueue.
                        _loadEvent.Set();
                    }
                }
            }

            public void ClearWorkItem()
            {
                _loadQueue.Clear();
            }

            public void LoadImageAsync(Uri uriSource, Action<ImageSource> callback)
            {
                WorkItem wi = new WorkItem()
                {
                    UriSource = uriSource,
                    Callback = callback
                };
                lock (_loadSyncObject)
                {
                    _loadQueue.Enqueue(wi);
                }

                _loadEvent.Set();
            }
        }

        public class AsyncLoaderQueue2
        {
            private class WorkItem
            {
                public Uri UriSource { get; set; }
                public Action<ImageSource> Callback { get; set; }
            }

            int _connectionCount;
            Queue<WorkItem> _loadQueue = new Queue<WorkItem>();
            WorkItem _inFlight;

            public AsyncLoaderQueue2(int connectionCount = 1)
            {
                _connectionCount = connectionCount;
            }

            public void ClearWorkItem()
            {
                // The in-flight item is put back so it stays at the head, because its completion
                // handler dequeues the head and that must be the same item.
                _loadQueue.Clear();
                if (_inFlight != null)
                    _loadQueue.Enqueue(_inFlight);
            }

            public void LoadImageAsync(Uri uriSource, Action<ImageSource> callback)
            {
                WorkItem wi = new WorkItem()
                {
                    UriSource = uriSource,
                    Callback = callback
                };
                _loadQueue.Enqueue(wi);

                // The head of the queue is the item being loaded and stays there until it
                // completes. So a count of 1 means nothing was running and processing must start
                // here; otherwise the completion chain reaches the new item. Example: A is added
                // and starts; B is added (count 2) and waits for A's callback.
                if (_loadQueue.Count == 1)
                {
                    ProcessNextItem();
                }
            }

            public void ProcessNextItem()
            {
                if (_loadQueue.Count > 0)
                {
                    WorkItem wi = _loadQueue.Peek();
                    _inFlight = wi;
                    AsyncObjectLoader.Current.LoadImageAsync(wi.UriSource, (i) =>
                        {
                            _inFlight = null;
                            _loadQueue.Dequeue();
                            wi.Callback(i);
                            // The next item starts through the application dispatcher at
                            // Background priority, not directly. It runs after the current
                            // callback has unwound and after higher-priority dispatcher work, and
                            // Application.Current must exist.
                            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                ProcessNextItem();
                            }), System.Windows.Threading.DispatcherPriority.Background);
                        });
                }
            }
        }

    }
}
