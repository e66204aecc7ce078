using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using System.Windows.Threading;

using Telranix.MediaExpert.Editor.FileTypes;
using System;
using Telranix.MediaExpert.Editor.Helpers;
using Telranix.MediaExpert.Print;

namespace Telranix.MediaExpert.Viewer
{
	/// <summary>
	/// Photo lookup and image loading services for the viewer
	/// </summary>
    public class PhotoService : DispatcherObject
	{
		/// <summary>
		/// Cached photo info
		/// </summary>
        public List<CachedPhoto> CachedPhotos;

        /// <summary>
        /// Constructor
        /// </summary>
        public PhotoService()
		{
            CachedPhotos = new List<CachedPhoto>();
		}

        /// <summary>
        /// Cancel all viewer tasks
        /// </summary>
		public void CancelAllDownloading()
		{
			OnCancelAllDownloading();
		}
		/// <summary>
		/// Quit viewer routine
		/// </summary>
		public void Quit()
		{
			OnQuit();
		}
		/// <summary>
		/// Start a download procedure
		/// </summary>
		/// <param name="fileName">The cached photo filename</param>
		/// <param name="id">The id of the photo if disponibile </param>
		public void Download(string fileName, long id)
		{
			// Unknown photos are ignored, so the handlers never receive null.
			CachedPhoto photo = GetPhoto(fileName, id);
			if (photo == null) return;
			OnDownloadPhoto(photo);
		}
		/// <summary>
		/// Start an edit procedure
		/// </summary>
		/// <param name="fileName">The photo filename</param>
		/// <param name="id">The id of the photo if disponibile</param>
		public void Edit(string fileName, long id)
		{
			CachedPhoto photo = GetPhoto(fileName, id);
			if (photo != null)
			{
				OnEdit(photo);
			}
		}
		/// <summary>
		/// Get the rating of a photo
		/// </summary>
		/// <param name="fileName">Photo Filename</param>
		/// <param name="id">Photo id if disponibile</param>
		/// <returns>Rating (zero if the photo is not found)</returns>
		public int GetRate(string fileName, long id)
		{
			CachedPhoto photo = GetPhoto(fileName, id);
			if (photo == null)
				return 0;
			return OnGetRate(photo);
		}
		/// <param name="fileName">The photo filename</param>
		/// <param name="id">The photo id if disponibile</param>
		public BitmapSource GetBitmapImage(string fileName, long id)
		{
			var photo = GetPhoto(fileName, id);

			if (photo == null)
				return null;

			// An offline photo is read from disk. An online one only triggers a download request
			// and null is returned, so callers must handle null.
			if (photo.IsOnline == false)
				return LoadImageFromFile(photo.Filename);

			this.OnDownloadPhoto(photo);

			return null;


		}

		/// <summary>
		/// <see cref="SetRate"/>
		/// </summary>
		/// <param name="fileName"><see cref="SetRate"/></param>
		/// <param name="id"><see cref="SetRate"/></param>
		/// <param name="iRating"><see cref="SetRate"/></param>
		public void SetRate(string fileName, long id, int iRating)
		{
			CachedPhoto photo = GetPhoto(fileName, id);
			if (photo != null)
			{
				OnSetRate(photo, iRating);
			}
		}
		public void Rotate(string fileName, long id, double angle)
		{
			CachedPhoto photo = GetPhoto(fileName, id);
			if (photo != null)
			{
				OnRotate(photo, angle);
			}
		}
		public void GetCachedPhotoThumbnail(CachedPhoto photo)
		{
			if (photo != null)
				OnGetThumbnail(photo);
		}

		protected virtual void OnCancelAllDownloading()
		{			
		}
		/// <summary>
		/// <see cref="Quit"/>
		/// </summary>
		protected virtual void OnQuit()
		{
			// An override that skips this base call leaves IsDisposing false, and GetPhoto keeps
			// finding cached photos.
			this.IsDisposing = true;
			CachedPhotos = null;
		}
		/// <summary>
		/// <see cref="Edit"/>
		/// </summary>
		/// <param name="photo">The cached photo</param>
		protected virtual void OnEdit(CachedPhoto photo)
		{			
		}
		/// <summary>
		/// <see cref="GetRate"/>
		/// </summary>
		/// <param name="photo"><see cref="CachedPhoto"/> </param>
		/// <returns><see cref="GetRate"/></returns>
		protected virtual int OnGetRate(CachedPhoto photo)
		{
			// Default rating is 0, the same value GetRate returns for an unknown photo.
			return 0;
		} 

