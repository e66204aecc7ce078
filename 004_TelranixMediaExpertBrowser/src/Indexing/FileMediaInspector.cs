/*
 * Inspects media stored as files under a source root. OnProcessMedia builds the full path, runs
 * any pending delete and rename, then opens one FileStream and hands control to the base
 * inspection. The stream is writable only when a rotate, a save or an applicable metadata
 * writeback needs it. The load, save, rotate, writeback and metadata-read callbacks all share that
 * stream and one 4096-byte copy buffer, and each writing step flushes and rewinds it so the next
 * step reads from the start. A write guard around the inspection commits on success and rolls back
 * otherwise.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Media.Imaging;
using Microsoft.VisualBasic.FileIO;

namespace Telranix.MediaExpert.Browser.Indexing
{
	sealed class FileMediaInspector : MediaInspector
	{
		/// <summary>
		/// Copy buffer shared by OnLoad and OnSave; its length is the chunk size of each read.
		/// </summary>
		readonly byte[] _buffer;

		/// <summary>
		/// Whether _fileStream is writable; CreateFileStream clears it when the writable open
		/// fails, and OnWriteback checks it.
		/// </summary>
		bool _canWrite;

		readonly IBitmapSourceDecoder _decoder;

		readonly KeywordTagService.KeywordTagMetadataReader _keywordMetadataReader;

		FileInfo _fileInfo;

		string _filename;

		FileStream _fileStream;

		/// <summary>
		/// True only when the file is unchanged since the last inspection, a writeback is pending
		/// and the decoder can write metadata to this file.
		/// </summary>
		bool _isFileTypeSupportMetadata;

		readonly PersonTagService.PersonTagMetadataReader _personMetadataReader;

		/// <summary>
		/// Error from the last failed writable open; OnRotate and OnSave report its message instead
		/// of writing.
		/// </summary>
		Exception _createWriteStreamException;

		internal FileMediaInspector(IBitmapSourceDecoder decoder)
		{
			_buffer = new byte[4096];
			_decoder = decoder;
			_keywordMetadataReader = KeywordTagService.CreateMetadataReader();
			_personMetadataReader = PersonTagService.CreateMetadataReader();
		}

		/// <summary>
		/// Tries the current culture first, then the invariant culture, and returns null when the
		/// input is empty or both parses fail. A value with a known kind is converted to local
		/// time; an unspecified one keeps its clock reading and is only relabelled local, so a
		/// reading of 10:00 stays 10:00.
		/// </summary>
		static DateTime? ConvertDateTaken(string dateTaken)
		{
			if(string.IsNullOrEmpty(dateTaken))
			{
				return null;
			}
			DateTime dt;
			if(!DateTime.TryParse(dateTaken, CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out dt) && !DateTime.TryParse(dateTaken, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out dt))
			{
				return null;
			}
			if(dt.Kind != DateTimeKind.Unspecified)
			{
				return dt.ToLocalTime();
			}
			return new DateTime(dt.Ticks, DateTimeKind.Local);
		}

		/// <summary>
		/// Returns a read-write stream when one is asked for and can be opened. On failure it
		/// records the exception and clears _canWrite, then returns null, or a read-only stream
		/// that lets other handles read and write when shouldOpenForReadIfReadOnly is set.
		/// </summary>
		FileStream CreateFileStream(bool canWrite, bool shouldOpenForReadIfReadOnly)
		{
			_createWriteStreamException = null;
			_canWrite = canWrite;
			if(_canWrite)
			{
				try
				{
					return new FileStream(_filename, FileMode.OpenOrCreate, FileAccess.ReadWrite);
				}
				catch(Exception ex)
				{
					_createWriteStreamException = ex;
				}
				_canWrite = false;
				if(!shouldOpenForReadIfReadOnly)
				{
					return null;
				}
			}
			return new FileStream(_filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
		}

		protected override DateTime GetTimeStamp()
		{
			return Helpers.Helper.GetTimestamp(_fileInfo);
		}

		protected override void OnDelete()
		{
			try
			{
				// Sends the file to the recycle bin; a file that is already gone is not reported
				// as an error.
				FileSystem.DeleteFile(_filename, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);
			}
			catch(FileNotFoundException)
			{
			}
		}

		public override void OnDispose()
		{
			// Base disposal releases the database first, then the person reader is released.
			base.OnDispose();
			_personMetadataReader.Dispose();
		}

		protected override void OnInspectMetadata()
		{
			// A thumbnail is decoded only when none is stored yet and the media is visible.
			var inspectThumbnail = !Media.ThumbnailData.HasThumbnail && Media.IsVisible;
			var result = _decoder.ReadThumbnailAndMetadata(_filename, _fileStream, inspectThumbnail);
			Media.Created = _fileInfo.CreationTime;
			Media.FileSize = _fileInfo.Length;
			Media.Modified = _fileInfo.LastWriteTime;
			Media.PixelHeight = result.PixelHeight;
			Media.PixelWidth = result.PixelWidth;
			if(result.Metadata != null)
			{
				var metadata = result.Metadata;
				Media.ApplicationName = metadata.ApplicationName;
				Media.CameraManufacturer = metadata.CameraManufacturer;
				Media.CameraModel = metadata.CameraModel;
				Media.Comment = metadata.Comment;
				Media.Copyright = metadata.Copyright;
				// A missing or unparsable date taken falls back to the file creation time.
				Media.DateTaken = ConvertDateTaken(metadata.DateTaken) ?? Media.Created;
				Media.Rating = ReadRating(metadata);
				Media.Subject = metadata.Subject;
				Media.Title = metadata.Title;
				_keywordMetadataReader.ReadMeadata(Media, metadata);
				_personMetadataReader.ReadMeadata(Media, metadata);
			}
			if(result.Bitmap != null)
			{
				MediaSource.ThumbnailDatabase.SaveThumbnail(Media, result.Bitmap);
			}
			// A preview-only decode leaves MetadataDone false, so DoInspect queues the media again
			// for a full pass.
			if(!result.IsPreviewOnly)
			{
				Media.InspectData.MetadataDone = true;
			}
			Media.InspectData.PersonRecognitionDone = true;
		}

		protected override void OnLoad()
		{
			int bytesRead;
			// Copies the file into the load input stream in buffer-sized chunks until end of file
			// or cancellation; a cancelled copy is not marked completed.
			while(!LoadActionArgs.Cancellation.IsCancellationRequested && (bytesRead = _fileStream.Read(_buffer, 0, _buffer.Length)) > 0)
			{
				LoadActionArgs.InputStream.Write(_buffer, 0, bytesRead);
			}
			if(!LoadActionArgs.Cancellation.IsCancellationRequested)
			{
				LoadActionArgs.InputStream.MarkAsCompleted();
			}
			// Rewinds so the metadata read that follows in DoInspect starts at byte 0.
			_fileStream.Position = 0L;
		}

		protected override void OnProcessMedia()
		{
			var root = ((FileMediaSource)MediaSource).Root;
			_filename = Path.Combine(root, Media.Filepath[0], Media.Filename);
			_fileInfo = new FileInfo(_filename);
			// A timestamp that differs from the stored one means the file changed since it was
			// last inspected, so a pending metadata writeback is not applied to it.
			var sourceChanged = Media.InspectData.TimeStamp != Helpers.Helper.GetTimestamp(_fileInfo);
			_isFileTypeSupportMetadata = !sourceChanged && HasWriteback && _decoder.CanWriteMetadata(_filename);
			Media.IsReadOnly = _fileInfo.Exists && _fileInfo.IsReadOnly;
			// A writable open is requested only for a rotate, a save or an applicable writeback,
			// and never for a read-only file.
			var canWrite = (RotateActionArgs != null || _isFileTypeSupportMetadata || SaveActionArgs != null) && !Media.IsReadOnly;
			// If the writable open fails, a read-only stream is still opened when inspection is
			// already complete or a load is waiting.
			var shouldOpenReadIfReadOnly = Media.InspectData.IsInspectCompleted || LoadActionArgs != null;
			// Delete and rename run before the file is opened; a deleted media stops here.
			if(!DoDeleteAndRename())
			{
				return;
			}
			using(_fileStream = CreateFileStream(canWrite, shouldOpenReadIfReadOnly))
			{
				var done = false;
				// The guard exists only for writable streams; it commits when DoInspect returns
				// true and rolls back with the stream when DoInspect returns false or throws.
				var writeSafeGuard = _canWrite ? FileWriteSafeGuard.Create(_filename, _fileStream) : null;
				try
				{
					done = DoInspect();
				}
				finally
				{
					if(writeSafeGuard != null)
					{
						if(done)
						{
							writeSafeGuard.Commit();
						}
						else
						{
							writeSafeGuard.Rollback(_fileStream);
						}
					}
				}
			}
		}

		protected override void OnRename()
		{
			if(!_fileInfo.Exists)
			{
				return;
			}
			var root = ((FileMediaSource)MediaSource).Root;
			// The new name stays in the same folder under the source root.
			var destFilename = Path.Combine(root, Media.Filepath[0], RenameActionArgs.NewName);
			_fileInfo.MoveTo(destFilename);
			_filename = destFilename;
			var taken = false;
			try
			{
				// Enter with a taken flag lets the finally block release the monitor only if it
				// was acquired; the entry is removed and re-added around the change of Filename
				// and Uri.
				System.Threading.Monitor.Enter(MediaSource.Medias, ref taken);
				MediaSource.Medias.Remove(Media);
				Media.Filename = RenameActionArgs.NewName;
				// Drops the first three characters of the full path, so C:\Photos\a.jpg gives
				// Photos\a.jpg.
				Media.Uri = destFilename.Substring(3);
				MediaSource.Medias.AddReplace(Media);
			}
			finally
			{
				if(taken)
				{
					System.Threading.Monitor.Exit(MediaSource.Medias);
				}
			}
		}

		protected override bool OnRotate()
		{
			// A failed writable open becomes the rotate error; returning false lets DoInspect
			// carry on without a rollback.
			if(_createWriteStreamException != null)
			{
				RotateActionArgs.Error = _createWriteStreamException.Message;
				return false;
			}
			_decoder.RotateBitmap(RotateActionArgs.Angle, _filename, _fileStream);
			// Flush(true) pushes the data through to disk before the stream is rewound for the
			// next reader.
			_fileStream.Flush(true);
			_fileStream.Position = 0L;
			return true;
		}

		protected override MediaInspector.SaveResult OnSave()
		{
			// Reverted leaves the existing file untouched, because nothing has been written.
			if(_createWriteStreamException != null)
			{
				SaveActionArgs.Error = _createWriteStreamException.Message;
				return MediaInspector.SaveResult.Reverted;
			}
			// The file is truncated before copying, so a cancelled copy leaves it partial; that is
			// reported as Corrupted, which makes the guard roll it back.
			_fileStream.SetLength(0L);
			int bytesRead;
			while(!SaveActionArgs.Cancellation.IsCancellationRequested && (bytesRead = SaveActionArgs.OutputStream.Read(_buffer, 0, _buffer.Length)) > 0)
			{
				_fileStream.Write(_buffer, 0, bytesRead);
			}
			_fileStream.Flush(true);
			_fileStream.Position = 0L;
			if(!SaveActionArgs.Cancellation.IsCancellationRequested)
			{
				return MediaInspector.SaveResult.Completed;
			}
			return MediaInspector.SaveResult.Corrupted;
		}

		protected override bool OnWriteback()
		{
			// With no writable stream, true (nothing to write) comes back when
			// _isFileTypeSupportMetadata is false; false keeps HasWriteback set, so ProcessMedia
			// flags the media for another attempt.
			if(!_canWrite)
			{
				return !_isFileTypeSupportMetadata;
			}
			_decoder.WriteMetadata(_filename, _fileStream, Media);
			_fileStream.Flush(true);
			_fileStream.Position = 0L;
			return true;
		}

		/// <summary>
		/// Prefers System.Rating and folds it into 0 to 5 stars, so 50 gives 3 and anything above
		/// 87 gives 5; without that property BitmapMetadata.Rating is used as is.
		/// </summary>
		static int ReadRating(BitmapMetadata metadata)
		{
			if(!metadata.ContainsQuery("System.Rating"))
			{
				return metadata.Rating;
			}
			ushort rating = (ushort)metadata.GetQuery("System.Rating");
			if(rating == 0)
			{
				return 0;
			}
			if(rating >= 1 && rating <= 12)
			{
				return 1;
			}
			if(rating >= 13 && rating <= 37)
			{
				return 2;
			}
			if(rating >= 38 && rating <= 62)
			{
				return 3;
			}
			if(rating >= 63 && rating <= 87)
			{
				return 4;
			}
			return 5;
		}
	}
}
