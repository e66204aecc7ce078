/*
 * Shows one image file in a window, sized to fit. When the window loads, the Loaded handler calls
 * ShowWithBestFit, which reads ImageFileName as a bitmap, shows its name and size in a label that
 * then fades out, and sizes the image control. ImageFileName must be set before the window loads,
 * or before calling ShowWithBestFit again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;

namespace Telranix.MediaExpert.Viewer
{
    public partial class ImageWindow : Window
    {
        public ImageWindow()
        {
            InitializeComponent();
        }
        public string ImageFileName { get; set; }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ShowWithBestFit();
        }

        public void ShowWithBestFit() 
        {
            // With no file name, the image and label stay as they were.
            if (this.ImageFileName!=null)
            {
                // The Uri constructor needs an absolute path; a bare relative file name throws.
                Uri uri = new Uri(this.ImageFileName);
               BitmapImage   bitmap = new BitmapImage(uri);               
               this.imageViewer.Source = bitmap;
               labelImageInfo.Content = System.IO.Path.GetFileName(this.ImageFileName) + " (" + (int)bitmap.Width + " x " + (int)bitmap.Height + ") ";
               // fade away label after 3 sec.
               DoubleAnimation labelAnimation = new DoubleAnimation
               {
                   From = 1.0,
                   To = 0.0,
                   Duration = TimeSpan.FromSeconds(1),
                   BeginTime = new TimeSpan(0, 0, 0, 2, 0)
               };
               // Clearing any running fade first lets the opacity reset below take effect on
               // repeat calls.
               labelImageInfo.BeginAnimation(Label.OpacityProperty, null);
               labelImageInfo.Opacity = 1.0;
               labelImageInfo.BeginAnimation(Label.OpacityProperty, labelAnimation);
               
               // Clearing size animations lets the Width and Height set below take effect.
               imageViewer.BeginAnimation(Image.WidthProperty, null);
               imageViewer.BeginAnimation(Image.HeightProperty, null);
               // Both sides must be strictly smaller: an 800x600 image in a 1024x768 window keeps
               // 800x600, while a 1200x600 image gets the window's full size.
               if (imageViewer.Source.Width < this.ActualWidth && imageViewer.Source.Height < this.ActualHeight)
               {
                   imageViewer.Width = imageViewer.Source.Width;
                   imageViewer.Height = imageViewer.Source.Height;
               }
               else
               {
                   imageViewer.Width = this.ActualWidth;
                   imageViewer.Height = this.ActualHeight;
               }
            }
        }
    }
}
