using System.Linq;
using Telranix.AldeTro.DesignSurface.Models;
using Telranix.Core;
using System.Windows.Threading;
using System.Net;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using System.Windows.Controls;

namespace Telranix.AldeTro.DesignSurface.ViewModels
{
    /// <summary>
    /// MetafileDocumentNode but for 2d elements
    /// </summary>
    public class MetafileElement : Base2DElement
    {
        #region Fields

        /// <summary>
        /// The _image brush
        /// </summary>
        private ImageBrush _imageBrush;
        /// <summary>
        /// The _visual brush
        /// </summary>
        private VisualBrush _visualBrush;
        /// <summary>
        /// The _is downloading
        /// </summary>
        private bool _isDownloading;
        /// <summary>
        /// The _download progress
        /// </summary>
        private int _downloadProgress;

        /// <summary>
        /// The _thumbnail
        /// </summary>
        private BitmapSource _thumbnail;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the metafile document node.
        /// </summary>
        /// <value>The metafile document node.</value>
        protected MetafileDocumentNode MetafileDocumentNode
        {
            // This is null when DocumentNode is not a MetafileDocumentNode, and Path, Stretch and
            // IsAsync then throw.
            get { return DocumentNode as MetafileDocumentNode; }
        }

        /// <summary>
        /// Gets or sets the path of the file
        /// </summary>
        public string Path
        {
            get { return MetafileDocumentNode.Path; }
            set
            {
                // Setting Path does not drop the loaded brushes, so the new file shows only after
                // Refresh.
                if (MetafileDocumentNode.Path != value)
                {
                    MetafileDocumentNode.Path = value;
                    OnPropertyChanged("Path");
                }
            }
        }

        /// <summary>
        /// Refreshes the brush.
        /// </summary>
        public void Refresh()
        {
            // Clearing both brushes makes the next VisualBrush read start a new load.
            _imageBrush = null;
            _visualBrush = null;
            OnPropertyChanged("VisualBrush");
        }

        /// <summary>
        /// Handles requests resulting from a GetClipart request
        /// </summary>
        /// <param name="res">The res.</param>
        private void DoLoad2(DownloadResult<Canvas> res)
        {
            // On success _imageBrush is cleared, so the getter returns the visual brush. On
            // failure a non-null image brush takes precedence over the emptied visual brush.
            if (res.Error == null)
            {
                _imageBrush = null;
                // The transparent background makes the whole canvas area, not just its drawn
                // shapes, set the brush content bounds. ClipToBounds cuts off children that reach
                // beyond it.
                res.Result.ClipToBounds = true;
                res.Result.Background = Brushes.Transparent;
                _visualBrush.Visual = res.Result;
                _visualBrush.Stretch = Stretch;
                OnPropertyChanged("VisualBrush");
                IsDownloading = false;
            }
            else
            {
                // ViewModel must be a PrintViewModel, because every failure path casts it to set
                // NeedsRefresh.
                _imageBrush = new ImageBrush();
                _visualBrush.Visual = null;
                IsDownloading = false;
                ((PrintViewModel)ViewModel).NeedsRefresh = true;
                var ex = res.Error;
                var sex = ex as WebException;
                // Only a name-resolution failure shows the disconnected picture; any other error
                // shows the generic error picture.
                if (sex != null && sex.Status == WebExceptionStatus.NameResolutionFailure)
                {
                    _imageBrush.ImageSource = new BitmapImage(UriHelper.MakePackUri("Images/disconnected.png", typeof(ImageElement).Assembly));
                    OnPropertyChanged("VisualBrush");
                    return;
                }
                _imageBrush.ImageSource = new BitmapImage(UriHelper.MakePackUri("Images/error.png", typeof(ImageElement).Assembly));
                OnPropertyChanged("VisualBrush");

            }
        }

