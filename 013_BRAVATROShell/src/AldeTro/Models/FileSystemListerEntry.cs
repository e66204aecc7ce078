/*
 * Represents one file-system path as a list entry. It derives a display name from the path, falls
 * back to a default file or folder icon, and loads a thumbnail lazily through an optional
 * FileSystemThumbnail. Until the asynchronous callback stores an image, thumbnail reads return a
 * placeholder. The callback then raises PropertyChanged for "Thumbnail" so that bound views read
 * the property again.
 */
using System;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telranix.Controls;
using Telranix.Core;

namespace BRAVATRO.Shell.AldeTro.Models
{
	public class FileSystemListerEntry : IListerEntry, INotifyPropertyChanged
	{
		#region member

		private static readonly BitmapImage DefaultFileIcon = new BitmapImage(new Uri("/Telranix.Controls;component/Images/icons-16/document.png", UriKind.Relative));
		private static readonly BitmapImage DefaultDirectoryIcon = new BitmapImage(new Uri("/Telranix.Controls;component/Images/icons-16/folder.png", UriKind.Relative));
		private static readonly BitmapImage Placeholder = new BitmapImage(new Uri("/Telranix.Controls;component/Images/icons-32/image.png", UriKind.Relative));
		private static readonly BitmapImage Exclamation = new BitmapImage(new Uri("/Telranix.Controls;component/Images/icons-32/image-exclamation.png", UriKind.Relative));

		private string _path;
		private string _name;
		private string _displayName;
		protected ImageSource _icon;
		private FileSystemThumbnail _thumbnail;
		private Visual _visual;
		private ImageSource _thumb;

		#endregion member

		public event PropertyChangedEventHandler PropertyChanged;

		public void OnPropertyChanged( string propertyName )
		{
			if (PropertyChanged != null)
			{
				PropertyChanged.Invoke( this, new PropertyChangedEventArgs( propertyName ) );
			}
		}

		public FileSystemListerEntry( string path, string name = null, FileSystemThumbnail thumbnail = null )
		{
			_path = path;
			_name = name;
			_thumbnail = thumbnail;
		}

		public string Path
		{
			get { return _path; }
		}

		public Guid Guid { get; set; }

		public string Name
		{
			get
			{
				// The derived name is computed once and cached in _name. It is the text after the
				// last directory separator or, when there is none, the text after the first volume
				// separator. A null or empty path is named "Root".
				if (_name == null)
				{
					if (!string.IsNullOrEmpty( _path ))
					{
						var nameIdx = _path.LastIndexOf( FileSystem.DirectorySeparator );
						if (nameIdx != -1)
						{
							_name = _path.Substring( nameIdx + 1 );
						}
						else
						{
							var vol = _path.IndexOf( FileSystem.VolumeSeparator );
							_name = _path.Substring( vol + FileSystem.VolumeSeparator.Length );
						}
					}
					else
					{
						_name = "Root";
					}

				}

				return _name;
			}
		}

		public string DisplayName
		{
			// Setting DisplayName to null restores the fallback to the derived Name.
			get { return _displayName ?? Name; }
			set { _displayName = value; }
		}

		public int Width { get; set; }

		public int Height { get; set; }

		public string Copyright { get; set; }

		public virtual bool IsDirectory
		{
			get { return false; }
		}

		public ImageSource Thumbnail
		{
			// Bound views get thumbnails requested with a long edge of 75.
			get { return GetThumbnail( 75 ); }
		}

		/// <summary>
		/// Once a thumbnail has arrived it is cached and returned for any longEdge. Until then each
		/// call asks for a thumbnail at the requested size and returns the placeholder, or the
		/// thumbnail itself when it is handed on at once (the archive's, a text's, a template's):
		/// the binding that reads this getter sets its result last.
		/// </summary>
		public ImageSource GetThumbnail( int longEdge )
		{
			if (_thumb != null)
			{
				return _thumb;
			}

			ImageSource tmp = Placeholder;

			if (_thumbnail != null)
			{
				_thumbnail.GetThumbnailAsync( longEdge, i =>
				{
					// A non-null _thumb makes later calls return at once, so the request is not
					// repeated.
					_thumb = i;
					if (_thumb != null)
					{
						OnPropertyChanged( "Thumbnail" );
					}
					else
					{
						// A null result is replaced by the exclamation image and cached, so a
						// failed thumbnail is shown as such and not requested again.
						_thumb = Exclamation;
						OnPropertyChanged( "Thumbnail" );
					}
				} );
			}

			// This returns the stored image if the callback already ran during GetThumbnailAsync,
			// and otherwise the placeholder.
			return _thumb ?? tmp;
		}

		public Visual Visual
		{
			get { return _visual; }
			set { _visual = value; }
		}

		public virtual ImageSource Icon
		{
			// The default icon is chosen from IsDirectory, which subclasses may override, and is
			// cached in _icon after the first read.
			get { return _icon ?? (_icon = IsDirectory ? DefaultDirectoryIcon : DefaultFileIcon); }
			set { _icon = value; }
		}
	}
}
