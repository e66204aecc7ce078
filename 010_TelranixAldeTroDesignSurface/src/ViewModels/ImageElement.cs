using System;
using System.Printing;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telranix.Controls;
using Telranix.Core;
using Telranix.DesignSurface;
using Telranix.AldeTro.DesignSurface.Models;
using Telranix.Documents;

namespace Telranix.AldeTro.DesignSurface.ViewModels {
  public class ImageElement : Base2DElement {
    #region fields

    private ImageBrush _imageBrush;
    private BitmapSource _thumbnail;
    private bool _isDownloading;
    private int _downloadProgress;
    #endregion

    #region public properties

    protected ImageDocumentNode ImageDocumentNode { get { return DocumentNode as ImageDocumentNode; } }

    /// <summary>
    /// Setting Path does not rebuild the brush; Refresh is what makes the next ImageBrush read load
    /// again.
    /// </summary>
    public string Path {
      get { return ImageDocumentNode.Path; }
      set {
        if(ImageDocumentNode.Path != value) {
          ImageDocumentNode.Path = value;
          OnPropertyChanged("Path");
        }
      }
    }

    [PropertyEditor(
      Caption = "Property_Copyright",
      Category = "PropertyGroup_Basic",
      ResourceSource = typeof(StringTable),
      EditorType = PropertyEditorType.TextButton,
      ButtonName = "Command_AddPhotoCreditsText",
      CommandName = "AddPhotoCredits",
      Priority = 1050,
      IconUriString = "/Telranix.AldeTro.DesignSurface;component/Images/icons-16/copyright.png"
      )]
    public string Copyright {
      get { return ImageDocumentNode.Copyright; }
      set {
        if (ImageDocumentNode.Copyright != value) {
          ImageDocumentNode.Copyright = value;
          OnPropertyChanged("Copyright");
        }
      }
    }

    public Stretch Stretch {
      get { return ImageDocumentNode.Stretch; }
      set {
        if (ImageDocumentNode.Stretch != value) {
          ImageDocumentNode.Stretch = value;
          OnPropertyChanged("Stretch");
          // The live brush is updated too, reading the value just written back through the getter.
          if (_imageBrush != null) {
            _imageBrush.Stretch = Stretch;
          }
        }
      }
    }

    public Transform BrushRelativeTransform {
      get { return ImageDocumentNode.BrushRelativeTransform.TransformGroup; }
      set {
        ImageDocumentNode.BrushRelativeTransform = new CompositeTransform(value as TransformGroup);
        OnPropertyChanged("BrushRelativeTransform");
        if (_imageBrush != null && _imageBrush.RelativeTransform != null) {
          _imageBrush.RelativeTransform = ImageDocumentNode.BrushRelativeTransform.TransformGroup;
        }
      }
    }

    /// <summary>
    /// Combines the relative brush transform with a matrix mapping the unit square onto the element
    /// bounds. With Matrix's row-vector order, the relative transform applies first. For bounds
    /// (10,20,200,100) and an identity relative transform, the unit point (0.5,0.5) lands at
    /// (110,70).
    /// </summary>
    public Matrix GetCompleteBrushTransform() {
      var matrix = BrushRelativeTransform.Value;

      var bounds = GetBounds();
      var scale = new Matrix(bounds.Width, 0, 0, bounds.Height, bounds.X, bounds.Y);
      matrix *= scale;
      return matrix;
    }

    public void Refresh() {
      _imageBrush = null;
      OnPropertyChanged("ImageBrush");
    }

    /// <summary>
    /// In async mode the brush is returned before the callback sets ImageSource, so early readers
    /// get a brush with no image.
    /// </summary>
    public ImageBrush ImageBrush {
      get {
        if (_imageBrush == null) {
          _imageBrush = new ImageBrush();
          _imageBrush.Stretch = Stretch;
          _imageBrush.RelativeTransform = BrushRelativeTransform;
          if (IsAsync) {
            ViewModel.FileManager.GetFileAsync<FSPhoto>(Path, result => DoLoad(result));
          } else {
            var result = ViewModel.FileManager.GetFile<FSPhoto>(Path);
            DoLoad(result);
          }
        }
        return _imageBrush;
      }
    }

