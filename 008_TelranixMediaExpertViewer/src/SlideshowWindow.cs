using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Telranix.MediaExpert.Print;

namespace Telranix.MediaExpert.Viewer
{
    /// <summary>
    /// Full-screen slideshow from CurrentPhoto onwards, one photo every three seconds. Escape, a
    /// click or a key ends it; CurrentPhoto is then the last photo shown, or null when the show ran
    /// past the last photo.
    /// </summary>
    public class SlideshowWindow : Window
    {
        private readonly Image _image = new Image { Stretch = Stretch.Uniform };
        private readonly DispatcherTimer _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(3) };

        public SlideshowWindow()
        {
            WindowStyle = WindowStyle.None;
            WindowState = WindowState.Maximized;
            Background = Brushes.Black;
            Content = _image;
            _timer.Tick += (s, e) => ShowNext();
            Loaded += (s, e) => { Show(CurrentPhoto); _timer.Start(); };
            Closed += (s, e) => _timer.Stop();
            MouseLeftButtonDown += (s, e) => Close();
            KeyDown += (s, e) => Close();
        }

        public Photo CurrentPhoto { get; set; }

        public ConfigurationHelper Config { get; set; }

        private void ShowNext()
        {
            Photo next = CurrentPhoto == null ? null : CurrentPhoto.GetNext();
            CurrentPhoto = next;
            if (next == null)
            {
                Close();
                return;
            }
            Show(next);
            // Asks for the next photo's full image while this one shows.
            if (next.GetNext() != null)
                next.GetNext().LoadCache();
        }

        private void Show(Photo photo)
        {
            if (photo == null)
                return;
            if (!photo.IsLoaded())
                photo.LoadCache();
            _image.Source = photo.GetOrigin();
            _image.RenderTransformOrigin = new Point(0.5, 0.5);
            _image.RenderTransform = new RotateTransform(photo.Angle + photo.AngleFix);
        }
    }
}
