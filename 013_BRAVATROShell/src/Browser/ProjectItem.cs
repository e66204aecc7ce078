using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;
using Telranix.MediaExpert.Browser;
using Telranix.MediaExpert.Browser.Caching;
using Telranix.MediaExpert.Browser.Indexing;
using Telranix.MediaExpert.Editor;
using Telranix.MediaExpert.Editor.FileTypes;
using Telranix.MediaExpert.Editor.Helpers;

namespace BRAVATRO.Shell.Browser
{
    /// <summary>
    /// A photo in the project tray: a browser element instance (or a document made in the editor), its download
    /// into the cache, and the document being edited. Uri, Id, IsPinned and Filename are what a saved tray keeps.
    /// </summary>
    public sealed class ProjectItem : INotifyPropertyChanged
    {
        private ElementInstance _elementInstance;
        private Document _document;
        private BitmapSource _thumbnail;
        private bool _isPinned, _isInEdition, _isDownloaded;
        private string _filename;

        public ProjectItem() { Id = Guid.NewGuid(); }

        public ProjectItem(ElementInstance elementInstance) : this() { ElementInstance = elementInstance; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Raised when <see cref="Reset"/> has put the item back to its unedited state.</summary>
        public event EventHandler ResetCompleted;

        public Guid Id { get; set; }

        /// <summary>The cache id of the element instance (its number), else a file path.</summary>
        public string Uri { get; set; }

        public string Filename { get { return _filename; } set { _filename = value; OnChanged("Filename"); } }

        public bool IsPinned { get { return _isPinned; } set { _isPinned = value; OnChanged("IsPinned"); } }

        [XmlIgnore]
        public ElementInstance ElementInstance
        {
            get { return _elementInstance; }
            set
            {
                _elementInstance = value;
                if (value != null)
                {
                    Uri = value.Id.ToString();
                    Filename = value.Filepath != null && value.Filepath.Length > 0 ? value.ToString() : value.Filename;
                    PixelWidth = value.PixelWidth;
                    PixelHeight = value.PixelHeight;
                    // A media selected while not shown in the browse list (Ctrl+A, a Shift range, the tray loaded at start) has no thumbnail loaded yet.
                    _thumbnail = _thumbnail ?? value.Thumbnail ?? value.MediaSource.ThumbnailDatabase.LoadThumbnail(value);
                    IsDownloaded = !string.IsNullOrEmpty(JobService.Current.CacheService.GetFilePath(Uri));
                }
                OnChanged("ElementInstance");
            }
        }

        [XmlIgnore]
        public MediaSource MediaSource { get { return _elementInstance == null ? null : _elementInstance.MediaSource; } }

        [XmlIgnore]
        public Document Document { get { return _document; } set { _document = value; OnChanged("Document"); } }

        [XmlIgnore]
        public bool IsDirty { get { return _document != null && _document.IsDirty; } }

        [XmlIgnore]
        public bool IsInEdition { get { return _isInEdition; } set { _isInEdition = value; OnChanged("IsInEdition"); } }

        [XmlIgnore]
        public bool IsDownloaded { get { return _isDownloaded; } set { _isDownloaded = value; OnChanged("IsDownloaded"); } }

        [XmlIgnore]
        public Job DownloadJob { get; private set; }

        [XmlIgnore]
        public FileType FileType { get; set; }

        [XmlIgnore]
        public bool IsResized { get; set; }

        [XmlIgnore]
        public bool IsChanged { get; set; }

        [XmlIgnore]
        public int Reference { get; set; }

        [XmlIgnore]
        public BitmapSource Thumbnail { get { return _thumbnail; } set { _thumbnail = value; OnChanged("Thumbnail"); } }

        [XmlIgnore]
        public int PixelWidth { get; set; }

        [XmlIgnore]
        public int PixelHeight { get; set; }

        /// <summary>The file holding the edits of a document that was closed while still in the tray.</summary>
        [XmlIgnore]
        public string TemporaryNgmFilename { get; private set; }

        public void Pin() { IsPinned = true; }

        public void Unpin() { IsPinned = false; }

        /// <summary>Copies the element's file into the cache on a worker thread (an online one through its source);
        /// <see cref="JobService.JobCompleted"/> tells when it is there.</summary>
        public void Download()
        {
            if (_elementInstance == null || IsDownloaded || DownloadJob != null) { return; }
            var jobService = JobService.Current;
            var elementInstance = _elementInstance;
            var dispatcher = System.Windows.Application.Current.Dispatcher;
            bool isOnline = elementInstance.MediaSource.Source.IsOnline;
            string localFile = Filename;
            string uri = Uri;
            DownloadJob = new Job(jobService, elementInstance, job => {
                try
                {
                    if (isOnline)
                    {
                        using (var stream = jobService.CacheService.GetWriteStream(uri, Path.GetExtension(elementInstance.Filename), job.CancellationToken))
                        {
                            // The element and its source belong to the UI thread; the source's inspector does the transfer.
                            dispatcher.Invoke(new Action(() => elementInstance.Load(stream)));
                        }
                    }
                    else
                    {
                        jobService.CacheService.AddCacheItemFromExistingFile(uri, localFile);
                    }

                    if (job.State == JobState.Cancelled) { return; }
                    var path = jobService.CacheService.GetFilePath(uri);
                    // The job ends on the UI thread: the JobService's listeners (commands, notice panes) expect it.
                    dispatcher.BeginInvoke(new Action(() => {
                        if (isOnline && path != null) { Filename = path; }
                        IsDownloaded = !string.IsNullOrEmpty(path);
                        DownloadJob = null;
                        job.State = JobState.Completed;
                    }));
                }
                catch (IOException)
                {
                    dispatcher.BeginInvoke(new Action(() => job.State = JobState.Cancelled));
                }
            }, true);
            var downloadJob = DownloadJob;
            ThreadPool.QueueUserWorkItem(o => downloadJob.Process());
        }

        public void CancelDownload()
        {
            var job = DownloadJob;
            DownloadJob = null;
            if (job != null && (job.State == JobState.Pending || job.State == JobState.Running)) { job.State = JobState.Cancelled; }
        }

        /// <summary>Keeps the edited picture of a closing document so the item can be edited again later.</summary>
        public void SaveTemporaryNgmFile(Document document, BitmapSource bitmapSource)
        {
            if (bitmapSource == null) { return; }
            if (string.IsNullOrEmpty(TemporaryNgmFilename))
            {
                TemporaryNgmFilename = Path.Combine(Path.GetTempPath(), Id.ToString("N") + ".ngm");
            }

            Save(bitmapSource, TemporaryNgmFilename, FileTypesService.Current.GetFileType(typeof(PngFileType)));
            OnChanged("TemporaryNgmFilename");
        }

        public Document LoadTemporaryNgmFile()
        {
            var args = FileTypesService.Current.GetFileType(typeof(PngFileType)).Load(TemporaryNgmFilename);
            var document = Document.Create(args.BitmapSource, args.BitmapMetadata);
            document.Filename = Filename;
            return document;
        }

        /// <summary>Writes the whole picture, edits included, to <paramref name="filename"/> in the type its extension names.</summary>
        public void SaveFullBitmapSource(string filename)
        {
            var fileType = FileTypesService.Current.GetFileTypeFromFilename(filename);
            Save(GetFullBitmapSource(), filename, fileType);
        }

        /// <summary>A file of the given type holding the whole picture: the item's own file when it is of that type and
        /// unedited, else a temporary file written from the edits.</summary>
        public string GetFullBitmapSourceFilename(FileType fileType)
        {
            bool isEdited = _document != null || !string.IsNullOrEmpty(TemporaryNgmFilename);
            if (!isEdited && !string.IsNullOrEmpty(Filename) && File.Exists(Filename)
                && FileTypesService.Current.GetFileTypeFromFilename(Filename) == fileType)
            {
                return Filename;
            }

            var bitmapSource = GetFullBitmapSource();
            if (bitmapSource == null) { return null; }
            var extension = FileTypesService.Current.FileTypesDictionary.FirstOrDefault(p => p.Value == fileType).Key ?? ".png";
            var path = Path.Combine(Path.GetTempPath(), Id.ToString("N") + extension);
            Save(bitmapSource, path, fileType);
            return path;
        }

        /// <summary>Drops the edits: the temporary file goes and, with <paramref name="closeDocument"/>, the document
        /// too; then <see cref="ResetCompleted"/> is raised.</summary>
        public void Reset(bool closeDocument)
        {
            if (!string.IsNullOrEmpty(TemporaryNgmFilename) && File.Exists(TemporaryNgmFilename)) { File.Delete(TemporaryNgmFilename); }
            TemporaryNgmFilename = null;
            if (closeDocument)
            {
                if (_document != null && EditorContext.Current.Document == _document) { EditorContext.Current.Document = null; }
                Document = null;
                IsInEdition = false;
            }

            var handler = ResetCompleted;
            if (handler != null) { handler(this, EventArgs.Empty); }
        }

        private BitmapSource GetFullBitmapSource()
        {
            if (_document != null) { return BitmapSourceHelper.Rasterize(_document, null, _document.DpiX, _document.DpiY); }
            if (!string.IsNullOrEmpty(TemporaryNgmFilename) && File.Exists(TemporaryNgmFilename))
            {
                return FileTypesService.Current.GetFileType(typeof(PngFileType)).Load(TemporaryNgmFilename).BitmapSource;
            }

            if (string.IsNullOrEmpty(Filename) || !File.Exists(Filename)) { return null; }
            return FileTypesService.Current.GetFileTypeFromFilename(Filename).Load(Filename).BitmapSource;
        }

        private static void Save(BitmapSource bitmapSource, string filename, FileType fileType)
        {
            using (var stream = new FileStream(filename, FileMode.Create, FileAccess.Write))
            {
                fileType.Save(stream, bitmapSource);
            }
        }

        private void OnChanged(string propertyName)
        {
            IsChanged = true;
            var handler = PropertyChanged;
            if (handler != null) { handler(this, new PropertyChangedEventArgs(propertyName)); }
            var collection = System.Windows.Application.Current == null ? null : ProjectItemCollection.Current;
            if (collection != null && collection.Contains(this)) { collection.DelayProjectItemChanged.Invalidate(); }
        }
    }
}
