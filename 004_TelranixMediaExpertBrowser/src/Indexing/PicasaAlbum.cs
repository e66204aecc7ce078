/*
 * Holds one Picasa album's identifier, display name and checked state. Name and IsChecked are WPF
 * dependency properties, so bound views pick up their changes; Id is a plain field.
 */
using System.Windows;

namespace Telranix.MediaExpert.Browser.Indexing
{
    public class PicasaAlbum : DependencyObject
    {
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool), typeof(PicasaAlbum), new UIPropertyMetadata());
       public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(PicasaAlbum), new UIPropertyMetadata());

        /// <summary>
        /// Matched against the last '/'-separated segment of an album entry's id URI when albums
        /// are selected, created or scanned.
        /// </summary>
        public string Id;
        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }
       public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }
    }
}