		protected virtual void OnSetRate(CachedPhoto photo, int iRating)
		{
		}
		protected virtual void OnRotate(CachedPhoto photo, double angle)
		{
		}
		/// <summary>
		/// <see cref="Download"/>
		/// </summary>
		/// <param name="photo"><see cref="CachedPhoto"/> </param>
		protected virtual void OnDownloadPhoto(CachedPhoto photo)
		{
		}
		protected virtual void OnGetThumbnail(CachedPhoto photo)
		{
		}

		/// <summary>
		/// Internal helper method for photo properties retrieval
		/// </summary>
		/// <param name="filename">Photo filename</param>
		/// <param name="id">Internal photo Id</param>
		/// <returns>CachedPhoto instance or null if an error occurred</returns>
		public CachedPhoto GetPhoto(string filename, long id)
		{
            List<CachedPhoto> items = this.CachedPhotos;

            // OnQuit sets the list to null, so afterwards every lookup returns null and each
            // public request does nothing.
            if (items == null) return null;

			// A negative id means lookup by file name. Otherwise only the id is compared and the
			// file name is ignored. On duplicates the first match wins.
			if (id < 0)
				return items.FirstOrDefault((item) => item.Filename == filename);

			return
			items.FirstOrDefault((item) => item.Id == id);
		}

		/// <summary>
		/// Determine whether a file name with a given extension is an image file
		/// </summary>
		public bool IsImageFile(string filename)
		{
			string ext = Path.GetExtension(filename);
			// A null name or a name without an extension returns false.
			if (string.IsNullOrEmpty(ext))
				return false;

			ext.ToLower();

			// The comparison ignores case, so .JPG and .jpg both match.
			if (String.Compare(ext, ".jpg", true) == 0
				|| String.Compare(ext, ".jpeg", true) == 0
				|| String.Compare(ext, ".bmp", true) == 0
				|| String.Compare(ext, ".png", true) == 0
				|| String.Compare(ext, ".gif", true) == 0)
			{
				return true;
			}

			return false;
		}
		/// <summary>
		/// Determine whether a file name with a given extension can be decoded natively
		/// </summary>
		public bool IsNativeDecodeAvailable(string filename)
		{
			string ext = Path.GetExtension(filename);

			if (string.IsNullOrEmpty(ext))
				return false;

			// Same five extensions as IsImageFile. Keep both lists in step.
			if (String.Compare(ext, ".jpg", true) == 0
				|| String.Compare(ext, ".jpeg", true) == 0
				|| String.Compare(ext, ".bmp", true) == 0
				|| String.Compare(ext, ".png", true) == 0
				|| String.Compare(ext, ".gif", true) == 0)
			{
				return true;
			}

			return false;
		}

