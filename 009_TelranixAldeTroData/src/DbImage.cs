using System;
using System.IO;

namespace Telranix.AldeTro.Data
{
	/// <summary>
	/// Proper image.
	/// </summary>
	public class DbImage
	{
		/// <summary>
		/// Gets the database identifier of this image or 0 if it is not persisted.
		/// </summary>
		public int Id { get; internal set; }

		/// <summary>
		/// Gets or sets the guid of the image.
		/// </summary>
		public Guid Guid { get; set; }

		/// <summary>
		/// Gets or sets the width of the image in pixels.
		/// </summary>
		public int Width { get; set; }

		/// <summary>
		/// Gets or sets the height of the image in pixels.
		/// </summary>
		public int Height { get; set; }

		/// <summary>
		/// Gets the path of the image on disk.
		/// </summary>
		public string FileName { get; set; }

		/// <summary>
		/// Gets the length of the image on disk.
		/// </summary>
		public int FileSize { get; set; }

		/// <summary>
		/// Gets or sets the copyright owner or null if it is unknown.
		/// </summary>
		public string Copyright { get; set; }

		/// <summary>
		/// Gets the extension of the file name.
		/// </summary>
		public string Extension
		{
			// Follows Path.GetExtension: the result includes the leading dot, is empty when the
			// name has no extension, and is null when FileName is null. An invalid path character
			// in FileName makes it throw.
			get { return Path.GetExtension(FileName); }
		}
	}
}
