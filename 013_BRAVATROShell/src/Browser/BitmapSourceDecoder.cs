/*
 * Maps a file's extension to a FileType from a cached dictionary, then uses that type to decode
 * bitmaps, thumbnails and metadata, to rotate images, and to rewrite metadata into the same
 * stream. The dictionary is filled only when FileTypesService is set to a non-null value, so that
 * must happen before any lookup; until then every lookup dereferences a null dictionary.
 * WriteMetadata has three paths. .ngm documents get their metadata fields copied and the document
 * is saved again. JPEG and TIFF frames are re-encoded after padding is reserved and each Media
 * field is written. Any other decoder is skipped. If the first encode throws, it is retried once
 * with an empty metadata block of the same format.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using Telranix.MediaExpert.Browser;
using Telranix.MediaExpert.Browser.Indexing;
using Telranix.MediaExpert.Editor;
using Telranix.MediaExpert.Editor.FileTypes;
using Telranix.MediaExpert.Editor.Helpers;
using BRAVATRO.Shell.Properties;
using Extensions = Telranix.MediaExpert.Editor.Extensions;

namespace BRAVATRO.Shell.Browser
{
	public class BitmapSourceDecoder : DependencyObject, IBitmapSourceDecoder
	{
		#region Fields (4)

		/// <summary>
		/// Its change handler copies the service's FileTypesDictionary into
		/// _cachedFileTypeDictionary; setting null keeps the previous dictionary.
		/// </summary>
		public static readonly DependencyProperty FileTypesServiceProperty = DependencyProperty.Register(
			"FileTypesService",
			typeof(FileTypesService),
			typeof(BitmapSourceDecoder),
			new UIPropertyMetadata(HandleFileTypesServiceChanged));

		/// <summary>
		/// Keys are matched against Path.GetExtension output, which keeps the leading dot, for
		/// example ".jpg"; whether case matters depends on the comparer of the supplied dictionary.
		/// </summary>
		private Dictionary<string, FileType> _cachedFileTypeDictionary;

		private readonly KeywordTagService _keywordTagService;

		private readonly PersonTagService _personTagService;

		#endregion Fields

		#region Constructors (1)

		/// <summary>
		/// Keeps the shared Current tag services, which WriteMetadata calls to write keyword and
		/// person tags.
		/// </summary>
		public BitmapSourceDecoder()
		{
			_keywordTagService = KeywordTagService.Current;
			_personTagService = PersonTagService.Current;
		}

		#endregion Constructors

		#region Properties (1)

		public FileTypesService FileTypesService
		{
			get { return (FileTypesService)GetValue(FileTypesServiceProperty); }
			set { SetValue(FileTypesServiceProperty, value); }
		}

		#endregion Properties

		#region Methods (17)

		// Private Methods (15) 

		private static void AddMetadataPadding(BitmapMetadata bitmapMetadata, Media media)
		{
			// The padding value in each of the three locations is only raised, never lowered.
			// GetQuery yields 0 when a query is absent, so a missing padding entry is always
			// written.
			uint paddingAmount = ComputePaddingAmount(media);
			if (GetQuery<uint>(bitmapMetadata, "/app1/ifd/exif/PaddingSchema:Padding") < paddingAmount)
			{
				bitmapMetadata.SetQuery("/app1/ifd/exif/PaddingSchema:Padding", paddingAmount);
			}
			if (GetQuery<uint>(bitmapMetadata, "/xmp/PaddingSchema:Padding") < paddingAmount)
			{
				bitmapMetadata.SetQuery("/xmp/PaddingSchema:Padding", paddingAmount);
			}
			if (GetQuery<uint>(bitmapMetadata, "/app1/ifd/PaddingSchema:Padding") < paddingAmount)
			{
				bitmapMetadata.SetQuery("/app1/ifd/PaddingSchema:Padding", paddingAmount);
			}
		}

		public bool CanSave(string filename)
		{
			string extension = Path.GetExtension(filename);
			FileType fileType;

			// A name with no extension, such as "photo", gives an empty extension and returns
			// false before any lookup.
			return (!string.IsNullOrEmpty(extension) && _cachedFileTypeDictionary.TryGetValue(extension, out fileType) 
					&& fileType != null && fileType.SupportsSaving);
		}

		public bool CanWriteMetadata(string filename)
		{
			string extension = Path.GetExtension(filename);
			FileType fileType;

			// Same test as CanSave, but the type must also support metadata.
			return (!string.IsNullOrEmpty(extension) && _cachedFileTypeDictionary.TryGetValue(extension, out fileType)
					&& fileType != null && fileType.SupportsSaving && fileType.SupportsMetadata);
		}

		/// <summary>
		/// Only JPEG and TIFF get an encoder; null tells WriteMetadata to leave the file alone.
		/// </summary>
		private static BitmapEncoder CreateEncoder(BitmapDecoder decoder)
		{
			if (decoder is JpegBitmapDecoder)
				return new JpegBitmapEncoder();

			if (decoder is TiffBitmapDecoder)
				return new TiffBitmapEncoder();

			return null;
		}

		private static uint ComputePaddingAmount(string s)
		{
			// Two bytes per character, for example "Canon" gives 10; null or empty gives 0.
			if (string.IsNullOrEmpty(s)) return 0;
			return (uint)(s.Length * 2);
		}

		private static uint ComputePaddingAmount(KeywordTag[] keywords)
		{
			int result = 0;
			if (keywords == null)
				return 0;

			// Each keyword costs two bytes per character plus 100, so "sea" and "sky" give 106 +
			// 106 = 212; a null array gives 0.
			for (int i = keywords.Length - 1; i > -1; i--)
				result += keywords[i].Word.Length * 2 + 100;

			return (uint)result;
		}

		private static uint ComputePaddingAmount(PersonTagPosition[] personTagPositions)
		{
			int result = 0;
			if (personTagPositions == null)
				return 0;

			// Same sizing per person name: "Ann" gives 6 + 100 = 106.
			for (int i = 0; i < personTagPositions.Length; i++)
				result += personTagPositions[i].Person.Name.Length * 2 + 100;

			return (uint)result;
		}

		private static uint ComputePaddingAmount(Media media)
		{
			// Field sizes plus fixed allowances of 2, 30, 25 and 1024, which sum to 1081. With
			// every string empty and no tags the result is 1081; a Title of "Hi" makes it 1085.
			// KeywordData and PersonData must be non-null.
			uint result = ComputePaddingAmount(media.ApplicationName);

			result += ComputePaddingAmount(media.CameraManufacturer);
			result += ComputePaddingAmount(media.CameraModel);
			result += 2;
			result += ComputePaddingAmount(media.Comment);
			result += ComputePaddingAmount(media.Copyright);
			result += 30;
			result += ComputePaddingAmount(media.KeywordData.Keywords);
			result += ComputePaddingAmount(media.PersonData.PersonPositions);
			result += 25;
			result += ComputePaddingAmount(media.Subject);
			result += ComputePaddingAmount(media.Title);
			result += 1024;
			return result;
		}

		private static T GetQuery<T>(BitmapMetadata metadata, string query)
		{
			// An absent query or a null value returns default(T). The cast unboxes, so the stored
			// type must be exactly T or it throws InvalidCastException.
			object value = metadata.ContainsQuery(query) ? metadata.GetQuery(query) : null;

			if (value != null) return (T)value;

			return default(T);
		}

		private static void HandleFileTypesServiceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			BitmapSourceDecoder owner = (BitmapSourceDecoder)d;
			FileTypesService value = (FileTypesService)e.NewValue;
			if (value == null)
				return;

			owner._cachedFileTypeDictionary = value.FileTypesDictionary;
		}

		private static bool IsNgmFormat(string extension)
		{
			// Case-insensitive, so ".NGM" also matches.
			return ".ngm".Equals(extension, StringComparison.OrdinalIgnoreCase);
		}

		public BitmapSource ReadBitmap(string filename, Stream stream)
		{
			string extension = Path.GetExtension(filename);
			FileType fileType;

			// GetExtension returns null only for a null filename; an empty extension still reaches
			// the lookup and fails there unless "" is a key.
			if (extension == null || !_cachedFileTypeDictionary.TryGetValue(extension, out fileType))
			{
				throw new NotSupportedException(String.Format(Resources.FileTypeIsNotSupported, extension));
			}
			return fileType.Load(stream).BitmapSource;
		}

		public BitmapSourceDecodeResult ReadThumbnailAndMetadata(string filename, Stream stream, bool usePreviewIfAvailable)
		{
			string extension = Path.GetExtension(filename);
			FileType fileType;

			if (extension == null ||
				!_cachedFileTypeDictionary.TryGetValue(extension, out fileType))
				throw new NotSupportedException(String.Format(Resources.FileTypeIsNotSupported, extension));

			// Any failure while loading is rethrown as NotSupportedException, and the original
			// exception is dropped.
			try
			{
				FileTypeThumbnailMetadataResult r = fileType.LoadThumbnailMetadata(stream, usePreviewIfAvailable);

				return new BitmapSourceDecodeResult(r.Thumbnail, r.Metadata, r.PixelWidth, r.PixelHeight, r.IsPreviewOnly);
			}
			catch
			{
				throw new NotSupportedException(String.Format(Resources.FileTypeIsNotSupported, extension));
			}
		}

		public void RotateBitmap(double angle, string filename, Stream stream)
		{
			string extension = Path.GetExtension(filename);
			FileType fileType;

			if (extension == null ||
				!_cachedFileTypeDictionary.TryGetValue(extension, out fileType))
				throw new NotSupportedException(String.Format(Resources.FileTypeIsNotSupported, extension));

			try
			{
				// A type that cannot both load and save leaves the stream unchanged without error.
				if (fileType.SupportsLoading && fileType.SupportsSaving)
					fileType.Rotate(angle, stream);
			}
			catch
			{
				throw new NotSupportedException(String.Format(Resources.FileTypeIsNotSupported, extension));
			}
		}

		private static void WriteRating(BitmapMetadata m, int rating)
		{
			// System.Rating is written only when the file already has it, mapped as in the switch;
			// a rating of 3 stores 50. Ratings outside 1 to 5 store 0. The Rating property is set
			// in every case.
			if (m.ContainsQuery("System.Rating"))
			{
				ushort ratingValue = 0;

				switch (rating)
				{
					case 1: ratingValue = 1; break;
					case 2: ratingValue = 25; break;
					case 3: ratingValue = 50; break;
					case 4: ratingValue = 75; break;
					case 5: ratingValue = 99; break;
				}

				// ushort selects the object overload; the value is never null, so this always sets
				// the query.
				WriteProperty(m, "System.Rating", ratingValue);
			}

			m.Rating = rating;
		}

		public void WriteMetadata(string filename, Stream stream, Media media)
		{
			string extension = Path.GetExtension(filename);

			// .ngm files go through the document helper and never create a WIC decoder.
			if (IsNgmFormat(extension))
			{
				WriteNgmMetadata(stream, media);
				return;
			}

			// The stream is rewound and emptied only after the decoder and a non-null encoder
			// exist, so unsupported formats keep their content.
			BitmapDecoder decoder = FileType.CreateDecoder(stream);
			BitmapEncoder encoder = CreateEncoder(decoder);
			if (encoder == null)
				return;

			stream.Position = 0;
			stream.SetLength(0);

			var frame = decoder.Frames[0];

			// Edits go to a copy of the first frame's metadata. Only that one frame is added to
			// the encoder.
			BitmapMetadata metadata = ((BitmapMetadata)frame.Metadata).CloneCleanOnError();

			try
			{
				WriteMetadata(metadata, media);
				encoder.Frames.Add(BitmapFrame.Create(frame, frame.Thumbnail, metadata, null));
				encoder.Save(stream);
			}
			catch
			{
				// The fallback builds a new encoder and a blank metadata block of the same format,
				// so earlier metadata in the file is dropped and only the Media fields are
				// written.
				encoder = CreateEncoder(decoder);
				metadata = new BitmapMetadata(metadata.Format);
				stream.SetLength(0);
				stream.Position = 0;
				WriteMetadata(metadata, media);
				encoder.Frames.Add(BitmapFrame.Create(frame, frame.Thumbnail, metadata, null));
				encoder.Save(stream);
			}
		}

		private void WriteMetadata(BitmapMetadata m, Media media)
		{
			// Padding is set before the fields are written.
			AddMetadataPadding(m, media);
			WriteProperty(m, "System.ApplicationName", media.ApplicationName);
			WriteProperty(m, "System.Photo.CameraManufacturer", media.CameraManufacturer);
			WriteProperty(m, "System.Photo.CameraModel", media.CameraModel);
			WriteProperty(m, "System.Comment", media.Comment);
			WriteProperty(m, "System.Copyright", media.Copyright);
			WriteRating(m, media.Rating);
			// Written as an invariant-culture string, so the stored text does not vary with the
			// user's locale.
			m.DateTaken = media.DateTaken.ToString(CultureInfo.InvariantCulture);

			// Both tag services write into the same metadata object that is being built here.
			_keywordTagService.WriteMetadata(media, m);
			_personTagService.WriteMetadata(media, m);
			#region Xmp metadata

			// This is already done by default when you set some fields but we're rewriting metadata
			// so there are already written metadata in the file. We need to write them again here.
			WriteProperty(m, "System.Title", media.Title);
			WriteProperty(m, "System.Subject", media.Subject);

			#endregion
		}

		private static void WriteNgmMetadata(Stream stream, Media media)
		{
			// Fields are copied only when the document has metadata; the document is saved in
			// either case.
			Document doc = NgmDocumentHelper.Load(stream);
			DocumentMetadata metadata = doc.Metadata;

			if (metadata != null)
			{
				KeywordTag[] keywords = media.KeywordData.Keywords;
				metadata.ApplicationName = media.ApplicationName;
				metadata.CameraManufacturer = media.CameraManufacturer;
				metadata.CameraModel = media.CameraModel;
				metadata.Comment = media.Comment;
				metadata.Copyright = media.Copyright;
				metadata.DateTaken = media.DateTaken;
				// Keywords are reduced to their words; a null array clears the document's
				// keywords.
				metadata.Keywords = keywords == null ? null : new ObservableCollection<string>(keywords.Select(k => k.Word));
				metadata.Rating = media.Rating;
				metadata.Subject = media.Subject;
				metadata.Title = media.Title;
			}

			// Rewinding and truncating after loading lets the saved document replace the old bytes
			// completely, even when it is shorter.
			stream.Position = 0;
			stream.SetLength(0);
			NgmDocumentHelper.Save(doc, stream, null);
		}

		private static void WriteProperty(BitmapMetadata metadata, string query, string value)
		{
			// An empty string removes the query rather than writing "".
			if (string.IsNullOrEmpty(value))
				metadata.RemoveQuery(query);
			else
				metadata.SetQuery(query, value);
		}

		/// <summary>
		/// Null removes the query; any other value is set as given.
		/// </summary>
		private static void WriteProperty(BitmapMetadata metadata, string query, object value)
		{
			if (value == null)
				metadata.RemoveQuery(query);
			else
				metadata.SetQuery(query, value);
		}

		#endregion Methods
	}
}