        /// <summary>
        /// Executes after clipart file file has been retrieved
        /// </summary>
        /// <param name="result">FileSystemResult</param>
        private void DoLoad(FileSystemResult<FSClipart> result)
        {
            // Results arriving after disposal are ignored.
            if (!IsDisposed)
            {
                if (!result.HasError)
                {
                    // async
                    if (IsAsync)
                    {
                        // IsDownloading stays true until DoLoad2 runs.
                        result.Result.GetClipartAsync(res => { DoLoad2(res); });
                        return;
                    }
                    // sync
                    DownloadResult<Canvas> clipart = result.Result.GetClipart();
                    DoLoad2(clipart);
                    return;
                }
                ((PrintViewModel)ViewModel).NeedsRefresh = true;
                // A failed file lookup shows the file-not-found picture and ends the downloading
                // state.
                _imageBrush = new ImageBrush();
                _imageBrush.ImageSource = new BitmapImage(UriHelper.MakePackUri("Images/file-not-found.png", typeof(ImageElement).Assembly));
                _visualBrush.Visual = null;
                OnPropertyChanged("VisualBrush");
                IsDownloading = false;
            }
        }

        /// <summary>
        /// Gets the image brush.
        /// </summary>
        /// <value>The image brush.</value>
        public Brush VisualBrush
        {
            get
            {
                // _visualBrush is created before the load starts. Later reads during an async load
                // therefore start no second load and return this empty brush until content
                // arrives. In sync mode, DoLoad has run before the getter returns.
                if (_visualBrush == null && _imageBrush == null)
                {
                    _visualBrush = new VisualBrush();
                    if (IsAsync)
                    {
                        DownloadProgress = 0;
                        IsDownloading = true;
                        ViewModel.FileManager.GetFileAsync<FSClipart>(Path, result => { DoLoad(result); });
                    }
                    else
                    {
                        var result = ViewModel.FileManager.GetFile<FSClipart>(Path);
                        DoLoad(result);
                    }
                }
                // The image brush is set only for placeholders and wins over the visual brush.
                return ((Brush)_imageBrush) ?? _visualBrush;
            }

        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is downloading.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is downloading; otherwise, <c>false</c>.
        /// </value>
        public bool IsDownloading
        {
            get { return _isDownloading; }
            set
            {
                if (_isDownloading != value)
                {
                    _isDownloading = value;
                    OnPropertyChanged("IsDownloading");
                }
            }
        }

        /// <summary>
        /// Gets or sets the download progress.
        /// </summary>
        /// <value>The download progress.</value>
        public int DownloadProgress
        {
            get { return _downloadProgress; }
            set
            {
                if (_downloadProgress != value)
                {
                    _downloadProgress = value;
                    OnPropertyChanged("DownloadProgress");
                }
            }
        }

        /// <summary>
        /// Gets or sets the thumbnail.
        /// </summary>
        /// <value>The thumbnail.</value>
        public BitmapSource Thumbnail
        {
            get { return _thumbnail; }
            set
            {
                if (_thumbnail != value)
                {
                    _thumbnail = value;
                    OnPropertyChanged("Thumbnail");
                }
            }
        }

        /// <summary>
        /// Gets or sets the stretch mode to use when displaying this element
        /// </summary>
        public Stretch Stretch
        {
            get { return MetafileDocumentNode.Stretch; }
            set
            {
                if (MetafileDocumentNode.Stretch != value)
                {
                    MetafileDocumentNode.Stretch = value;
                    OnPropertyChanged("Stretch");
                    // Updates the live brush in place, so no reload is needed.
                    if (_visualBrush != null)
                    {
                        _visualBrush.Stretch = Stretch;
                    }
                }
            }
        }


        /// <summary>
        /// Gets a value indicating whether this instance is async.
        /// </summary>
        /// <value><c>true</c> if this instance is async; otherwise, <c>false</c>.</value>
        public bool IsAsync
        {
            get { return MetafileDocumentNode.IsAsync; }
        }

        #endregion

        /// <summary>
        /// Handles the DownloadProgress event of the Result control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DownloadProgressChangedEventArgs"/> instance containing the event data.</param>
        private void Result_DownloadProgress(object sender, DownloadProgressChangedEventArgs e)
        {
            // ProgressPercentage runs from 0 to 100.
            DownloadProgress = e.ProgressPercentage;
        }
    }
}
