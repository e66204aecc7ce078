/*
 * Builds a gallery of photos from the photo service's cached list, plus the image files in the
 * focused file's folder, and keeps full-size images loaded only near the photo the user selects.
 * Init resets state, creates the wake-up event and the cache worker thread, and starts
 * BuildGallery on a background thread. BuildGallery links every Photo to its neighbours and loads
 * thumbnails around the focus. Start must follow Init to run the cache worker. After that,
 * ObtainPhoto posts a command through _cmd and _obtain and wakes the worker, and Stop posts the
 * exit command. Photos, the command fields and the current photo are shared across threads under
 * Locker, and results reach the UI through Receiver callbacks.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Telranix.MediaExpert.Print;
using Telranix.MediaExpert.Editor.Helpers;

namespace Telranix.MediaExpert.Viewer
{
    public class PhotoGallery: Control 
    {
        /// <summary>
        /// Thumbnails are decoded to this pixel width, and for rotated photos it is also both sides
        /// of the bounding size.
        /// </summary>
        internal const int ThumbnailWidth = 160;
        /// <summary>
        /// Number of neighbours on each side of the selected photo that get a positive loading
        /// reference: with 2, distance 1 scores 2 and distance 2 scores 1.
        /// </summary>
        internal const int CacheWeight = 2;

        /// <summary>
        /// Ordered list of Photo objects used by the UI, the build thread and the cache worker;
        /// additions and removals are made under Locker.
        /// </summary>
        internal ArrayList Photos;

        /// <summary>
        /// -1 means no id; matching by id is only attempted when this is zero or more.
        /// </summary>
        internal long FocusId = -1;
        internal string FocusFilename;
        /// <summary>
        /// Checked on every step of LoadThumnails so Stop can cut a thumbnail pass short.
        /// </summary>
        internal bool ObtainThumbnail;
        /// <summary>
        /// Keeps the cache worker looping; Start sets it and Stop clears it.
        /// </summary>
        internal bool Loop;

        internal Thread BuildGalleryThread;
        internal bool BrowserLaunch;

        public int Count { get; set; }
        public string Folder { get; set; }
        public int FocusFileIndex { get; set; }
        public IPhotoGalleryEventReceiver Receiver { get; set; }

        /// <summary>
        /// Command handed from callers to the cache worker through _cmd.
        /// </summary>
        private enum CmdEnum
        {
            CmdNone,
            CmdObtain,
            CmdExit
        }

        /// <summary>
        /// Auto-reset, so each Set releases exactly one wait of the worker, which then reads _cmd.
        /// </summary>
        private EventWaitHandle _cmdEvent;
        private Thread _cacheThread;
        private CmdEnum _cmd;
        /// <summary>
        /// Photo requested by ObtainPhoto; the worker takes it and sets it back to null.
        /// </summary>
        private Photo _obtain;

        /// <summary>
        /// Same object is passed to every Photo it creates, so photo state and gallery lists share
        /// one lock.
        /// </summary>
        internal object Locker;

        public PhotoService PhotoService { get; set; }

        /// <summary>
        /// Last photo passed to ObtainPhoto, or the first default photo if none was obtained yet.
        /// </summary>
        private Photo CurrentWorkingPhoto { get; set; }

        public PhotoGallery()
        {
            CurrentWorkingPhoto = null;
            Photos = new ArrayList();
            Locker = new object();
        }


        private void Clear()
        {
            if (Photos != null)
            {
                Photos.Clear();
            }
        }

        private delegate BitmapImage GetThumbnailInvoke(Photo photo);

        public void OnPhotoDownloadCompleted(string elementFilename, BitmapSource image, string downloadedFilename, long id)
        {
            // A negative id means the download is matched by filename, ignoring case; otherwise it
            // is matched by id only.
            var photo = id < 0 ? Photos.OfType<Photo>().FirstOrDefault(item => string.Compare(item.Filename, elementFilename, true) == 0) : Photos.OfType<Photo>().FirstOrDefault(item => item.Id == id);

            if(photo==null)
            {
                return;
            }

            if(image==null)
            {
                // A null image marks the photo as failed and skips printing and the Receiver
                // update.
                photo.OpenFailed = true;
                return;
            }

            // Printing was set by PrintPhoto for online photos, so the pending print uses the file
            // that was just downloaded.
            if (photo.Printing)
            {
                photo.Printing = false;
                var printer = new ImagePrinter();
                printer.PrintImage(downloadedFilename);
            }

            Receiver.OnPhotoOriginChanged(photo, image);
        }

        /// <summary>
        /// Requires a non-null filename. When not launched from a browser, the folder of that file
        /// must exist, or the method returns before BuildGallery starts. The cache thread is only
        /// created here, so Start works only after Init.
        /// </summary>
        public void Init(string filename, bool bBrowserLaunch, long id)
        {
            BrowserLaunch = bBrowserLaunch;

            //
            // retrieve the folder name and the focused filename
            //
            FocusFilename = filename.Trim();
            FocusFilename.ToLower();

            FocusId = id;

            _obtain = null;
            _cmd = CmdEnum.CmdNone;

            // Created unsignaled, so the worker blocks until the first command arrives.
            _cmdEvent = new AutoResetEvent(false);

            _cacheThread = new Thread(DoLoopCache) { IsBackground = true, Priority = ThreadPriority.BelowNormal };
            // The apartment state has to be set before the thread is started.
            _cacheThread.SetApartmentState(ApartmentState.STA);

            if (!BrowserLaunch)
            {
                Folder = Path.GetDirectoryName(FocusFilename);
                if (Folder == null)
                {
                    return;
                }
                    
                if (!Directory.Exists(Folder))
                {
                    return;
                }
            }

            // The list is emptied, so the count reported right after is 0 until BuildGallery
            // reports the real number.
            Clear();


            Count = Photos.Count;
            if (Receiver != null)
            {
                Receiver.OnCountChanged(Count);
            }

            //
            // launching thread
            //
            BuildGalleryThread = new Thread(BuildGallery) { IsBackground = true, Priority = ThreadPriority.BelowNormal };
            BuildGalleryThread.SetApartmentState(ApartmentState.STA);
            BuildGalleryThread.Start();
        }

        /// <summary>
        /// Adds the focused photo as the first list entry, makes it the current working photo if
        /// none is set, and sends its full image to Receiver when the service returns one.
        /// </summary>
        private void LoadDefaultPhoto(CachedPhoto cached)
        {
            var newPhoto = new Photo(Locker)
                {
                    Filename = cached.Filename,
                    Rating = cached.Rating,
                    Gallery = this,
                    Id = cached.Id,
                    CanRotate = cached.CanRotate
                };
            
            lock (Locker)
            {
                Photos.Add(newPhoto);
            }

            var defaultBitmapImage = this.PhotoService.GetBitmapImage(newPhoto.Filename, newPhoto.Id);
            if (CurrentWorkingPhoto == null)
            {
                SetCurrentWorkingPhoto(newPhoto);
            }
            if (Receiver != null && defaultBitmapImage != null)
            {
                Receiver.OnPhotoOriginChanged(newPhoto, defaultBitmapImage);
            }
        }

        /// <summary>
        /// Runs on BuildGalleryThread. The focus photo is added first, and the loop then inserts
        /// earlier photos in front of it and appends later ones. Example: cached [A, B, F, C] with
        /// focus F gives [F], then A at index 0 gives [A, F], then B at index 1 gives [A, B, F]. F
        /// matches at nCount 2, so FocusFileIndex is 2, and C is appended to give [A, B, F, C].
        /// </summary>
        public void BuildGallery()
        {
            var cachedPhotos = this.PhotoService.CachedPhotos;
            if (cachedPhotos == null)
            {
                return;
            }

            if (!BrowserLaunch)
            {
                // look for images in the folder
                var files = Directory.GetFiles(Folder);
                if (files != null)
                {
                    foreach (var file in files)
                    {
                        if (PhotoService.IsImageFile(file))
                        {
                            file.ToLower();
                            var photo = new CachedPhoto {Filename = file, Id = -1};
                            cachedPhotos.Add(photo);
                        }
                    }
                }
            }

            // Stops before any photo is created if the service is being disposed.
            if (this.PhotoService.IsDisposing)
            {
                return;
            }

            if (cachedPhotos.Count > 0)
            {
                // make sure we have a photo to the backing store for the slide show
                if (FocusFilename == null)
                {
                    // With no focus file, the first cached photo becomes the focus.
                    FocusFilename = cachedPhotos[0].Filename;
                    FocusId = cachedPhotos[0].Id;
                }

                LoadDefaultPhoto(this.PhotoService.GetPhoto(FocusFilename, FocusId));

            }

            // Stays 0 if no cached photo matches the focus.
            FocusFileIndex = 0;

            // set up the prev/next links, keeping the photos that come
            // before the focused photo in front of it
            var found = false;
            Photo p1 = null;
            Photo p2 = null;
            int nCount = 0;
            foreach (CachedPhoto photo in cachedPhotos)
            {
                if (this.PhotoService.IsDisposing)
                {
                    return;
                }

                // Filename comparison here is exact and case-sensitive; only the first match is
                // treated as the focus.
                if (!found && (photo.Filename==FocusFilename || (FocusId >= 0 && photo.Id==FocusId)))
                {
                    FocusFileIndex = nCount;
                    found = true;

                    // Reuses the Photo added by LoadDefaultPhoto, which sits at nCount because
                    // every earlier photo was inserted in front of it.
                    p2 = Photos[FocusFileIndex] as Photo;
                }
                else
                {
                    p2 = new Photo(Locker)
                            {
                                Filename = photo.Filename,
                                Rating = photo.Rating,
                                Gallery = this,
                                Id = photo.Id,
                                CanRotate = photo.CanRotate
                            };

                    lock (Locker)
                    {
                        if (found)
                        {
                            Photos.Add(p2);
                        }
                        else
                        {
                            // Inserting at Count - 1 keeps the focus photo last until it is
                            // reached in the loop.
                            Photos.Insert(Photos.Count - 1, p2);
                        }
                    }
                }

                // Links each photo to the previous one in list order; the first photo gets a null
                // previous.
                if(p2!=null)
                    {
                        if (p1 != null)
                        {
                            p1.SetNext(p2);
                        }

                        p2.SetPrevious(p1);

                        p1 = p2;
                        nCount++;
                    }
            }

            Count = Photos.Count;
            if (Receiver != null)
            {
                Receiver.OnCountChanged(Count);
            }

            // Thumbnails are loaded around the focus index before Receiver is told loading is
            // done.
            LoadThumnails(FocusFileIndex);

            if (Receiver!=null)
            {
                Receiver.OnPhotoLoadDone();
            }
        }

        /// <summary>
        /// Returns true at once if a thumbnail exists. Otherwise it tries the EXIF-embedded
        /// thumbnail for offline photos, ignoring any exception, and falls back to GetThumbnail.
        /// The result is stored even when null, and Receiver is notified. It returns false only
        /// when the entry is not a Photo.
        /// </summary>
        private bool LoadThumnail(int idx)
        {

            var photo = Photos[idx] as Photo;
            if (photo == null)
            {
                return false;
            }

            if (photo.Thumbnail != null)
            {
                return true;
            }

            // search exif embedded thumbnail
            BitmapSource originalBitmap = null;
            try
            {
                if (!photo.Online)
                {
                    originalBitmap = PhotoService.GetThumbnailFromExif(photo);    
                }
            }
            catch (Exception)
            {
            }

            if (originalBitmap == null)
            {
                originalBitmap = GetThumbnail(photo);
            }

            photo.Thumbnail = originalBitmap;
            if (Receiver != null)
            {
                Receiver.OnPhotoThumbnailObtained(photo);
            }

            return true;
        }

        private void LoadThumnails(int start)
        {
            ObtainThumbnail = true;

            // Window runs from start - 15 to start + 14, clamped to the list. For example, start 3
            // in a list of 40 covers indices 0 to 17.
            for (int idx = Math.Max(start - 15, 0); idx < Math.Min(start + 15, Photos.Count) && ObtainThumbnail; idx++)
            {
                // An entry that is not a Photo is removed from the list under the lock.
                if (!LoadThumnail(idx))
                {
                    var photo = Photos[idx] as Photo;
                    if (photo != null && Receiver != null)
                    {
                        Receiver.OnPhotoThumbnailObtained(photo);
                    }
                    lock (Locker)
                    {
                        Photos.RemoveAt(idx);
                    }
                }
            }
        }

        /// <summary>
        /// First uses the thumbnail from the service cache, asking the service to build one if it
        /// is missing. Failing that, it decodes the file itself. Any decoding exception ends with
        /// null.
        /// </summary>
        private BitmapSource GetThumbnail(Photo photo)
        {
            var filename = photo.Filename;
            CachedPhoto cachedPhoto = this.PhotoService.GetPhoto(filename, photo.Id);
            if (cachedPhoto != null)
            {
                if (cachedPhoto.Thumbnail == null)
                {
                    this.PhotoService.GetCachedPhotoThumbnail(cachedPhoto);
                }

                if (cachedPhoto.Thumbnail != null)
                {
                    // A width below 1 means the size is not known yet, so it is taken from the
                    // cached photo.
                    if (photo.Width < 1.0)
                    {
                        photo.Height = cachedPhoto.Height;
                        photo.Width = cachedPhoto.Width;
                    }

                    return cachedPhoto.Thumbnail;
                }
            }

            try
            {
                BitmapDecoder cachedPhotoDecoder;
                BitmapFrame cachedPhotoFrame;
                BitmapFrame rtobs;

                // Photos with a non-normal EXIF orientation are decoded from their first frame and
                // rotated or flipped into a 160 by 160 box. If that returns null, the plain decode
                // below is used.
                if (photo.ExifOrientation != ExifOrientation.Normal)
                {
                    cachedPhotoDecoder = BitmapDecoder.Create(new Uri(photo.Filename), BitmapCreateOptions.None, BitmapCacheOption.None);
                    cachedPhotoFrame = cachedPhotoDecoder.Frames[0];
                    rtobs = Editor.Helpers.BitmapSourceHelper.RotateAndFlipFromInternalExifMetadata(cachedPhotoFrame, 0.0, new Size(PhotoGallery.ThumbnailWidth, PhotoGallery.ThumbnailWidth));
                    if (rtobs != null)
                    {
                        return rtobs;
                    }
                }

                var result = new BitmapImage();
                result.BeginInit();
                result.DecodePixelWidth = PhotoGallery.ThumbnailWidth;
                // OnLoad reads the whole image during EndInit, so the file is not held open
                // afterwards.
                result.CacheOption = BitmapCacheOption.OnLoad;
                result.UriSource = new Uri(filename);
                result.EndInit();
                // Freezing lets a bitmap made on this background thread be used from the UI
                // thread.
                result.Freeze();

                photo.Width = result.PixelWidth;
                photo.Height = result.PixelHeight;


                return result;
            }
            catch (Exception) { /*ignore exceptions*/ }

            return null;
        }

        /// <summary>
        /// Clears both loop flags, replaces any pending request with the exit command, and wakes
        /// the worker so it leaves its wait.
        /// </summary>
        public void Stop()
        {
            ObtainThumbnail = false;

            Loop = false;
            lock (Locker)
            {
                _obtain = null;
                _cmd = CmdEnum.CmdExit;
            }

            if (_cmdEvent != null)
            {
                _cmdEvent.Set();
            }
        }


        private delegate bool OnIsCurrentWorkingPhoto(Photo photo);

        public bool IsCurrentWorkingPhoto(Photo photo)
        {
            // Off the UI thread, the call is re-run synchronously on the dispatcher at Send
            // priority, and its result is returned.
            if (!Dispatcher.CheckAccess())
            {
                // called from a non UI thread, use the dispatcher instead
                return (bool)Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, new OnIsCurrentWorkingPhoto(IsCurrentWorkingPhoto), photo);
            }

            lock (Locker)
            {
                // Compares references, not filenames.
                if(CurrentWorkingPhoto == photo)
                {
                    return true;
                }
            }

            return false;
        }

        private void SetCurrentWorkingPhoto(Photo photo)
        {
            lock (Locker)
            {
                CurrentWorkingPhoto = photo;
            }
        }


        /// <summary>
        /// Cancels current downloads, posts the obtain command and wakes the worker. If it is
        /// called again before the worker runs, the newer photo replaces _obtain, so only the
        /// latest request is handled.
        /// </summary>
        public void ObtainPhoto(Photo photo)
        {
            this.PhotoService.CancelAllDownloading();

            lock (Locker)
            {
                _cmd = CmdEnum.CmdObtain;
                _obtain = photo;
            }
            SetCurrentWorkingPhoto(photo);

            _cmdEvent.Set();
        }

        /// <summary>
        /// A thread can only be started once, so Start is meant to be called once per Init.
        /// </summary>
        public void Start()
        {
            Loop = true;
            _cacheThread.Start();
        }

        /// <summary>
        /// This worker thread is responsible for loading and unloading back image 
        /// according to user file selection
        /// </summary>
        private void DoLoopCache()
        {
            while (Loop)
            {

                // Blocks until ObtainPhoto, Stop or the worker itself sets the event.
                _cmdEvent.WaitOne();

                CmdEnum cmd;

                lock (Locker)
                {
                    cmd = _cmd;
                }

                // Loop is checked again after waking, so a Stop issued during the wait ends the
                // loop here.
                if (!Loop)
                {
                    break;
                }

                switch (cmd)
                {
                    case CmdEnum.CmdObtain:
                        {
                            
                                Photo obtain = null;
                                lock (Locker)
                                {
                                    if (_obtain != null)
                                    {
                                        // discard all the image that are far away
                                        var count = Photos.Count;
                                        // Scores each photo by distance from the requested one:
                                        // the requested photo gets 0, near photos get positive
                                        // values, and all others get -1. Example: idx 5 with
                                        // CacheWeight 2 gives index 3 a 1, 4 a 2, 5 a 0, 6 a 2, 7
                                        // a 1, and every other index -1.
                                        var idx = Photos.IndexOf(_obtain);

                                        var start = Math.Max(0, idx - CacheWeight);
                                        var stop = Math.Min(Photos.Count, idx + CacheWeight);
                                        if (start < stop)
                                        {
                                            for (var nCount = 0; nCount < count; nCount++)
                                            {
                                                var photo = Photos[nCount] as Photo;
                                                if (photo != null)
                                                {
                                                    if (nCount == idx)
                                                    {
                                                        photo.SetLoadingRefercence(0);
                                                    }
                                                    else if (nCount >= start && nCount <= stop)
                                                    {
                                                        photo.SetLoadingRefercence(CacheWeight + 1 - Math.Abs(nCount - idx));
                                                    }
                                                    else
                                                    {
                                                        photo.SetLoadingRefercence(-1);
                                                    }
                                                }
                                            }
                                        }

                                        obtain = _obtain;
                                        _obtain = null;

                                        // Thumbnails are refreshed around the new selection while
                                        // the lock is still held.
                                        LoadThumnails(idx);
                                    }

                                    _cmd = CmdEnum.CmdNone;

                                    // Photos scored -1 above have their full images released here.
                                    DiscardAwayPhotos();
                                }

                                if (obtain != null)
                                {
                                    // The requested image is loaded outside the lock so other
                                    // threads can use the list meanwhile.
                                    LoadPhoto(obtain);
                                }

                                // Signals itself so the next pass runs with CmdNone and loads the
                                // neighbours.
                                _cmdEvent.Set();                            
                        }
                        break;

                    case CmdEnum.CmdNone:
                        // find images that has the biggest reference count and load that 
                        var refMax = 0;
                        Photo refPhoto = null;
                        lock (Locker)
                        {
                            foreach (var object1 in Photos)
                            {
                                var photo = (Photo)object1;

                                var refCount = photo.GetLoadingRefercence();
                                if (refCount > refMax)
                                {
                                    refMax = refCount;
                                    refPhoto = photo;
                                }
                            }
                        }

                        if (refPhoto != null && refMax >= 0)
                        {
                            LoadPhoto(refPhoto);

                            // Re-signals only while there was something to load; once nothing
                            // scores above 0, the worker waits for the next command.
                            _cmdEvent.Set();
                        }

                        break;

                    case CmdEnum.CmdExit:
                        //
                        // Clean up
                        //
                        foreach (var object1 in this.PhotoService.CachedPhotos)
                        {
                            var photo = (CachedPhoto)object1;
                            photo.Thumbnail = null;
                        }
                        this.PhotoService.CachedPhotos.Clear();

                        foreach (Photo object2 in Photos)
                        {
                            object2.Dispose();
                        }
                        Photos.Clear();

                        return;
                }
            }
        }




        public void LoadPhoto(Photo photo)
        {
            // Resetting the score to 0 stops the CmdNone pass from picking this photo again.
            lock (Locker)
            {
                photo.SetLoadingRefercence(0);
            }

            // Already loaded photos are not fetched again.
            if (photo.IsLoaded())
            {
                return;
            }

            var image = this.PhotoService.GetBitmapImage(photo.Filename, photo.Id);
            if (image != null)
            {
                Receiver.OnPhotoOriginChanged(photo, image);
            }

        }

        /// <summary>
        /// Called while the worker already holds Locker, which the same thread can enter again.
        /// Every photo scored -1 is reset to 0 and Receiver gets a null image for it. A full
        /// garbage collection runs only if at least one of them was loaded.
        /// </summary>
        private void DiscardAwayPhotos()
        {
            var photoCount = 0;

            lock (Locker)
            {
                foreach (var object1 in Photos)
                {
                    var photo = (Photo)object1;
                    if (photo.GetLoadingRefercence() < 0)
                    {
                        photo.SetLoadingRefercence(0);
                        if (photo.IsLoaded())
                        {
                            photoCount++;
                        }

                        if (Receiver != null)
                        {
                            Receiver.OnPhotoOriginChanged(photo, null);
                        }
                    }
                }
            }

            if (photoCount > 0)
            {
                GC.Collect();
            }
        }

        /// <summary>
        /// Online photos are flagged and downloaded, and printing then happens in
        /// OnPhotoDownloadCompleted. Offline photos are printed straight from their file. Nothing
        /// happens if the service has no cached entry.
        /// </summary>
        public void PrintPhoto(Photo photo)
        {
            var cachedPhoto = this.PhotoService.GetPhoto(photo.Filename, photo.Id);
            if(cachedPhoto == null)
            {
                return;
            }

            if(cachedPhoto.IsOnline)
            {
                photo.Printing = true;
                this.PhotoService.Download(photo.Filename, photo.Id);
            }
            else
            {
                var printer = new ImagePrinter();
                printer.PrintImage(photo.Filename);
            }
        }

        public void EditPhoto(Photo photo)
        {
            this.PhotoService.Edit(photo.Filename, photo.Id);
        }

        /// <summary>
        /// Returns the in-memory rating from the service cache, or 0 when the photo is not cached.
        /// </summary>
        public int GetPhotoRate(Photo photo)
        {
            var cachedPhoto = this.PhotoService.GetPhoto(photo.Filename, photo.Id);
            if (cachedPhoto == null)
            {
                return 0;
            }

            return cachedPhoto.Rating;
        }

        /// <summary>
        /// Changes only the cached rating in memory; ApplyChanges writes it out.
        /// </summary>
        public void RatePhoto(Photo photo, int value)
        {
            {
                var cachedPhoto = this.PhotoService.GetPhoto(photo.Filename, photo.Id);
                if (cachedPhoto == null)
                {
                    return;
                }

                cachedPhoto.Rating = value;
            }
        }

        ///<summary>
        /// Apply changes to the file
        ///</summary>
        public void ApplyChanges()
        {
            // For each photo, a non-zero angle, truncated to an int, is sent to the service as a
            // rotation, and the cached rating, if any, is written with SetRate.
            foreach (Photo photo in Photos)
            {
                var angle = (int) photo.Angle;
                if (angle != 0)
                {
                    this.PhotoService.Rotate(photo.Filename, photo.Id, angle);
                }

                var cachedPhoto = this.PhotoService.GetPhoto(photo.Filename, photo.Id);
                if(cachedPhoto!=null)
                {
                    this.PhotoService.SetRate(photo.Filename, photo.Id, cachedPhoto.Rating);
                }
            
            }
        }
        
    }
}
