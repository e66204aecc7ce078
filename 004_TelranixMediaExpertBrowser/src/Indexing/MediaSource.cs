/*
 * Keeps the media of one source in Medias, keyed by uri, and shows them as ElementInstances in
 * Instances on the dispatcher of the thread that created the source. Initialize loads the rows
 * from the database and queues every media through InvalidateMedia. InvalidateMedia collects
 * medias from any thread into one batch and posts a single ProcessUiQueue call, which adds,
 * refreshes or removes instances, raises ElementInstanceChanged for each, and then hands all shown
 * instances to the thumbnail database. The inspector queue and the thumbnail database are created
 * lazily under one lock; Save hands its work to the inspector queue, and Dispose stops the source
 * and disposes whichever of the two exist.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Telranix.MediaExpert.Browser.Caching;
using CancellationToken = Telranix.MediaExpert.Browser.Caching.CancellationToken;

namespace Telranix.MediaExpert.Browser.Indexing
{
    /// <summary>
    /// What happened to an ElementInstance of a MediaSource.
    /// </summary>
    public enum ElementInstanceChangedAction
    {
        Add,
        Refresh,
        Remove
    }

    /// <summary>
    /// One place media come from (a drive or an online account). It holds the indexed media by uri,
    /// loads them from the database on Initialize, lets its inspectors process them, and shows them
    /// as ElementInstances on its dispatcher.
    /// </summary>
    public abstract class MediaSource : DependencyObject, IDisposable
    {
        /// <summary>
        /// Default false. A change of value goes through HandleIsPresentChanged to
        /// OnIsPresentChanged, which raises IsPresentChanged; as a dependency property it must be
        /// set on the dispatcher thread of this object.
        /// </summary>
        public static readonly DependencyProperty IsPresentProperty = DependencyProperty.Register("IsPresent", typeof(bool), typeof(MediaSource), new PropertyMetadata(false, HandleIsPresentChanged));

        /// <summary>
        /// Passed to the MediaInspectorQueue when InspectorQueue first creates it.
        /// </summary>
        private readonly MediaInspector[] _mediaInspectors;
        /// <summary>
        /// Guards the lazy creation of _inspectorQueue and _thumbnailDatabase, and Dispose's read
        /// of both fields.
        /// </summary>
        private readonly object _lockInstance = new object();
        private MediaInspectorQueue _inspectorQueue;
        private ThumbnailDatabase _thumbnailDatabase;
        /// <summary>
        /// Medias waiting for the next ProcessUiQueue call; the same media may appear more than
        /// once and each entry is handled in turn.
        /// </summary>
        private readonly List<Media> _uiQueue = new List<Media>();
        /// <summary>
        /// True from the moment a ProcessUiQueue call is posted until that call takes its batch, so
        /// one call serves every InvalidateMedia made in between.
        /// </summary>
        private bool _isUiQueuePosted;
        /// <summary>
        /// Set by Dispose; after that ProcessUiQueue drops its batch without touching Instances.
        /// </summary>
        private bool _isDisposed;

        internal MediaSource(Source source, MediaInspector[] mediaInspectors)
        {
            // A null source throws before any state is built.
            if (source == null) throw new ArgumentNullException("source");
            Source = source;
            _mediaInspectors = mediaInspectors;
            Medias = new MediaDictionary(this);
            Instances = new ObservableCollection<ElementInstance>();
        }

        public event EventHandler Initialized;

        public event Action<ElementInstanceChangedArgs> ElementInstanceChanged;

        public event EventHandler<ElementInstanceSelectionChangedEventArgs> SelectionChanged;

        public event EventHandler IsPresentChanged;

        public Source Source { get; private set; }

        public string Name { get; set; }

        public HashSet<string> Extensions { get; set; }

        public MediaDictionary Medias { get; private set; }

        /// <summary>
        /// The shown instances; changed on the dispatcher only.
        /// </summary>
        public ObservableCollection<ElementInstance> Instances { get; private set; }

        public bool IsInitialized { get; private set; }

        public bool IsStarted { get; private set; }

        public bool IsPresent
        {
            get { return (bool)GetValue(IsPresentProperty); }
            set { SetValue(IsPresentProperty, value); }
        }

        /// <summary>
        /// Created on first use, which starts the inspector threads.
        /// </summary>
        public MediaInspectorQueue InspectorQueue
        {
            get
            {
                // Without the lock two threads could each build a queue, and the second assignment
                // would leave the first one's threads running.
                lock (_lockInstance)
                    return _inspectorQueue ?? (_inspectorQueue = new MediaInspectorQueue(this, _mediaInspectors));
            }
        }

        public ThumbnailDatabase ThumbnailDatabase
        {
            get
            {
                lock (_lockInstance)
                    return _thumbnailDatabase ?? (_thumbnailDatabase = new ThumbnailDatabase(this));
            }
        }

        public virtual bool CanCreateFolder { get { return false; } }
        public virtual bool CanDelete { get { return false; } }
        public virtual bool CanDeleteFolder { get { return false; } }
        public virtual bool CanLocate { get { return false; } }
        public virtual bool CanRename { get { return false; } }
        public virtual bool CanRotate { get { return false; } }
        public virtual bool CanSaveOverwrite { get { return false; } }
        public virtual bool CanUpload { get { return false; } }

        /// <summary>
        /// Reads this source's media back from the database and shows them.
        /// </summary>
        public void Initialize()
        {
            // A second call returns at once, so rows are read from the database only once.
            if (IsInitialized) return;
            using (var db = new MediaDbReaderWriter())
            {
                // Medias is locked while it is filled; a later row with the same Uri replaces the
                // earlier one in the dictionary, though both are queued.
                lock (Medias)
                {
                    foreach (var media in db.Select(this))
                    {
                        Medias[media.Uri] = media;
                        // Only queues the media; the instances reach Instances later, when the
                        // dispatcher runs ProcessUiQueue, so they may still be missing when
                        // Initialized is raised.
                        InvalidateMedia(media);
                    }
                }
            }
            IsInitialized = true;
            OnInitialized();
        }

        protected virtual void OnInitialized()
        {
            var handler = Initialized;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        public void Start()
        {
            // Start and Stop act only on a real change of IsStarted, so OnStarted and OnStopped
            // never run twice in a row.
            if (IsStarted) return;
            IsStarted = true;
            OnStarted();
        }

        public void Stop()
        {
            if (!IsStarted) return;
            IsStarted = false;
            OnStopped();
        }

        protected virtual void OnStarted()
        {
        }

        protected virtual void OnStopped()
        {
        }

        protected virtual void OnIsPresentChanged()
        {
            var handler = IsPresentChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        private static void HandleIsPresentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MediaSource)d).OnIsPresentChanged();
        }

        /// <summary>
        /// Queues the media so its ElementInstance is added, refreshed or removed on the dispatcher.
        /// Safe from any thread.
        /// </summary>
        internal void InvalidateMedia(Media media)
        {
            lock (_uiQueue)
            {
                // The media is always queued; only the first media of a batch posts a call.
                // Example: three calls before the dispatcher runs give one ProcessUiQueue that
                // handles all three.
                _uiQueue.Add(media);
                if (_isUiQueuePosted) return;
                _isUiQueuePosted = true;
            }
            // Posted outside the lock at Background priority, so the batch runs after the
            // dispatcher's higher-priority work.
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(ProcessUiQueue));
        }

        /// <summary>
        /// The media's values changed (for example by a writeback): its instance is refreshed.
        /// </summary>
        internal void UpdateMedia(Media media)
        {
            InvalidateMedia(media);
        }

        public void ClearUiQueue()
        {
            // Queued medias are dropped unshown; a call already posted still runs and finds an
            // empty batch.
            lock (_uiQueue)
                _uiQueue.Clear();
        }

        private void ProcessUiQueue()
        {
            Media[] medias;
            lock (_uiQueue)
            {
                // The batch is taken and the flag reset under the lock, so an InvalidateMedia
                // during processing queues its media and posts a new call; processing itself runs
                // outside the lock.
                medias = _uiQueue.ToArray();
                _uiQueue.Clear();
                _isUiQueuePosted = false;
            }
            if (_isDisposed) return;
            foreach (var media in medias)
            {
                var instance = media.ElementInstance;
                ElementInstanceChangedAction action;
                // A deleted media with no instance, or whose instance is not in Instances, is
                // skipped and raises no event.
                if (media.SourceData.IsDeleted)
                {
                    if (instance == null || !Instances.Remove(instance)) continue;
                    instance.IsExposedBySource = false;
                    action = ElementInstanceChangedAction.Remove;
                }
                else if (instance == null || !instance.IsExposedBySource)
                {
                    // A media without an instance gets a new one; an instance that is no longer
                    // exposed is shown again.
                    instance = instance ?? new ElementInstance(media);
                    // When the instance's Media is not this media object, nothing is added and no
                    // event is raised.
                    if (instance.Media != media) continue;
                    instance.IsExposedBySource = true;
                    Instances.Add(instance);
                    action = ElementInstanceChangedAction.Add;
                }
                else
                {
                    // An instance already shown only takes the media's new values.
                    instance.RefreshFromMedia();
                    action = ElementInstanceChangedAction.Refresh;
                }
                // Raised once per handled media, after Instances has changed, on the dispatcher.
                var handler = ElementInstanceChanged;
                if (handler != null) handler(new ElementInstanceChangedArgs(action, instance));
            }
            // The thumbnail database's workers load the thumbnails of the shown instances.
            ThumbnailDatabase.UpdateInstances(Instances.ToArray());
        }

        internal void OnSelectionChanged(ElementInstanceSelectionChangedEventArgs e)
        {
            var handler = SelectionChanged;
            if (handler != null) handler(this, e);
        }

        /// <summary>
        /// Forgets every media of this source: database rows and thumbnails.
        /// </summary>
        public void Clear()
        {
            // The in-memory media go first, under the same lock Initialize uses, then the rows of
            // this source, then its thumbnails.
            lock (Medias)
                Medias.Clear();
            using (var connection = Database.CreateConnection())
            using (var command = connection.CreateCommand())
            {
                connection.Open();
                command.CommandText = "DELETE FROM [MediaElement] WHERE [SourceId]=@sourceId";
                command.Parameters.AddWithValue("sourceId", Source.Id);
                command.ExecuteNonQuery();
            }
            ThumbnailDatabase.DeleteThumbnails(Source.Id);
            // Instances is cleared only when called on the dispatcher thread; from another thread
            // the shown instances stay, and medias already in the UI queue are left as they are.
            if (Dispatcher.CheckAccess())
                Instances.Clear();
        }

        public void LocateMedia(ElementInstance instance)
        {
            // OnLocateMedia runs only for sources whose CanLocate is overridden to true.
            if (CanLocate) OnLocateMedia(instance);
        }

        protected virtual void OnLocateMedia(ElementInstance instance)
        {
        }

        public void CreateFolder(string folderpath, CancellationToken cancellationToken)
        {
            // Unlike LocateMedia there is no capability check here; the base OnCreateFolder does
            // nothing.
            OnCreateFolder(folderpath, cancellationToken);
        }

        protected virtual void OnCreateFolder(string folderpath, CancellationToken cancellationToken)
        {
        }

        public void DeleteFolder(string folderpath, CancellationToken cancellationToken)
        {
            OnDeleteFolder(folderpath, cancellationToken);
        }

        protected virtual void OnDeleteFolder(string folderpath, CancellationToken cancellationToken)
        {
        }

        /// <summary>
        /// Saves the stream over the file of elementInstance, or, when it is null, as a new file
        /// of this source. An inspector writes it; then completed is called with the instance, or
        /// with the error.
        /// </summary>
        public void Save(System.IO.Stream stream, string filename, CancellationToken cancellationToken, Action<SaveCompletedEventArgs> completed, ElementInstance elementInstance = null)
        {
            // A save-as asks the subclass for a new Media; otherwise the instance's own media is
            // saved over.
            var media = elementInstance == null ? OnSaveAs(filename) : elementInstance.Media;
            var args = new SaveActionArgs { Cancellation = cancellationToken, IsSaveAs = elementInstance == null, OutputStream = stream };
            // The completion reads media.ElementInstance and the cancellation flag when it runs,
            // not when Save is called, so a save-as reports whatever instance the new media has by
            // then.
            args.Completed = () =>
            {
                if (completed != null)
                    completed(new SaveCompletedEventArgs(cancellationToken.IsCancellationRequested, media.ElementInstance, args.Error));
            };
            media.Actions.Save = args;
            // Getting InspectorQueue creates it if needed; the inspector that handles the save
            // calls args.Completed.
            InspectorQueue.Enqueue(media);
        }

        /// <summary>
        /// A new Media for a file saved under another name into this source.
        /// </summary>
        protected abstract Media OnSaveAs(string filename);

        public void Dispose()
        {
            // A second Dispose does nothing.
            if (_isDisposed) return;
            // Stop runs first, so OnStopped is called before the flag is set and before OnDispose.
            Stop();
            _isDisposed = true;
            OnDispose();
            MediaInspectorQueue queue;
            ThumbnailDatabase thumbnails;
            // The fields are read directly rather than through the properties, so Dispose never
            // creates a queue or database that was never used; both are disposed outside the lock.
            lock (_lockInstance)
            {
                queue = _inspectorQueue;
                thumbnails = _thumbnailDatabase;
            }
            if (queue != null) queue.Dispose();
            if (thumbnails != null) thumbnails.Dispose();
        }

        protected virtual void OnDispose()
        {
        }
    }
}
