/*
 * A photo viewer window that sizes itself to the working area of the main window's screen and
 * takes a screenshot of that screen as a frozen backdrop. It then loads a photo list whose display
 * changes drive ShowPhoto into the image viewer control. Toolbar buttons, keys and the mouse wheel
 * move the list selection and call its Goto, or pass zoom, rotate, edit and print requests to the
 * viewer and the gallery. ToggleWindowMode switches between borderless maximized mode and a
 * bordered window sized around the image, tracked by _isFullMode. Zoom values flow both ways
 * between the viewer and a slider, and two flags stop each side from feeding the other. On
 * closing, the rotation and the pinned toolbar state go back to the gallery before the helpers
 * quit.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using Telranix.MediaExpert.Editor;
using Telranix.MediaExpert.Print;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Brushes = System.Windows.Media.Brushes;
using Color = System.Windows.Media.Color;
using ColorConverter = System.Windows.Media.ColorConverter;
using Image = System.Windows.Controls.Image;
using MessageBox = System.Windows.MessageBox;
using Point = System.Windows.Point;
using Screen = System.Windows.Forms.Screen;
using Size = System.Drawing.Size;

namespace Telranix.MediaExpert.Viewer
{
    /// <summary>
    /// Logique d'interaction pour ViewerWindow.xaml
    /// </summary>
    public partial class ViewerWindow : Window
    {
        /// <summary>
        /// When set, it is given each newly shown photo in ShowPhoto, and it is closed both on
        /// leaving full mode and when this window closes.
        /// </summary>
        private ImageWindow _imageWindowIn2NdScreen = null;
        /// <summary>
        /// Restored from the photo service's IsToolbarPinned and written back on closing. It also
        /// decides whether imageContainer keeps a bottom margin for the toolbar.
        /// </summary>
        private bool _toolbarFixed = false; // if false - show on mouse over and hide automatically after a while
        /// <summary>
        /// Press position in imageContainer coordinates. When a pan starts, the current translation
        /// is subtracted from it, so the pointer position minus this value gives the new
        /// translation directly.
        /// </summary>
        private Point _mouseDownPos;
        private bool _dragging = false;
        /// <summary>
        /// Kept in a field so the screenshot bitmap outlives CaptureScreen while imageBackground
        /// displays it.
        /// </summary>
        private BitmapImage _imageBackground;
        private ConfigurationHelper _config;
        /// <summary>
        /// Set while ImageViewer_OnZoomChanged writes the slider, so sliderZoom_ValueChanged
        /// ignores that change instead of zooming again.
        /// </summary>
        private bool _changeSliderFromCustom = false;
        /// <summary>
        /// Set while the slider handler writes the viewer's zoom, so that
        /// ImageViewer_OnZoomChanged, if raised by that write, does not write the slider back.
        /// </summary>
        private bool _changeSliderAuto = false;
        /// <summary>
        /// Center of the image container. It is recomputed on each slider change and used as the
        /// anchor when zooming out.
        /// </summary>
        private Point _sliderZoomAnchor = new Point();
        /// <summary>
        /// True in borderless maximized mode. ToggleWindowMode flips it, and Window_StateChanged
        /// uses it to detect a maximize made from windowed mode.
        /// </summary>
        private bool _isFullMode = false;

        public string StartFileName { get; set; }
        /// <summary>
        /// -1 stands for no id. The constructor sets it before callers can assign it, and
        /// Window_Loaded passes it to LoadImages.
        /// </summary>
        public long StartFileId { get; set; }
        /// <summary>
        /// When true, an empty StartFileName is passed to LoadImages as is, instead of being
        /// replaced by a preview folder.
        /// </summary>
        public bool BrowserLaunch { get; set; }

        /// <summary>
        /// Copies the whole screen that holds the main window into a 32-bit bitmap, encodes it as
        /// BMP into a memory stream and decodes that into a BitmapImage for imageBackground.
        /// ToggleWindowMode hides this window and waits before calling it, so the viewer itself
        /// does not appear in the shot.
        /// </summary>
        public void CaptureScreen()
        {
            var helper = new WindowInteropHelper(Application.Current.MainWindow);
            Screen screen = Screen.FromHandle(helper.Handle);

            Bitmap imageRGB32;
            Graphics graph;
            MemoryStream memoryStream;

            var workingArea = screen.Bounds; // screen.Bounds.Width = screen.WorkingArea.Width, screen.Bounds.Height = screen.WorkingArea.Height+ toolbar.Height;
            imageRGB32 = new Bitmap(workingArea.Width, screen.Bounds.Height, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
            graph = global::System.Drawing.Graphics.FromImage(imageRGB32);
            graph.CopyFromScreen(screen.Bounds.X, screen.Bounds.Y, 0, 0, screen.Bounds.Size, System.Drawing.CopyPixelOperation.SourceCopy);
            memoryStream = new MemoryStream();
            imageRGB32.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Bmp);
            _imageBackground = new BitmapImage();
            _imageBackground.BeginInit();
            _imageBackground.StreamSource = memoryStream;
            _imageBackground.EndInit();
            // Freezing makes the image immutable, so WPF can render and share it without tracking
            // changes.
            _imageBackground.Freeze();
            imageBackground.Source = _imageBackground;

            imageRGB32.Dispose();
        }

        /// <summary>
        /// The window is placed over the working area before InitializeComponent runs.
        /// CaptureScreen comes after InitializeComponent because it writes to the XAML element
        /// imageBackground. On 5.1/5.2 systems the window is maximized here; on others it is made
        /// non-resizable and maximized later, in Window_Loaded.
        /// </summary>
        public ViewerWindow()
        {
            StartFileId = -1;
            if (IsXp)
            {
                WindowState = WindowState.Maximized;
            }
            _config = new ConfigurationHelper();
            _changeSliderFromCustom = false;
            _changeSliderAuto = false;
            _sliderZoomAnchor = new Point();
            _toolbarFixed = false;
            _dragging = false;

            var helper = new WindowInteropHelper(Application.Current.MainWindow);
            Screen screen = Screen.FromHandle(helper.Handle);
            System.Drawing.Rectangle workingArea = screen.WorkingArea;

            Top = workingArea.Top;
            Left = workingArea.Left;
            Width = workingArea.Width;
            Height = workingArea.Height;

            if (!IsXp)
                ResizeMode = ResizeMode.NoResize;

            LoadWindowIcon();
            InitializeComponent();
            CaptureScreen();
            _isFullMode = true;
        }
        /// <summary>
        /// Runs only when the garbage collector finalizes the window, and it only writes a console
        /// trace.
        /// </summary>
        ~ViewerWindow()
        {
            Console.WriteLine("Destroy ViewerWindow");
        }

        public ConfigurationHelper Config
        {
            get { return _config; }
        }

        public PhotoGallery GetGallery()
        {
            return listBoxPhotos.GetGallery();
        }

        /// <summary>
        /// The resource name is resolved relative to the ViewerWindow type's namespace. The bytes
        /// are copied into a new MemoryStream because the resource stream is disposed when the
        /// using block ends, and the icon is decoded from the copy.
        /// </summary>
        private void LoadWindowIcon()
        {
            Stream iconStream;
            Type type = typeof(ViewerWindow);
            byte[] buffer;
            using (iconStream = type.Assembly.GetManifestResourceStream(type, "res.PE.ico"))
            {
                buffer = new byte[iconStream.Length];
                iconStream.Read(buffer, 0, buffer.Length);
            }
            // Return the image wrapped with a MemoryStream.
            iconStream = new MemoryStream(buffer);

            BitmapDecoder bd = BitmapDecoder.Create(iconStream, BitmapCreateOptions.None, BitmapCacheOption.None);
            // Frames[0] takes the first image stored in the icon file.
            Icon = bd.Frames[0];
        }

        /// <summary>
        /// Runs after layout, so the toolbar's height is known by the time ToggleToolbar runs. The
        /// pinned state comes from the photo service only when the gallery has one; otherwise it
        /// stays false.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            labelImageInfo.Visibility = _config.DisplayImageInfo ? Visibility.Visible: Visibility.Hidden;

            // Non-XP systems maximize here, after the constructor has set NoResize; the 5.1/5.2
            // branch was already maximized in the constructor.
            if (!IsXp)
            {
                WindowState = WindowState.Maximized;
            }

            string startDir = StartFileName;
            if (String.IsNullOrEmpty(startDir) && !BrowserLaunch)
                startDir = GetFirstPreviewImageFile();

            listBoxPhotos.LoadImages(startDir, StartFileId, BrowserLaunch);

            // read config parameters
            if (listBoxPhotos.GetGallery().PhotoService != null)
            {
                _toolbarFixed = listBoxPhotos.GetGallery().PhotoService.IsToolbarPinned;
            }

            // The toggle button shows the restored state, and ToggleToolbar applies the matching
            // margin.
            buttonWindowMode.IsChecked = _toolbarFixed;   // set toggle state
            ToggleToolbar();
        }

        /// <summary>
        /// First tries an images folder one level above the current directory, for example
        /// C:\App\bin\..\images, then the user's Pictures folder. It returns null when neither
        /// folder exists, and that null goes on to LoadImages.
        /// </summary>
        private static string GetFirstPreviewImageFile()
        {
            string startDir;
            string currentDir = Directory.GetCurrentDirectory();
            startDir = currentDir + "\\..\\images";
            if (Directory.Exists(startDir))
                return startDir;

            startDir = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            if (Directory.Exists(startDir))
                return startDir;
            return null;
        }

        /// <summary>
        /// From full mode it computes a bordered window: centered at MinWidth x MinHeight by
        /// default, or fitted around the image's current on-screen bounds. AdjustWindowRectEx then
        /// grows that rectangle so the client area keeps its size. From windowed mode it hides the
        /// window, takes a new screenshot and returns to borderless maximized. Both paths make the
        /// toolbar fully opaque and give focus back to the window.
        /// </summary>
        public void ToggleWindowMode()
        {
            if (_isFullMode) // toggle mode from full to restore
            {
                _isFullMode = false;

                // set mode
                var helper = new WindowInteropHelper(Application.Current.MainWindow);
                var screen = Screen.FromHandle(helper.Handle);
                double height, width;
                height = MinHeight;
                width = MinWidth;
                // Example: with a 1920x1040 working area, MinWidth 800 and MinHeight 600 give left
                // 560 and top 220. A minimum larger than the working area makes the offset
                // negative; the window then takes the full extent at 0.
                double top = (screen.WorkingArea.Height - height) / 2;
                double left = (screen.WorkingArea.Width - width) / 2;

                if (top < 0)
                {
                    height = screen.WorkingArea.Height;
                    top = 0;
                }
                if (left < 0)
                {
                    width = screen.WorkingArea.Width;
                    left = 0;
                }

                // The four arguments are the edges (left, top, right, bottom), not a position and
                // a size.
                var rc = new Api.RECT((int)left, (int)top, (int)(left + width), (int)(top + height));

                var imgRect = imageViewer.GetImageBoundRect();

                if (!imgRect.IsEmpty)
                {
                    // The image rectangle is relative to the maximized window, so it is shifted by
                    // the working area's left and top edges to get screen coordinates.
                    imgRect.X += screen.WorkingArea.Left; // screens placement
                    imgRect.Y += screen.WorkingArea.Top;

                    // image could be smaller than minwidth/height
                    imageViewer.TranslateX = imageViewer.TranslateY = 0; 
                    imageViewer.SetMode(PhotoZoomModes.Custom);

                    // Adding 0.5 before the int cast rounds positive coordinates to the nearest
                    // pixel; for example, 100.6 becomes 101.
                    rc.left = (int)(imgRect.Left + 0.5);
                    rc.top = (int)(imgRect.Top + 0.5);
                    rc.right = (int)(imgRect.Left + imgRect.Width + 0.5);
                    rc.bottom = (int)(imgRect.Top + imgRect.Height + 0.5);
                        
                    // A pinned toolbar reserves space below the image, matching the bottom margin
                    // ToggleToolbar gives imageContainer.
                    if (_toolbarFixed)
                        rc.bottom = rc.bottom + (int)(ToolbarPanel.ActualHeight + ToolbarPanel.Margin.Bottom);

                    // When the image is narrower than the minimum, left moves back by half the
                    // shortfall and right is reset to left plus the image width. Example: a
                    // 400-wide image at left 700 with width 800 gives left 500 and right 900.
                    if (rc.right - rc.left < width)
                    {
                        rc.left -= (int)((width - (rc.right - rc.left)) / 2);
                        rc.right = (int)(rc.left + imgRect.Width + 0.5);
                    }
                    // Same as the horizontal case. The recomputed bottom uses only the image
                    // height, so toolbar space added above is not carried into this branch.
                    if (rc.bottom - rc.top < height)
                    {
                        rc.top -= (int)((height - (rc.bottom - rc.top)) / 2);
                        rc.bottom = (int)(rc.top + imgRect.Height + 0.5);
                    }
                }



                // Win32 AdjustWindowRectEx turns the client rectangle into the outer rectangle for
                // a window with these styles and no menu. The image area therefore keeps the size
                // computed above once the window takes these bounds.
                Telranix.MediaExpert.Viewer.Api.AdjustWindowRectEx(ref rc,
                    Telranix.MediaExpert.Viewer.Api.WindowStyle.WS_VISIBLE
                                | Telranix.MediaExpert.Viewer.Api.WindowStyle.WS_CLIPSIBLINGS
                                | Telranix.MediaExpert.Viewer.Api.WindowStyle.WS_CLIPCHILDREN
                                | Telranix.MediaExpert.Viewer.Api.WindowStyle.WS_BORDER
                                | Telranix.MediaExpert.Viewer.Api.WindowStyle.WS_DLGFRAME
                                | Telranix.MediaExpert.Viewer.Api.WindowStyle.WS_SYSMENU
                                | Telranix.MediaExpert.Viewer.Api.WindowStyle.WS_THICKFRAME
                                | Telranix.MediaExpert.Viewer.Api.WindowStyle.WS_GROUP
                                | Telranix.MediaExpert.Viewer.Api.WindowStyle.WS_TABSTOP,
                    false,
                    Telranix.MediaExpert.Viewer.Api.WindowsExtendedStyle.WS_EX_WINDOWEDGE
                                | Telranix.MediaExpert.Viewer.Api.WindowsExtendedStyle.WS_EX_APPWINDOW);

                // Bounds are set while still maximized, then WindowState becomes Normal. In WPF
                // the bounds set while maximized are the ones restored.
                Height = rc.bottom - rc.top;
                Width = rc.right - rc.left;
                Left = rc.left;
                Top = rc.top;
                MainGrid.Background =
                    new SolidColorBrush((Color)ColorConverter.ConvertFromString("Gray"));

                WindowState = WindowState.Normal;
                WindowStyle = WindowStyle.SingleBorderWindow;

                // close img wnd on 2nd screen
                if (_imageWindowIn2NdScreen != null)
                {
                    // The second-screen window is closed only on leaving full mode; the path back
                    // to full mode does not reopen it.
                    _imageWindowIn2NdScreen.Close();
                    _imageWindowIn2NdScreen = null;
                }
                ResizeMode = ResizeMode.CanResize;
            }
            else
            {
                // The window is hidden and the thread paused for 250 ms so the desktop can repaint
                // without the viewer before the screenshot is taken.
                Hide();
                _isFullMode = true;
                if (!IsXp)
                    ResizeMode = ResizeMode.NoResize;

                System.Threading.Thread.Sleep(250);
                CaptureScreen();
                
                WindowStyle = WindowStyle.None;
                WindowState = WindowState.Maximized;
                MainGrid.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#E5353638"));
                Show();
            }

            // The close button is shown only when maximized, since windowed mode has the system
            // caption.
            buttonClose.Visibility = WindowState == WindowState.Maximized ? Visibility.Visible : Visibility.Hidden;

            // Clearing the animation releases the property; otherwise the running fade would
            // override the local value of 1.
            ToolbarPanel.BeginAnimation(OpacityProperty, null);
            ToolbarPanel.Opacity = 1;

            Focus();
        }

        /// <summary>
        /// Before switching photos, it stores the outgoing photo's angle, pan, zoom and stretch
        /// mode on that photo, but only if it is loaded. It then shows the new photo and syncs the
        /// rating and rotate flags. The loading gear shows until the photo is loaded or its open
        /// has failed. It flashes the name and size label and updates the title and the
        /// second-screen window. A null photo changes nothing.
        /// </summary>
        public void ShowPhoto(Photo photo)
        {
            if (photo == null)
            {
                return;
            }
            if (imageViewer.Photo != photo && imageViewer.Photo != null)
            {
                Photo photoOrg = imageViewer.Photo;
                if (photoOrg.IsLoaded())
                {
                    photoOrg.Angle = imageViewer.Angle;
                    photoOrg.TranslateX = imageViewer.TranslateX;
                    photoOrg.TranslateY = imageViewer.TranslateY;
                    photoOrg.Zoom = imageViewer.Zoom;
                    photoOrg.Stretch = imageViewer.GetMode();
                }
            }
            imageViewer.Photo = photo;

            // HandleCurrentImageRateChanged compares this value with photo.Rating, so showing a
            // photo does not rate it again.
            CurrentImageRate = photo.Rating;
            CurrentImageCanRotate = photo.CanRotate;

            if (photo.IsLoaded() || photo.OpenFailed)
                GearAnimation.Visibility = Visibility.Hidden;
            else
                GearAnimation.Visibility = Visibility.Visible;

            if (_config.DisplayImageInfo)
            {
                labelImageInfo.Content = Path.GetFileName(photo.Filename) + " (" + imageViewer.Photo.Width + " x " + imageViewer.Photo.Height + ") ";
                // Stays fully visible for 2 seconds, then fades to 0 over 1 second.
                var powerAnimation = new DoubleAnimation
                {
                    From = 1.0,
                    To = 0,
                    Duration = TimeSpan.FromSeconds(1.0),
                    BeginTime = new TimeSpan(0, 0, 0, 2)
                };

                // Any running fade is removed first, so the label starts again from full opacity
                // for each new photo.
                labelImageInfo.BeginAnimation(OpacityProperty, null);
	            labelImageInfo.Opacity = 1.0;
                labelImageInfo.BeginAnimation(OpacityProperty, powerAnimation);
            }
            Title = Path.GetFileName(photo.Filename);
            // update window on 2nd screen with new image
            if (_imageWindowIn2NdScreen != null)
            {
                // do not draw the last loaded photo - 
                // may caused thumbnail resampling due to photo freeezed
                // and so - we get a white image on 2nd screen, so draw it on the next cycle
                // after cache being loaded 
                _imageWindowIn2NdScreen.ImageFileName = photo.GetNext() != null ? photo.GetNext().Filename : photo.Filename;
                _imageWindowIn2NdScreen.ShowWithBestFit();
            }
        }

        /// <summary>
        /// Original mode is set even when no photo is shown; the other zoom buttons do nothing
        /// without a photo.
        /// </summary>
        private void buttonZoom1x1_Click(object sender, RoutedEventArgs e)
        {
            imageViewer.SetMode(PhotoZoomModes.Original);
        }

        private void buttonZoomIncrease_Click(object sender, RoutedEventArgs e)
        {
            if (imageViewer.Photo != null)
            {
                imageViewer.DoZoomIncrease();
            }
        }

        private void buttonZoomDecrease_Click(object sender, RoutedEventArgs e)
        {
            if (imageViewer.Photo != null)
            {
                imageViewer.DoZoomDecrease();
            }
        }

        private void buttonFitToScreen_Click(object sender, RoutedEventArgs e)
        {
            if (imageViewer.Photo != null)
            {
                imageViewer.DoZoomToFill();
            }
        }

        /// <summary>
        /// Steps back and wraps from the first item to the last. With 5 items, index 0 becomes -1
        /// and then 4. With no selection (-1), only the second test applies and the last item is
        /// selected.
        /// </summary>
        private void buttonPrev_Click(object sender, RoutedEventArgs e)
        {
            if (listBoxPhotos.SelectedIndex >= 0)
            {
                listBoxPhotos.SelectedIndex--;
            }
            if (listBoxPhotos.SelectedIndex < 0)
            {
                listBoxPhotos.SelectedIndex = listBoxPhotos.Items.Count - 1;
            }
            listBoxPhotos.Goto(listBoxPhotos.SelectedIndex);
        }

        /// <summary>
        /// Opens a modal slideshow from the selected photo, or from the first one when nothing is
        /// selected, loading its cache first if needed. Afterwards the list selects the photo the
        /// slideshow ended on, or the gallery's last photo when the dialog reports none.
        /// </summary>
        private void buttonSlideshow_Click(object sender, RoutedEventArgs e)
        {
            if (listBoxPhotos.Items.Count <= 0)
            {
                return;
            }
            int iCurrPhoto = listBoxPhotos.SelectedIndex;
            if (iCurrPhoto < 0) iCurrPhoto = 0;
            var photo = listBoxPhotos.Items[iCurrPhoto] as Photo;
            if (photo == null)
            {
                return;
            }
            if (!photo.IsLoaded())
            {
                photo.LoadCache();
            }
            var slideshowWindow = new SlideshowWindow
            {
                CurrentPhoto = photo,
                Config = _config
            };
            slideshowWindow.ShowDialog();
            if (slideshowWindow.CurrentPhoto != null)
            {
                listBoxPhotos.SelectedItem = slideshowWindow.CurrentPhoto;
                listBoxPhotos.Goto(listBoxPhotos.SelectedIndex);;
            }
            else
            {
                listBoxPhotos.SelectedItem = GetGallery().Photos[GetGallery().Photos.Count - 1];
                listBoxPhotos.Goto(listBoxPhotos.Items.Count-1);
            }
        }

        /// <summary>
        /// Wraps from the last item to the first; with 5 items, index 4 goes to 0.
        /// </summary>
        private void buttonNext_Click(object sender, RoutedEventArgs e)
        {
            if (listBoxPhotos.SelectedIndex == listBoxPhotos.Items.Count - 1)
                listBoxPhotos.SelectedIndex = 0;
            else
             listBoxPhotos.SelectedIndex++;

            listBoxPhotos.Goto(listBoxPhotos.SelectedIndex);
        }

        /// <summary>
        /// Passes the shown photo to the gallery's editor, then closes the viewer even when no
        /// photo is shown.
        /// </summary>
        private void buttonEdit_Click(object sender, RoutedEventArgs e)
        {
            if (imageViewer.Photo != null)
            {
                GetGallery().EditPhoto(imageViewer.Photo);
            }
            Close();
        }

        private void buttonPrint_Click(object sender, RoutedEventArgs e)
        {
            if (imageViewer.Photo != null)
            {
                GetGallery().PrintPhoto(imageViewer.Photo);
            }
        }

        /// <summary>
        /// Rotates only loaded photos. The angle is not wrapped, so repeated left turns give -90,
        /// -180, -270, -360 and so on.
        /// </summary>
        private void buttonRotateLeft_Click(object sender, RoutedEventArgs e)
        {
            if (imageViewer.Photo == null)
                return;

            if (imageViewer.Photo.IsLoaded())
            {
                double angle = imageViewer.Angle - 90.0;

                imageViewer.Angle = angle;
            }
        }

        private void buttonRotateRight_Click(object sender, RoutedEventArgs e)
        {
            if (imageViewer.Photo == null)
                return;

            if (imageViewer.Photo.IsLoaded())
            {
                double angle = imageViewer.Angle + 90;

                imageViewer.Angle = angle;
            }
        }

        /// <summary>
        /// The new pinned state is applied to the layout at once and written to the photo service
        /// in Window_Closing.
        /// </summary>
        private void buttonWindowMode_Click(object sender, RoutedEventArgs e)
        {
            _toolbarFixed = !_toolbarFixed;
            ToggleToolbar();
        }

        /// <summary>
        /// A pinned toolbar gives the container a bottom margin equal to the toolbar's height plus
        /// its bottom margin, for example 60 + 10 = 70. UpdateLayout forces a layout pass, so
        /// ActualWidth and ActualHeight reflect the new margin before they are copied to
        /// imageViewer.
        /// </summary>
        private void ToggleToolbar()
        {
            //adjust image container pos/size
            Thickness newMargin = imageContainer.Margin;
            newMargin.Bottom = 0;
            newMargin.Top = 0;
            if (_toolbarFixed)
                newMargin.Bottom = ToolbarPanel.ActualHeight + ToolbarPanel.Margin.Bottom;

            imageContainer.Margin = newMargin;
            imageContainer.UpdateLayout();

            imageViewer.Height = imageContainer.ActualHeight;
            imageViewer.Width = imageContainer.ActualWidth;
        }
        private void buttonClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Passes the list's display photo to ShowPhoto, which ignores null.
        /// </summary>
        private void listBoxPhotos_DisplayPhotoChanged(object sender, RoutedPropertyChangedEventArgs<Photo> e)
        {
            ShowPhoto(listBoxPhotos.DisplayPhoto);
        }

        private void ListBoxPhotos_OnPhotosCountChanged(object sender, RoutedPropertyChangedEventArgs<int> e)
        {
            // With fewer than 100 photos this reads like "3 / 42 Photos"; from 100 on, the word is
            // replaced by spaces. With no selection the first number shows as 0.
            labelImageNo.Content = (listBoxPhotos.SelectedIndex + 1) + " / " + listBoxPhotos.PhotosCount + (listBoxPhotos.PhotosCount < 100 ? " " + Properties.Resources.Photos : "    ");
        }

        /// <summary>
        /// ShowPhoto already set the rating from photo.Rating. Setting it again from the gallery
        /// lets the gallery's value win, and if the two differ, HandleCurrentImageRateChanged
        /// writes it back to the photo and the gallery.
        /// </summary>
        private void listBoxPhotos_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var listBox = (ListBox)sender;
            if (listBox == null)
            {
                return;
            }
            var photo = listBox.SelectedItem as Photo;
            if (photo == null)
            {
                return;
            }
            // update image index
            labelImageNo.Content = (listBox.SelectedIndex + 1) + " / " + listBoxPhotos.PhotosCount + (listBoxPhotos.PhotosCount < 100 ? " " + Properties.Resources.Photos : "    ");

            ShowPhoto(photo);

            CurrentImageRate = GetGallery().GetPhotoRate(photo);
            CurrentImageCanRotate = photo.CanRotate;
            // We need cache to be loaded nowto maintain the 2N window parity...
            photo.LoadCache();
        }

        /// <summary>
        /// Stores the shown photo's angle if it is loaded (zoom and pan are not stored here). It
        /// writes the pin state and calls ApplyChanges before the photo service Quit, then stops
        /// the list, closes the second-screen window and quits the shared helpers.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            Photo photo = imageViewer.Photo;
            if (photo != null)
            {
                if (photo.IsLoaded())
                {
                    photo.Angle = imageViewer.Angle;
                }
            }
            if (listBoxPhotos.GetGallery().PhotoService != null)
            {
                listBoxPhotos.GetGallery().PhotoService.IsToolbarPinned = _toolbarFixed;

                listBoxPhotos.GetGallery().ApplyChanges();
                listBoxPhotos.GetGallery().PhotoService.Quit();
            }

            listBoxPhotos.Exit();

            // close 2nd screen window
            if (_imageWindowIn2NdScreen != null)
                _imageWindowIn2NdScreen.Close();

            ImageViewerFactory.SingletonQuit();
            ImageTools.Quit();
        }

        /// <summary>
        /// Single click: in windowed mode it drags the window unless the click is on an image that
        /// is not in Uniform mode; on the image it starts panning; on empty space while maximized
        /// it switches to windowed mode. Double click: in Uniform mode it shows the original size
        /// when maximized, or returns to full mode when windowed; any other mode goes back to
        /// Uniform.
        /// </summary>
        private void imageContainer_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _mouseDownPos = Mouse.GetPosition(imageContainer);

            // one click
            if (e.ClickCount == 1)
            {

                // drag the window on one clitk if in window mode and not over the image
                // or if the window mode is uniform, cause uniform mode occupies the whole area
                if (WindowState != WindowState.Maximized && (imageViewer.GetMode() == PhotoZoomModes.Uniform || (imageViewer.GetMode() != PhotoZoomModes.Uniform &&!imageViewer.IsClickOnImage(_mouseDownPos))))
                {
                    DragMove();
                    return;
                }
                    
                if (imageViewer.IsClickOnImage(_mouseDownPos))
                {
                    // for correct drag calculation - drag vector relative to image translate pos 
                    _mouseDownPos.X -= imageViewer.TranslateX;
                    _mouseDownPos.Y -= imageViewer.TranslateY;

                    // Capturing the mouse keeps move and up events coming to imageContainer after
                    // the pointer leaves it, so MouseLeftButtonUp still ends the pan.
                    Mouse.Capture(imageContainer);
                    imageContainer.Cursor = Cursors.SizeAll;
                    _dragging = true;
                }
                else if (WindowState == WindowState.Maximized)
                {
                    ToggleWindowMode();
                }
            }
            else // double click
            {
                if (imageViewer.GetMode() == PhotoZoomModes.Uniform)
                {
                    if (WindowState == WindowState.Maximized)
                    {
                        imageViewer.SetMode(PhotoZoomModes.Original);
                    }
                    else
                    {
                        ToggleWindowMode();
                    }
                }
                else
                {
                    imageViewer.SetMode(PhotoZoomModes.Uniform);
                }
            }
        }

        /// <summary>
        /// Ends the pan with a final translation taken from the release point.
        /// </summary>
        private void imageContainer_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_dragging)
            {
                imageContainer.ReleaseMouseCapture();
                imageContainer.Cursor = Cursors.Arrow;
                _dragging = false;
                Point pos = Mouse.GetPosition(imageContainer);

                OnDragPhoto(pos);
            }
        }

        private void imageContainer_MouseMove(object sender, MouseEventArgs e1)
        {
            if (_dragging)
            {
                Point pos = Mouse.GetPosition(imageContainer);

                OnDragPhoto(pos);
            }
        }

        /// <summary>
        /// Example: a press at (300,200) with translation (50,20) stores (250,180); moving to
        /// (310,205) then gives a translation of (60,25).
        /// </summary>
        private void OnDragPhoto(Point pt)
        {
            if (imageViewer.Photo != null)
            {
                imageViewer.TranslateX = pt.X - _mouseDownPos.X;
                imageViewer.TranslateY = pt.Y - _mouseDownPos.Y;
            }
        }

        /// <summary>
        /// With wheel zoom on, it zooms one step around the pointer and marks the event handled; it
        /// does nothing with no photo or during a pan. Otherwise, scrolling down moves to the next
        /// item and scrolling up to the previous one, stopping at the first item without wrapping.
        /// </summary>
        private void imageContainer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (_config.IsZoomWithMouseWheel)
            {
                if (imageViewer.Photo == null)
                {
                    return;
                }
                if (_dragging)
                {
                    return;
                }
                e.Handled = true;

                Point ptScreenMouse = e.GetPosition(imageContainer);

                // Only the sign is used, so a delta of 240 still counts as one step.
                int ticks = Math.Sign(e.Delta);

                if (ticks > 0)
                {
                    imageViewer.DoZoomIncrease(ptScreenMouse);
                }
                else
                {
                    imageViewer.DoZoomDecrease(ptScreenMouse);
                }
            }
            else
            {
                //next/prev
                if (e.Delta < 0)
                {
                    listBoxPhotos.SelectedIndex++;
                    listBoxPhotos.Goto(listBoxPhotos.SelectedIndex);
                }
                else if (listBoxPhotos.SelectedIndex > 0)
                {
                    listBoxPhotos.SelectedIndex--;
                    listBoxPhotos.Goto(listBoxPhotos.SelectedIndex);
                }
            }
        }

        /// <summary>
        /// Shows the zoom as a truncated percentage, for example 1.256 as 125%. The label appears
        /// at full opacity and fades out over 0.5 s after a 0.5 s delay.
        /// </summary>
        private void ImageViewer_OnZoomChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            double newValue = e.NewValue;
            labelZoomInfo.Content = ((int)(newValue * 100)) + "%";

            labelZoomInfo.BeginAnimation(OpacityProperty, null);
            labelZoomInfo.Opacity = 1.0;
            labelZoomInfo.Visibility = Visibility.Visible;

            var noZoomAnime = new DoubleAnimation(1.0, 0.0, TimeSpan.FromSeconds(0.5))
            {
                BeginTime = new TimeSpan(0, 0, 0, 0, 500)
            };
            labelZoomInfo.BeginAnimation(OpacityProperty, noZoomAnime);

            // update slider
            if (!_changeSliderAuto)
            {
                _changeSliderFromCustom = true;

                double newValueSlider = e.NewValue;
                // Zoom below 1 maps at one unit per 1% (0.5 gives -50); zoom of 1 or more maps at
                // one unit per 0.1 (2.0 gives 10). sliderZoom_ValueChanged applies the inverse.
                newValueSlider = newValueSlider < 1 ? (newValueSlider - 1) * 100 : (newValueSlider - 1) * 10;
                sliderZoom.Value = newValueSlider;
                _changeSliderFromCustom = false;
            }
        }

        /// <summary>
        /// Inverse of the mapping above: slider -50 gives zoom 0.5 and slider 10 gives 2.0. Moving
        /// up sets Zoom directly; moving down goes through SetZoomTranslateXY, anchored at the
        /// container's current center.
        /// </summary>
        private void sliderZoom_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!_changeSliderFromCustom)
            {
                double newValue = e.NewValue;
                if (newValue < 0)
                {
                    newValue = (100.0 + newValue) / 100.0;
                }
                else
                {
                    newValue = 1.0 + newValue / 10.0;
                }
                _sliderZoomAnchor.X = imageContainer.ActualWidth / 2;
                _sliderZoomAnchor.Y = imageContainer.ActualHeight / 2;

                _changeSliderAuto = true;
                if (e.NewValue > e.OldValue)
                    imageViewer.Zoom = newValue;
                else
                    imageViewer.SetZoomTranslateXY(newValue, _sliderZoomAnchor);

                _changeSliderAuto = false;
            }
        }

        /// <summary>
        /// imageViewer has an explicit Width and Height, so they are copied from the container on
        /// every size change.
        /// </summary>
        private void ImageContainer_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            imageViewer.Height = imageContainer.ActualHeight;
            imageViewer.Width = imageContainer.ActualWidth;
        }

        /// <summary>
        /// Indexes out of range, including any index on an empty list, are ignored.
        /// </summary>
        public void Goto(int iGoto)
        {
            if (iGoto >= 0 && iGoto < listBoxPhotos.Items.Count)
            {
                listBoxPhotos.SelectedIndex = iGoto;
                listBoxPhotos.Goto(listBoxPhotos.SelectedIndex);
            }
        }
        /// <summary>
        /// Home and End jump to the ends, Left/PageUp and Right/PageDown wrap like the Prev and
        /// Next buttons, plus/Up and minus/Down zoom, Enter toggles the window mode and Escape
        /// closes. Ctrl+R rotates right and Ctrl+Shift+R left, on loaded photos only. R is never
        /// marked handled, and unlisted keys pass through.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Home:
                    listBoxPhotos.SelectedIndex = 0;
                    listBoxPhotos.Goto(listBoxPhotos.SelectedIndex);
                    e.Handled = true;
                    break;
                case Key.End:
                    listBoxPhotos.SelectedIndex = listBoxPhotos.Items.Count - 1;
                    listBoxPhotos.Goto(listBoxPhotos.SelectedIndex);
                    e.Handled = true;
                    break;
                case Key.PageUp:
                case Key.Left:
                    if (listBoxPhotos.SelectedIndex >= 0)
                    {
                        listBoxPhotos.SelectedIndex--;
                    }
                    if (listBoxPhotos.SelectedIndex < 0)
                    {
                        listBoxPhotos.SelectedIndex = listBoxPhotos.Items.Count - 1;
                    }
                    listBoxPhotos.Goto(listBoxPhotos.SelectedIndex);
                    e.Handled = true;
                    break;
                case Key.PageDown:
                case Key.Right:
                    if (listBoxPhotos.SelectedIndex == listBoxPhotos.Items.Count - 1)
                        listBoxPhotos.SelectedIndex = 0;
                    else
                        listBoxPhotos.SelectedIndex++;

                    listBoxPhotos.Goto(listBoxPhotos.SelectedIndex);
                    e.Handled = true;
                    break;
                case Key.Add:
                case Key.OemPlus:
                case Key.Up:
                if (imageViewer.Photo != null)
                {
                    imageViewer.DoZoomIncrease();
                }
                e.Handled = true;
                break;
                case Key.Subtract:
                case Key.OemMinus:
                case Key.Down:
                if (imageViewer.Photo != null)
                {
                    imageViewer.DoZoomDecrease();
                }
                e.Handled = true;
                break;
                case Key.Return:
                ToggleWindowMode();
                e.Handled = true;
                break;
                case Key.Escape:
                e.Handled = true;
                Close();
                break;
                case Key.R:
                if (imageViewer.Photo == null)
                    return;

                if (!imageViewer.Photo.IsLoaded())
                    return;

                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                    {
                        double angle = imageViewer.Angle - 90.0;

                        imageViewer.Angle = angle;
                    }
                    else
                    {
                        double angle = imageViewer.Angle + 90.0;

                        imageViewer.Angle = angle;
                    }
                }

                break;
            }
        }

        /// <summary>
        /// The toolbar shows when it is pinned or when the pointer is below the toolbar's top edge
        /// (positive Y relative to the panel). Fading in takes 0.3 s and starts at once; fading out
        /// waits 2 s first. A new animation starts from the current opacity on each move while it
        /// differs from the target.
        /// </summary>
        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            double targetOpacity = 0;

            if (_toolbarFixed || e.GetPosition(ToolbarPanel).Y > 0)
                targetOpacity = 1;

            if (ToolbarPanel.Opacity != targetOpacity)
            {
                
                var powerAnimation = new DoubleAnimation(ToolbarPanel.Opacity, targetOpacity, TimeSpan.FromSeconds(0.3));
                if (targetOpacity == 0)
                    powerAnimation.BeginTime = new TimeSpan(0,0,2);
                ToolbarPanel.BeginAnimation(OpacityProperty, powerAnimation);
            }
        }

        /// <summary>
        /// True for Win32NT 5.x with a minor version other than 0, that is 5.1 and 5.2; 5.0 gives
        /// false.
        /// </summary>
        private static bool IsXp
        {
            get
            {
                OperatingSystem os = Environment.OSVersion;
                return (os.Platform == PlatformID.Win32NT && os.Version.Major == 5 && os.Version.Minor != 0);
            }
        }

        #region CurrentImageRate dependency property

        /// <summary>
        /// Each change in value runs HandleCurrentImageRateChanged; the default is 0.
        /// </summary>
        public static readonly DependencyProperty CurrentImageRateProperty = DependencyProperty.Register("CurrentImageRate", typeof(int), typeof(ViewerWindow), new UIPropertyMetadata(HandleCurrentImageRateChanged));

        public int CurrentImageRate
        {
            get { return (int)GetValue(CurrentImageRateProperty); }
            set { SetValue(CurrentImageRateProperty, value); }
        }

        /// <summary>
        /// Writes a new rating to the shown photo and to the gallery only when it differs from
        /// photo.Rating, so syncing the property from the photo does not rate it again. Nothing
        /// happens when no photo is shown.
        /// </summary>
        static void HandleCurrentImageRateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewerWindow = (ViewerWindow)d;
            Photo photo = viewerWindow.imageViewer.Photo;
            var rate = (int)e.NewValue;
            if (photo != null)
            {
                if (photo.Rating != rate)
                {
                    photo.Rating = rate;
                    viewerWindow.GetGallery().RatePhoto(photo, rate);
                }
            }
        }

        #endregion

        #region CurrentImageCanRotate dependency property

        /// <summary>
        /// Defaults to false; ShowPhoto and the selection handler set it from photo.CanRotate.
        /// </summary>
        public static readonly DependencyProperty CurrentImageCanRotateProperty = DependencyProperty.Register("CurrentImageCanRotate", typeof(bool), typeof(ViewerWindow), new UIPropertyMetadata(false));

        /// <summary>
        /// For example images can be BMP, Vector SVG, xps, etc.
        /// </summary>
        public bool CurrentImageCanRotate
        {
            get { return (bool)GetValue(CurrentImageCanRotateProperty); }
            set { SetValue(CurrentImageCanRotateProperty, value); }
        }
        #endregion

        /// <summary>
        /// A maximize made while windowed becomes a switch to full mode: on non-XP systems the
        /// window first drops back to Normal, then ToggleWindowMode hides it, takes a new
        /// screenshot and maximizes borderless. The StateChanged raised by that maximize finds
        /// _isFullMode already true and does nothing.
        /// </summary>
        private void Window_StateChanged(object sender, EventArgs e)
        {
            if (WindowState == WindowState.Maximized && _isFullMode == false)
            {
                if (!IsXp)
                    WindowState = WindowState.Normal;

                ToggleWindowMode();
            }
            
        }


    }
}
