using System.Windows;

namespace Telranix.MediaExpert.Browser.Indexing
{
	/// <summary>
	///   Facebook album info.
	/// </summary>
	public class FacebookAlbum : DependencyObject
	{
		/// <summary>
		///   Facebook album id in Facebook-user.
		/// </summary>
		public string Id;

		/// <summary>
		///   Is album checked for upload photo.
		/// </summary>
		public bool IsChecked
		{
			// Backed by IsCheckedProperty so bindings see changes; the cast assumes the registered
			// bool type, which defaults to false.
			get { return (bool) GetValue(IsCheckedProperty); }
			set { SetValue(IsCheckedProperty, value); }
		}

		/// <summary>
		///   Is album checked flag property. Use <see cref="IsChecked" /> to get/set its value.
		///   See <see cref="DependencyProperty" /> for details.
		/// </summary>
		public static readonly DependencyProperty IsCheckedProperty =
			DependencyProperty.Register("IsChecked", typeof (bool), typeof (FacebookAlbum), new UIPropertyMetadata());

		/// <summary>
		///   Facebook album name;
		/// </summary>
		public string Name
		{
			// Backed by NameProperty, so it reads null until set; only Id is a plain field and
			// raises no change notice.
			get { return (string) GetValue(NameProperty); }
			set { SetValue(NameProperty, value); }
		}

		/// <summary>
		///   Album title text property. Use <see cref="Name" /> to get/set its value.
		///   See <see cref="DependencyProperty" /> for details.
		/// </summary>
		public static readonly DependencyProperty NameProperty =
			DependencyProperty.Register("Name", typeof (string), typeof (FacebookAlbum), new UIPropertyMetadata());
	}
}
