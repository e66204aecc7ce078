/*
 * Holds one Flickr album's id, name and checked state; name and checked state are dependency
 * properties so the UI can bind to them.
 */
using System.Windows;

namespace Telranix.MediaExpert.Browser.Indexing
{
	public class FlickrAlbum : DependencyObject
	{
		public string Id;

		public bool IsChecked
		{
			get { return (bool) GetValue(IsCheckedProperty); }
			set { SetValue(IsCheckedProperty, value); }

		}
		public string Name
		{
			get { return (string)GetValue(NameProperty); }
			set { SetValue(NameProperty, value); }
		}

		/// <summary>
		/// Registered with default metadata, so IsChecked starts false and Name starts null; the
		/// scanner reads IsChecked to choose which albums to scan.
		/// </summary>
		public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool), typeof(FlickrAlbum), new UIPropertyMetadata());
		public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(FlickrAlbum), new UIPropertyMetadata());
	}
}