    private void DoLoad(FileSystemResult<FSPhoto> result) {
      // The IsDisposed check matters because the async callback can arrive after the element has
      // been disposed.
      if (!IsDisposed) {
        if (!result.HasError) {
          var fsPhoto = result.Result;
          BitmapSource image = fsPhoto.GetImage(1024, IsAsync);
          _imageBrush.ImageSource = image;
          // The handlers are attached only while the bitmap reports it is downloading; an image
          // that is already loaded gets none.
          if (image.IsDownloading) {
            DownloadProgress = 0;
            IsDownloading = true;
            image.DownloadCompleted += image_DownloadCompleted;
            image.DownloadFailed += image_DownloadFailed;
            image.DownloadProgress += image_DownloadProgress;
          }
        } else {
          // local file doesn't exist
          ((PrintViewModel)ViewModel).NeedsRefresh = true;
          _imageBrush.ImageSource = new BitmapImage(UriHelper.MakePackUri("Images/file-not-found.png", typeof(ImageElement).Assembly));
        }
      }
    }

    /// <summary>
    /// Unsubscribes all three handlers before anything else. A name-resolution failure shows the
    /// disconnected placeholder; any other error shows the generic error image.
    /// </summary>
    private void image_DownloadFailed(object sender, ExceptionEventArgs e) {
      var image = (BitmapImage)sender;
      image.DownloadCompleted -= image_DownloadCompleted;
      image.DownloadFailed -= image_DownloadFailed;
      image.DownloadProgress -= image_DownloadProgress;
      Thumbnail = null;
      IsDownloading = false;
      DownloadProgress = 0;
      ((PrintViewModel)ViewModel).NeedsRefresh = true;
      if (e.ErrorException is System.Net.WebException && ((System.Net.WebException)e.ErrorException).Status == System.Net.WebExceptionStatus.NameResolutionFailure) {
        _imageBrush.ImageSource = new BitmapImage(UriHelper.MakePackUri("Images/disconnected.png", typeof(ImageElement).Assembly));
      } else {
        _imageBrush.ImageSource = new BitmapImage(UriHelper.MakePackUri("Images/error.png", typeof(ImageElement).Assembly));
      }
    }

    /// <summary>
    /// Resetting Thumbnail to null raises its change notification, so anything bound to it sees the
    /// completed download.
    /// </summary>
    private void image_DownloadCompleted(object sender, EventArgs e) {
      var image = (BitmapImage)sender;
      image.DownloadCompleted -= image_DownloadCompleted;
      image.DownloadFailed -= image_DownloadFailed;
      image.DownloadProgress -= image_DownloadProgress;
      Thumbnail = null;
      IsDownloading = false;
      DownloadProgress = 0;
    }

    void image_DownloadProgress(object sender, DownloadProgressEventArgs e) {
      DownloadProgress = e.Progress;
    }

    public BitmapSource Thumbnail {
      get { return _thumbnail; }
      set {
        if (_thumbnail != value) {
          _thumbnail = value;
          OnPropertyChanged("Thumbnail");
        }
      }
    }

    public bool IsDownloading {
      get { return _isDownloading; }
      set {
        if (_isDownloading != value) {
          _isDownloading = value;
          OnPropertyChanged("IsDownloading");
        }
      }
    }

    public int DownloadProgress {
      get { return _downloadProgress; }
      set {
        if (_downloadProgress != value) {
          _downloadProgress = value;
          OnPropertyChanged("DownloadProgress");
        }
      }
    }

    public override bool IsDropTarget { get { return true; } }

    #endregion

    public bool IsAsync {
      get { return ImageDocumentNode.IsAsync; }
    }

    public int MaxImageWidth {
      get { return ImageDocumentNode.MaxImageWidth; }
    }
  }
}
