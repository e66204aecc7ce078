/*
 * A modal properties control for one media element that edits a local copy of the element's rating
 * and writes it back only on close. Setting Media copies the element's rating into Rating. The
 * close command compares the two and, when they differ and Rating is not null, creates a
 * writeback, sets the rating and completes it before raising Closed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telranix.MediaExpert.Browser;
using Telranix.MediaExpert.Browser.Commands;

namespace BRAVATRO.Shell.Browser
{
    public class MediaProperties : Control, IModalDialog
    {
        public static readonly DependencyProperty MediaProperty = 
            DependencyProperty.Register("Media", typeof(ElementInstance), typeof(MediaProperties), 
            new UIPropertyMetadata(null, OnMediaChanged));
        
        public static readonly DependencyProperty RatingProperty = 
            DependencyProperty.Register("Rating", typeof(int?), typeof(MediaProperties), new UIPropertyMetadata(null));

        static MediaProperties()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MediaProperties), new FrameworkPropertyMetadata(typeof(MediaProperties)));
        }

        public MediaProperties()
        {
            CloseCommand = new RelayCommand(HandleCloseCommand);
        }

        public ElementInstance Media
        {
            get { return (ElementInstance)GetValue(MediaProperty); }
            set { SetValue(MediaProperty, value); }
        }

        private static void OnMediaChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var mediaProperty = (MediaProperties)d;
            // Clearing Media leaves the previous Rating in place.
            if (mediaProperty.Media != null)
            {
                mediaProperty.Rating = mediaProperty.Media.Rating;
            }
        }

        public int? Rating
        {
            get { return (int?)GetValue(RatingProperty); }
            set { SetValue(RatingProperty, value); }
        }

        public ICommand CloseCommand { get; set; }

        /// <summary>
        /// Raised on every close command, after any writeback.
        /// </summary>
        public event EventHandler Closed;

        private void HandleCloseCommand(object obj)
        {
            // Clearing the rating to null is never written back. For example, rating 3 edited to 5
            // writes 5, but 3 edited to null writes nothing; Closed is raised either way.
            if (Rating != Media.Rating)
            {
                if (Rating != null)
                {
                    var writeBack = Media.CreateWriteback();

                    writeBack.Rating = (int)Rating;
                    writeBack.Complete();
                }
            }

            if (Closed != null)
            {
                Closed(this, EventArgs.Empty);
            }
        }
    }
}
