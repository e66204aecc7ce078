/*
 * Connects a media source to a Picasa account and keeps its media list in step with the account's
 * albums through repeated background scans. Starting the source loads the stored PicasaSetting
 * into a PicasaContext and signs in. A completed sign-in marks the source present and starts the
 * monitoring timer at zero interval. Each tick sets the real interval from the settings and, when
 * online, creates a PicasaScanner and stops the timer; the scanner's completion disposes it on the
 * dispatcher and restarts the timer, so only one scan exists at a time. Folder creation and
 * deletion call the album feed directly, update the album list, the stored folder selection and
 * the media collections, and creation forces an immediate rescan.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using Telranix.MediaExpert.Browser.Caching;
using Telranix.MediaExpert.Browser.Helpers;
using Google.GData.Client;
using Google.GData.Photos;
using CancellationToken = Telranix.MediaExpert.Browser.Caching.CancellationToken;

namespace Telranix.MediaExpert.Browser.Indexing
{
    /// <summary>
    /// Specifies the <see cref="MediaSource"/> for accessing Online photos thru Picasa.
    /// </summary>
    public sealed class PicasaMediaSource : BaseOnlineMediaSource
    {
        /// <summary>
        /// Read through ConnectionContext by most members, but OnCreateFolder and SaveFolders use
        /// the field directly and assume it is set.
        /// </summary>
        private PicasaContext _connectionContext;
        /// <summary>
        /// Stopped while a scanner exists and restarted after it completes, so scans never overlap.
        /// </summary>
        private readonly DispatcherTimer _monitoringTimer;
        /// <summary>
        /// Non-null from CreateScanner until DisposeScanner; CreateScanner refuses to build a
        /// second one.
        /// </summary>
        private PicasaScanner _scanner;
        /// <summary>
        /// Initializes a new instance of the <see cref="PicasaMediaSource"/> class.
        /// <param name="source">Source object</param>
        /// </summary>
        public PicasaMediaSource(Source source)
            : base(source, CreateInspectors())
        {
            // The timer runs on the dispatcher of the thread that builds the source, so ticks,
            // CreateScanner and timer changes all happen on that thread.
            _monitoringTimer = new DispatcherTimer(DispatcherPriority.ApplicationIdle);
            _monitoringTimer.Tick += HandleMonitoringTimerTick;
        }
        /// <summary>
        /// Creates media inspectors.
        /// </summary>
        /// <returns><see cref="MediaInspector"/> instances.</returns>
        private static MediaInspector[] CreateInspectors()
        {
            // One inspector per logical processor; a machine reporting 8 processors gets 8
            // PicasaMediaInspector instances.
            MediaInspector[] inspectors = new MediaInspector[Environment.ProcessorCount];
            for (int i = 0; i < inspectors.Length; i++)
            {
                inspectors[i] = new PicasaMediaInspector();
            }
            return inspectors;
        }
        /// <summary>
        /// Get Picasa account connection properties in thread-safe mode.
        /// </summary>
        internal Connection GetConnection()
        {
            // Reads the property once, so a concurrent swap of the context cannot change it
            // between the null check and the reads below.
            PicasaContext context = ConnectionContext;
            if (context != null)
            {
                // The Connection constructor reports ready only if signed in and the API object is
                // non-null.
                return new Connection(context.IsSignedIn, context.PicasaApi);
            }
            // The default struct has IsReady false and Api null, which callers treat as "do
            // nothing".
            return new Connection();
        }
        /// <summary>
        /// Create new Media instance
        /// </summary>
        /// <param name="uri">String value for Media uri</param>
        /// <returns>Media Information</returns>
        internal Media CreateNewMedia(string uri)
        {
            // Each new media takes the next id issued by the database.
            return new Media(Database.GetNextMediaId(), this, uri);
        }   
        /// <summary>
        /// Creates a scan object if possible.
        /// </summary>
        private void CreateScanner()
        {
            // Keeps at most one scanner and creates none while the source is stopped.
            if (_scanner != null || !IsStarted)
            {
                return;
            }
            // No ticks arrive during the scan; HandleScanCompleted restarts the timer afterwards.
            _monitoringTimer.Stop();
            _scanner = new PicasaScanner(this, HandleScanCompleted);
        }
        /// <summary>
        /// Dispose  a scan object if possible.
        /// </summary>
        private void DisposeScanner()
        {
            if (_scanner == null)
            {
                return;
            }
            // PicasaScanner.Dispose sets its stop flag and waits up to one second for the worker
            // thread.
            _scanner.Dispose();
            _scanner = null;
        }
        /// <summary>
        /// Handles the <see cref="PicasaContext.SignInCompleted"/> event.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void HandlePicasaContextSignInCompleted(object sender, EventArgs e)
        {
            // SignInCompleted may be raised on another thread; the handler re-posts itself to the
            // dispatcher with empty arguments, which it does not use.
            if (!Dispatcher.CheckAccess())
            {
                Action action = () => HandlePicasaContextSignInCompleted(null, EventArgs.Empty);
                Dispatcher.BeginInvoke(action);
                return;
            }
            PicasaContext context = ConnectionContext;
            // Without a signed-in context the source is marked absent and no timer is started.
            if (context == null || !context.IsSignedIn)
            {
                IsPresent = false;
                return;
            }
            IsPresent = true;
            // A zero interval makes the first tick run as soon as the dispatcher is idle; that
            // tick then sets the configured interval.
            _monitoringTimer.Interval = TimeSpan.Zero;
            _monitoringTimer.Start();
        }
        /// <summary>
        /// Handles the <see cref="Service.AsyncOperationCompleted"/> event.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private static void HandlePicasaAsyncOperationCompleted(object sender, AsyncOperationCompletedEventArgs e)
        {
            // Only operations started with a PicasaAsyncToken as user state are handled; others
            // are ignored.
            PicasaAsyncToken token = e.UserState as PicasaAsyncToken;
            if (token == null)
            {
                return;
            }
            // Storing the result and pulsing under the token's lock wakes one thread waiting on
            // the token's monitor, if one is waiting.
            lock (token)
            {
                token.CompletedEventArgs = e;
                Monitor.Pulse(token);
            }
        }
        /// <summary>
        /// Handles the <see cref="Service.AsyncOperationProgress"/> event.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private static void HandlePicasaAsyncOperationProgress(object sender, AsyncOperationProgressEventArgs e)
        {
            PicasaAsyncToken token = e.UserState as PicasaAsyncToken;
            try
            {
                // Cancellation is checked on each progress report and forwarded to the API with
                // the same user state, which cancels that operation.
                if (token != null && token.Cancellation.IsCancellationRequested)
                {
                    token.PicasaApi.CancelAsync(e.UserState);
                }
            }
            catch (LoggedException exc)
            {
            }
            catch (WebException)
            {
            }
        }
        /// <summary>
        /// Handles the monitoring timer ticking.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void HandleMonitoringTimerTick(object sender, EventArgs e)
        {
            // Every tick reloads the interval from Settings.Timer in minutes, so after the first
            // zero-interval tick a setting of 30 gives a 30-minute period.
            PicasaContext context = ConnectionContext;
            if (context != null && context.Settings != null)
            {
                _monitoringTimer.Interval = TimeSpan.FromMinutes(context.Settings.Timer);
            }
            // Without internet no scanner is made and the timer keeps running, so the next tick
            // tries again.
            if (NetworkManager.Current.CheckInternetConnection())
            {
                CreateScanner();
            }
        }
        /// <summary>
        /// Handles the <see cref="PicasaScanner"/> completion.
        /// </summary>
        private void HandleScanCompleted()
        {
            // The scanner calls this on its worker thread; the work is posted to the dispatcher so
            // _scanner and the timer are only touched there.
            Action action = () =>
                {
                    DisposeScanner();
                    if (IsStarted)
                    {
                        // A stopped source does not restart the timer; OnStopped has already
                        // stopped it.
                        _monitoringTimer.Start();
                    }
                };
            Dispatcher.BeginInvoke(action);
        }
        /// <summary>
        /// Finds an album whose title matches folderpath, ignoring case. If it exists, it is added
        /// to or enabled in the local selection. Otherwise a new album is inserted on the server
        /// and recorded as an empty folder. A successful run then drops any running scan and forces
        /// an immediate rescan.
        /// </summary>
        protected override void OnCreateFolder(string folderpath, CancellationToken cancellationToken)
        {
            base.OnCreateFolder(folderpath, cancellationToken);
            Connection connection = GetConnection();
            if (!connection.IsReady)
            {
                return;
            }
            try
            {
                // No checked album means a full scan of every album; in that mode folder
                // selections are not persisted.
                bool isFullScan = !_connectionContext.Albums.Any(a => a.IsChecked);
                AlbumQuery picasaQuery = new AlbumQuery(PicasaQuery.CreatePicasaUri(connection.Api.Credentials.Username));
                PicasaFeed feed = connection.Api.Query(picasaQuery);
                AtomEntry entry = feed.Entries.FirstOrDefault(e => StringComparer.OrdinalIgnoreCase.Equals(e.Title.Text, folderpath));
                // The album id is the last '/' segment of the entry's id URI; an id URI ending in
                // "/albumid/42" yields "42".
                string[] splits = entry != null ? entry.Id.Uri.ToString().Split(new[] { '/' }) : null;
                string albumId = splits != null ? splits.LastOrDefault() : null;
                // No matching entry, or an empty last segment, sends the code to the creation
                // branch.
                bool isCreated = !string.IsNullOrEmpty(albumId);
                if (isCreated)
                {
                    PicasaAlbum album = _connectionContext.Albums.FirstOrDefault(a => a.Id == albumId);
                    // An album missing from the local list counts as disabled, just like an
                    // unchecked one.
                    bool albumMarkedAsDisabled = album != null ? !album.IsChecked : true;
                    // The Yes/No question is only asked when a subset of albums is selected, since
                    // a full scan covers the album anyway; answering No leaves everything
                    // unchanged and skips the rescan.
                    if (albumMarkedAsDisabled && !isFullScan)
                    {
                        MessageBoxResult result = Helper.GetService<IMessageDialogService>().Show(string.Format(Properties.Resources.AlbumAlreadyExists, folderpath),
                 Application.Current.MainWindow.Title, MessageBoxButton.YesNo, MessageBoxImage.Asterisk, MessageBoxResult.OK);
                        if (result == MessageBoxResult.No)
                        {
                            return;
                        }
                    }
                    if (album == null)
                    {
                        // SaveFolders runs before the album is added; in full-scan mode it returns
                        // without persisting anything.
                        SaveFolders(albumId, isFullScan);
                        _connectionContext.Albums.Add(new PicasaAlbum { Id = albumId, Name = folderpath, IsChecked = true });
                    }
                    else if (!album.IsChecked)
                    {
                        // In full-scan mode the album stays unchecked, which keeps "nothing
                        // checked" meaning "scan all".
                        album.IsChecked = !isFullScan;
                        SaveFolders(albumId, isFullScan);
                    }
                }
                else
                {
                    // A new album entry carrying only the title is posted to the account's album
                    // feed URI.
                    AlbumEntry entryTemp = new AlbumEntry();
                    entryTemp.Title.Text = folderpath;
                    AlbumEntry albumEntry = entryTemp;
                    Uri albumPostUri = new Uri(PicasaQuery.CreatePicasaUri(PicasaHelper.GetUserId(connection.Api)));
                    PicasaEntry picasaEntry = connection.Api.Insert(albumPostUri, albumEntry);
                    splits = picasaEntry != null ? picasaEntry.Id.Uri.ToString().Split(new[] { '/' }) : null;
                    albumId = splits != null ? splits.LastOrDefault() : null;
                    // A null result from Insert returns before any local state changes and before
                    // the rescan.
                    if (picasaEntry == null)
                    {
                        return;
                    }
                    // Uses the same "author\album" form the scanner gives album directories; an
                    // author "owner" and folder "Trips" give "owner\Trips".
                    string path = string.Concat(picasaEntry.Authors[0].Name, '\\', folderpath);
                    Media media = Media.CreateEmpty(path, this, path);
                    // The empty-folder placeholder is added and invalidated only once per path.
                    if (!EmptyFolderMediasPath.Contains(path))
                    {
                        EmptyFolderMediasPath.Add(path);
                        InvalidateMedia(media);
                    }
                    AddedFolder = path;
                    SaveFolders(albumId, isFullScan);
                    // The new album is checked only when a selection already exists; with a full
                    // scan it is scanned anyway.
                    _connectionContext.Albums.Add(new PicasaAlbum { Id = albumId, Name = folderpath, IsChecked = !isFullScan });
                }
                // The running scan is discarded and a zero-interval tick starts a new scan that
                // sees the change.
                DisposeScanner();
                _monitoringTimer.Interval = TimeSpan.Zero;
                _monitoringTimer.Start();
            }
            catch (LoggedException exc)
            {
            }
            catch (WebException)
            {
            }
        }
        /// <summary>
        /// Session save album names.
        /// </summary>
        /// <param name="albumId">The album identifier</param>
        /// <param name="isFullScan">The is full scan status</param>
        private void SaveFolders(string albumId, bool isFullScan)
        {
            // A full scan persists nothing, because an empty selection already means every album.
            if (isFullScan)
            {
                return;
            }
            PicasaSetting setting = _connectionContext.Settings;
            // Appends ",id" and then strips leading commas: "" becomes "42", and "7" becomes
            // "7,42".
            setting.Folders += "," + albumId;
            _connectionContext.Settings.Folders = _connectionContext.Settings.Folders.TrimStart(new[] { ',' });
            var picasaSetting = Database.PicasaSettings.FirstOrDefault(fs => fs.SourceId == Source.Id);
            // Copies the list onto this source's stored setting row and persists it; this row is
            // assumed to exist.
            picasaSetting.Folders = _connectionContext.Settings.Folders;
            Database.SaveChanges();
        }
        /// <summary>
        /// Deletes every album whose title matches folderpath, ignoring case. For each deleted
        /// album it retires the local media in that album and drops its empty-folder record.
        /// </summary>
        protected override void OnDeleteFolder(string folderpath, CancellationToken cancellationToken)
        {
            base.OnDeleteFolder(folderpath, cancellationToken);
            Connection connection = GetConnection();
            if (!connection.IsReady)
            {
                return;
            }
            try
            {
                AlbumQuery picasaQuery = new AlbumQuery(PicasaQuery.CreatePicasaUri(connection.Api.Credentials.Username));
                PicasaFeed feed = connection.Api.Query(picasaQuery);
                foreach (AtomEntry entry in feed.Entries)
                {
                    if (StringComparer.OrdinalIgnoreCase.Equals(entry.Title.Text, folderpath))
                    {
                        // The server deletion comes first; a WebException here is caught and
                        // leaves the local state unchanged.
                        entry.Delete();
                        string path = string.Concat(entry.Authors[0].Name, '\\', folderpath);
                        foreach (ElementInstance instance in Instances)
                        {
                            // Matches only media whose single path element is that album's
                            // "author\album" directory, the form the scanner assigns to the user's
                            // own albums.
                            if (instance.Filepath.Length == 1 && StringComparer.OrdinalIgnoreCase.Equals(instance.Filepath[0], path))
                            {
                                // Medias is locked the same way the scanner locks it, so this
                                // removal cannot interleave with a scan's updates.
                                lock (Medias)
                                {
                                    // Flagging as deleted, removing from Medias and queuing for
                                    // the inspector is the same sequence the scanner uses to
                                    // retire photos.
                                    instance.Media.SourceData.IsDeleted = true;
                                    Medias.Remove(instance.Media.Uri);
                                    InspectorQueue.Enqueue(instance.Media);
                                }
                            }
                        }
                        EmptyFolderMediasPath.Remove(path);
                    }
                }
            }
            catch (LoggedException exc)
            {
            }
            catch (WebException)
            {
            }
        }
        protected override void OnIsPresentChanged()
        {
            base.OnIsPresentChanged();
            // A scanner is discarded as soon as the source becomes absent or is no longer started.
            if (!IsPresent || !IsStarted)
            {
                DisposeScanner();
            }
        }
        protected override void OnLocateMedia(ElementInstance instance)
        {
            // Builds a web address from Source.Uri, the user and photo ids taken from the media
            // URI, and the album name with spaces removed; a path "owner\My Trip" gives "MyTrip"
            // as the album part.
            string userId = PicasaHelper.GetUserId(instance.Media.Uri.Split(new[] { '/' }));
            string photoId = PicasaHelper.GetPhotoId(instance.Media.Uri.Split(new[] { '/' }));
            string album = instance.Media.Filepath[0].Split("\\".ToCharArray())[1];
            album = album.Replace(" ", "");
            string url = Source.Uri + userId + '/' + album + '#' + photoId;
            System.Diagnostics.Process.Start(url);
        }
        /// <summary>
        /// Makes a media with no URI whose Filepath and Filename come from the target;
        /// "C:\out\a.jpg" gives Filepath ["C:\out"] and Filename "a.jpg".
        /// </summary>
        protected override Media OnSaveAs(string filename)
        {
            return new Media(Database.GetNextMediaId(), this, null)
            {
                Filepath = new[] {
                Path.GetDirectoryName(filename)
            },
                Filename = Path.GetFileName(filename)
            };
        }
        protected override void OnStarted()
        {
            base.OnStarted();
            // The context is created once from this source's stored setting; without a setting the
            // method returns without signing in.
            if (ConnectionContext == null)
            {
                PicasaSetting setting = Database.PicasaSettings.FirstOrDefault(fs => fs.SourceId == Source.Id);
                if (setting == null)
                {
                    return;
                }
                ConnectionContext = new PicasaContext(setting);
            }
            OnlineUserName = ConnectionContext.Settings.Username;
            // An already signed-in context goes straight to the sign-in handler; otherwise SignIn
            // raises SignInCompleted, which reaches the same handler.
            if (ConnectionContext.IsSignedIn)
            {
                HandlePicasaContextSignInCompleted(null, null);
            }
            else
            {
                ConnectionContext.SignIn();
            }
        }
        protected override void UpdateIsPresent()
        {
            // Presence requires an available network, a started source and a signed-in context
            // with an API.
            IsPresent = NetworkManager.IsNetworkAvailable && IsStarted && GetConnection().IsReady;
        }
        protected override void OnStopped()
        {
            base.OnStopped();
            // The timer is stopped before the scanner is disposed, so no tick can create a new
            // scanner afterwards.
            _monitoringTimer.Stop();
            DisposeScanner();
        }
        /// <summary>
        /// Register to Picasa. 
        /// </summary>
        public static void Register()
        {
            string registerUrl = "https://www.google.com/accounts/NewAccount?hl=en_US&continue=http://picasaweb.google.com/lh/login%3Fcontinue%3Dhttp%253A%252F%252Fpicasaweb.google.com%252Fhome&followup=http://picasaweb.google.com/lh/login%3Fcontinue%3Dhttp%253A%252F%252Fpicasaweb.google.com%252Fhome&service=lh2&ltmpl=gp&passive=true";
            System.Diagnostics.Process.Start(registerUrl);
        }
        /// <summary>
        /// Gets a value that indicates whether the <see cref="MediaSource"/> supports the folder creation for online source or not.
        /// </summary>
        public override bool CanCreateFolder
        {
            get { return true; }
        }
        /// <summary>
        /// Gets a value that indicates whether the <see cref="MediaSource"/> can perform deletions or not.
        /// </summary>
        public override bool CanDelete
        {
            get { return true; }
        }
        /// <summary>
        /// Gets a value that indicates whether the <see cref="MediaSource"/> supports the folder deletion for online source or not.
        /// </summary>
        public override bool CanDeleteFolder
        {
            get { return true; }
        }
        /// <summary>
        /// Gets a value that indicates whether the <see cref="MediaSource"/> can perform locates or not.
        /// </summary>
        public override bool CanLocate
        {
            get { return true; }
        }
        /// <summary>
        /// Gets a value that indicates whether the <see cref="MediaSource"/> can perform renames or not.
        /// </summary>
        public override bool CanRename
        {
            get { return true; }
        }
        /// <summary>
        /// Gets a value that indicates whether the source can perform rotations or not.
        /// </summary>
        public override bool CanRotate
        {
            get { return true; }
        }
        /// <summary>
        /// Gets a value that indicates whether the Media can perform saves  with an overwrite option or not.
        /// </summary>
        public override bool CanSaveOverwrite
        {
            get { return true; }
        }
        /// <summary>
        /// Gets a value that indicates whether the Source supports the upload facility or not.
        /// </summary>
        public override bool CanUpload
        {
            get { return true; }
        }
        /// <summary>
        /// The setter moves the sign-in and async-operation handlers from the old context and its
        /// API to the new one, so a replaced context no longer reaches this source. Assigning the
        /// same instance again does nothing, which prevents double subscription.
        /// </summary>
        public PicasaContext ConnectionContext
        {
            get
            {
                return _connectionContext;
            }
            set
            {
                if (value == _connectionContext)
                {
                    return;
                }
                if (_connectionContext != null)
                {
                    _connectionContext.SignInCompleted -= HandlePicasaContextSignInCompleted;
                    _connectionContext.PicasaApi.AsyncOperationCompleted -= HandlePicasaAsyncOperationCompleted;
                    _connectionContext.PicasaApi.AsyncOperationProgress -= HandlePicasaAsyncOperationProgress;
                }
                _connectionContext = value;
                if (value == null)
                {
                    return;
                }
                value.SignInCompleted += HandlePicasaContextSignInCompleted;
                value.PicasaApi.AsyncOperationCompleted += HandlePicasaAsyncOperationCompleted;
                value.PicasaApi.AsyncOperationProgress += HandlePicasaAsyncOperationProgress;
            }
        }
        /// <summary>
        /// Represents a thread-safe picasa connection.
        /// </summary>
        internal struct Connection
        {
            /// <summary>
            /// Api and IsReady are captured together from a single read of the context.
            /// </summary>
            public readonly PicasaService Api;
            public readonly bool IsReady;
            public Connection(bool isReady, PicasaService api)
            {
                Api = api;
                // A missing API makes the connection not ready, even when the account reports it
                // is signed in.
                IsReady = isReady && api != null;
            }
        }
    }
}