		public BitmapSource LoadImageFromFile(string filename)
		{
			// Native decoding comes first. An unsupported extension or a null result falls through
			// to the registered file type decoder.
			if (IsNativeDecodeAvailable(filename))
			{
				BitmapSource image = LoadImageNative(filename);
				if (image != null)
					return image;
			}

			string ext = Path.GetExtension(filename);
			if (!string.IsNullOrEmpty(ext))
			{

				FileType fileType = FileTypesService.Current.GetFileType(ext);
				if (fileType != null)
				{
					// Only IO, access, unsupported and format errors become null. Any other
					// exception from the decoder reaches the caller.
					try
					{
						FileTypeArgs args = fileType.Load(filename);
						return args.BitmapSource;
					}
					catch (IOException)
					{
					}
					catch (UnauthorizedAccessException)
					{
					}
					catch (NotSupportedException)
					{
					}
					catch (FileFormatException)
					{
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Helper method for creating a an image by rendering
		/// some image source object. This solves
		/// some problems with non uniform JPEG resolution
		/// </summary>
		private static BitmapSource CreateResizedImage(ImageSource source, int width, int height)
		{
			// Draws at pixel size and renders at 96 DPI on both axes, so unequal horizontal and
			// vertical DPI end up equal. For example, an 800x600 source gives an 800x600 bitmap at
			// 96x96.
			Rect rect = new Rect(0, 0, width, height);

			DrawingVisual drawingVisual = new DrawingVisual();

			using (DrawingContext drawingContext = drawingVisual.RenderOpen())
			{
				drawingContext.DrawImage(source, rect);
			}

			RenderTargetBitmap resizedImage = new RenderTargetBitmap(
				(int)rect.Width, (int)rect.Height, // Resized dimensions
				96, 96, // Default DPI values
				PixelFormats.Default); // Standard bitmap format
			resizedImage.Render(drawingVisual);

			return resizedImage;
		}
		/// <summary>
		/// Try to load an image from a file by using
		/// the native method. This doese not depend on file extension but 
		/// will return a null result if it is not possible to load the file
		/// by using the native method
		/// </summary>
		/// <param name="filename">The file of the image</param>
		/// <returns>A BitmapSource object in case of success or a null reference if any error occurred</returns>
		public BitmapSource LoadImageNative(string filename)
		{
			// Any failure, from a bad path to undecodable data, ends in null, so LoadImageFromFile
			// can try the file type decoder.
			try
			{
				
				BitmapImage image = new BitmapImage();

				image.BeginInit();
				// OnLoad reads the file fully in EndInit, so the file is not held open, and the
				// frozen result can be used from other threads.
				image.CacheOption = BitmapCacheOption.OnLoad;
				image.UriSource = new Uri(filename);

				image.EndInit();
				image.Freeze();

				// Bad hack for non uniform pictures
				if (image.DpiX != image.DpiY)
				{
					// A temp bitmap resized image
					BitmapSource resizedImage = CreateResizedImage(image, image.PixelWidth, image.PixelHeight);

					if (resizedImage != null)
					{
						// Frozen like the unscaled image, so callers get a frozen bitmap on either
						// path.
						resizedImage.Freeze();

						return resizedImage;
					}
				}

				return image;
			}
			catch (Exception)
			{
			}

			return null;
		}

		/// <summary>
		/// Helper method for Exif thumbnail decoding
		/// </summary>
		/// <param name="photo">The photo whose file is read</param>
		public static BitmapSource GetThumbnailFromExif(Photo photo)
		{
			string filename = photo.Filename;

			// Image data validation is turned off, so the size and property tags are read without
			// validating the pixel data.
			FileStream fs = File.OpenRead(filename);
			System.Drawing.Image image = null;
			System.Drawing.Imaging.PropertyItem thumbpi;
			try
			{

			// Read the exif data
			image = System.Drawing.Image.FromStream(fs, false, false);

			// Width and height are set before any tag is checked, so the photo is updated even
			// when null is returned for a missing thumbnail.
			photo.Width = image.Width;
			photo.Height = image.Height;

			bool any = image.PropertyIdList.Any((t) => t == 0x112); //Orientation info
			
			if (any) { //Try to query the exif orientation
				System.Drawing.Imaging.PropertyItem prop = image.GetPropertyItem(0x112);
				if (prop.Type == 3) //type uint16?
				{
					// Joins the first two value bytes with the low byte first. Bytes 6, 0 give 6,
					// and bytes 1, 2 give 513.
					ushort orient = (ushort)(prop.Value[0] + (prop.Value[1] << 8));
					photo.ExifOrientation = (ExifOrientation)orient;
				}
			}

			any = image.PropertyIdList.Any((t) => t == 0x501B); //Enconded Thumbnail
			if (!any)
			{
				// No thumbnail tag: the streams are released and null is returned, but size and
				// orientation have already been written to the photo.
				fs.Close();
				fs.Dispose();
				image.Dispose();
				return null;
			}

			// Get the thumbnail item
			thumbpi = image.GetPropertyItem(0x501B);


			// The file and the image are released here. After this point only the property item's
			// value bytes are used.
			fs.Close();
			fs.Dispose();

			image.Dispose();
			}
			finally
			{
				fs.Dispose();
				if (image != null)
					image.Dispose();
			}

			// Create a memory stream for encoded thumbnail
			MemoryStream ms = new MemoryStream(thumbpi.Value.Length);
			ms.Write(thumbpi.Value, 0, thumbpi.Value.Length);
			ms.Seek(0, SeekOrigin.Begin);

			// Decode the image thumbnail from memory
			BitmapImage thumb = new BitmapImage();
			thumb.BeginInit();
			// OnLoad decodes the whole stream during EndInit, which is why the memory stream can
			// be closed once the bitmap is frozen.
			thumb.CacheOption = BitmapCacheOption.OnLoad;
			thumb.StreamSource = ms;
			thumb.EndInit();
			
			thumb.Freeze();

			// We can close the memory steam now
			ms.Close();
			ms.Dispose();

			return thumb;
		}

		/// <summary>
		/// Whether the service is being disposed
		/// </summary>
		public bool IsDisposing
		{
			get;
			private set;
		}

		/// <summary>
		/// If the toolbar menu is pinned and visible
		/// </summary>
		public bool IsToolbarPinned
		{
			get;
			set;
		}
	}
}
