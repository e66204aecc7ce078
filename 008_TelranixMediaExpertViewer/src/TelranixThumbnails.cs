/*
 * Shows a PhotoGallery as a horizontal strip of thumbnails and turns the gallery's callbacks into
 * routed events for the window around it. LoadImages starts the gallery, and Exit stops it. The
 * gallery reports through IPhotoGalleryEventReceiver, and each callback queues its work on the
 * control's dispatcher. There the strip is refilled from a locked snapshot of the gallery's
 * photos, the focus photo is selected, and DisplayPhotoChanged or PhotosCountChanged is raised.
 * The selected item is the displayed photo, so an image change only matters to listeners when it
 * concerns the selected photo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Telranix.MediaExpert.Viewer
{
    /// <summary>
    /// The viewer's strip of thumbnails over a PhotoGallery, whose events it receives. The selected
    /// photo is the displayed one; DisplayPhotoChanged tells when its image changed (loaded or
    /// dropped) and PhotosCountChanged when the gallery's count did.
    /// </summary>
    public class TelranixThumbnails : ListBox, IPhotoGalleryEventReceiver
    {
        /// <summary>
        /// Bubbles up from the strip. Old and new value are the same photo, because the event
        /// reports a change to that photo's image, not a change of selection.
        /// </summary>
        public static readonly RoutedEvent DisplayPhotoChangedEvent =
            EventManager.RegisterRoutedEvent("DisplayPhotoChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<Photo>), typeof(TelranixThumbnails));

        /// <summary>
        /// Bubbles with the count before and after the change.
        /// </summary>
        public static readonly RoutedEvent PhotosCountChangedEvent =
            EventManager.RegisterRoutedEvent("PhotosCountChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<int>), typeof(TelranixThumbnails));

        private readonly PhotoGallery _gallery;

        public TelranixThumbnails()
        {
            // The control owns this gallery and registers itself as its receiver, so every gallery
            // callback arrives through the explicit interface methods below.
            _gallery = new PhotoGallery { Receiver = this, PhotoService = new PhotoService() };
            // Each item is a 64-unit-high Image bound to Photo.Thumbnail, and Photo raises
            // PropertyChanged for Thumbnail, so a thumbnail that arrives later appears without a
            // refill.
            var image = new FrameworkElementFactory(typeof(Image));
            image.SetValue(FrameworkElement.HeightProperty, 64.0);
            image.SetBinding(Image.SourceProperty, new Binding("Thumbnail"));
            ItemTemplate = new DataTemplate { VisualTree = image };
            ScrollViewer.SetHorizontalScrollBarVisibility(this, System.Windows.Controls.ScrollBarVisibility.Auto);
            // A horizontal VirtualizingStackPanel lays the thumbnails out in one row.
            var panel = new FrameworkElementFactory(typeof(VirtualizingStackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            ItemsPanel = new ItemsPanelTemplate(panel);
        }

        public event RoutedPropertyChangedEventHandler<Photo> DisplayPhotoChanged
        {
            add { AddHandler(DisplayPhotoChangedEvent, value); }
            remove { RemoveHandler(DisplayPhotoChangedEvent, value); }
        }

        public event RoutedPropertyChangedEventHandler<int> PhotosCountChanged
        {
            add { AddHandler(PhotosCountChangedEvent, value); }
            remove { RemoveHandler(PhotosCountChangedEvent, value); }
        }

        /// <summary>The photo shown in the viewer: the selected one.</summary>
        public Photo DisplayPhoto
        {
            // Null when nothing is selected or the strip is empty.
            get { return SelectedItem as Photo; }
        }

        public int PhotosCount { get; private set; }

        public PhotoGallery GetGallery()
        {
            return _gallery;
        }

        /// <summary>Builds the gallery of the given file's folder, or of the photo service's photos on a browser launch.</summary>
        public void LoadImages(string filename, long id, bool browserLaunch)
        {
            // Init must run before Start. A null filename becomes an empty string.
            _gallery.Init(filename ?? string.Empty, browserLaunch, id);
            _gallery.Start();
        }

        /// <summary>Selects the photo at index and scrolls it into view.</summary>
        public void Goto(int index)
        {
            // An index outside the current items is ignored, and with no items every index is.
            if (index < 0 || index >= Items.Count)
                return;
            SelectedIndex = index;
            ScrollIntoView(Items[index]);
        }

        public void Exit()
        {
            _gallery.Stop();
        }

        private void Refill()
        {
            List<Photo> photos;
            // The copy is taken under the gallery's Locker so the list cannot change while it is
            // read. The new list is then bound to ItemsSource.
            lock (_gallery.Locker)
                photos = _gallery.Photos.OfType<Photo>().ToList();
            // Replacing ItemsSource clears the selection, so the same photo object is selected
            // again when it is still in the new list.
            var selected = SelectedItem;
            ItemsSource = photos;
            if (selected != null && photos.Contains(selected))
                SelectedItem = selected;
        }

        void IPhotoGalleryEventReceiver.OnCountChanged(int count)
        {
            // BeginInvoke queues the work on the control's dispatcher, so the count, the items and
            // the event are all handled there, whatever thread calls this.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                int old = PhotosCount;
                PhotosCount = count;
                Refill();
                RaiseEvent(new RoutedPropertyChangedEventArgs<int>(old, count, PhotosCountChangedEvent));
            }));
        }

        void IPhotoGalleryEventReceiver.OnPhotoOriginChanged(Photo photo, BitmapSource image)
        {
            // The image is stored on the calling thread right away. A null image leaves GetOrigin
            // falling back to the thumbnail.
            photo.SetOrigin(image);
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // The check runs when the queued action runs, so nothing is raised if the
                // selection has moved to another photo by then.
                if (photo == DisplayPhoto)
                    RaiseEvent(new RoutedPropertyChangedEventArgs<Photo>(photo, photo, DisplayPhotoChangedEvent));
            }));
        }

        void IPhotoGalleryEventReceiver.OnPhotoThumbnailObtained(Photo photo)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Raised only while no full image is cached, because GetOrigin returns the full
                // image in preference to the thumbnail, so a new thumbnail would change nothing on
                // screen.
                if (photo == DisplayPhoto && !photo.IsLoaded())
                    RaiseEvent(new RoutedPropertyChangedEventArgs<Photo>(photo, photo, DisplayPhotoChangedEvent));
            }));
        }

        void IPhotoGalleryEventReceiver.OnPhotoLoadDone()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Refill runs first so that Goto's index refers to the refreshed items. An
                // out-of-range FocusFileIndex selects nothing.
                Refill();
                Goto(_gallery.FocusFileIndex);
            }));
        }
    }
}
