/*
 * Serves photos by Guid as streams through a per-call WCF service that does not use the
 * synchronization context. Because of this, every lookup in ProjectItemCollection.Current is
 * marshalled onto the WPF dispatcher. DownloadPhoto queues a project-items command on the UI
 * thread and blocks the service thread on a monitor until that command's callback has opened the
 * file. GetPhotoThumbnail does all its work in one synchronous dispatcher call and returns a PNG
 * in memory. Both return Stream.Null when the item or its image is not found.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using Telranix.MediaExpert.Browser;
using Telranix.MediaExpert.Browser.Commands;
using Telranix.MediaExpert.Editor;
using Telranix.MediaExpert.Editor.FileTypes;
using Telranix.MediaExpert.Editor.Helpers;
using BRAVATRO.Shell.Browser;
using BRAVATRO.Shell.Commands;

namespace BRAVATRO.Shell.Interop
{
	/// <summary>
	/// Only Filename and Id are data members; Item stays local and is not serialized.
	/// </summary>
	[DataContract]
	public class PhotoInfo
	{
		[DataMember]
		public string Filename;
		[DataMember]
		public Guid Id;

		internal ProjectItem Item;

		public PhotoInfo()
		{

		}

		/// <summary>
		/// Copies from the item, which must not be null.
		/// </summary>
		public PhotoInfo(ProjectItem item)
		{
			Item = item;
			Filename = item.Filename;
			Id = item.Id;
		}
	}

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall, UseSynchronizationContext = false)]
    public sealed class StreamService : IStreamService
    {
        private sealed class DownloadProjectItems : ProjectItemsCommand
        {
            private readonly Action _callback;
            private readonly ProjectItem _itemToDownload;

            public DownloadProjectItems(ProjectItem itemToDownload, Action callback)
            {
                _callback = callback;
                _itemToDownload = itemToDownload;
            }

            protected override bool CanExecuteOverride(object parameter)
            {
                return true;
            }

            /// <summary>
            /// After the base filtering, the list is reduced to just the requested item, or emptied
            /// if filtering had dropped it.
            /// </summary>
            protected override void FilterProjectItems(List<ProjectItem> list)
            {
                base.FilterProjectItems(list);
                var contains = list.Contains(_itemToDownload);
                list.Clear();

                if (contains)
                {
                    list.Add(_itemToDownload);
                }
            }

            /// <summary>
            /// Ignores the parameter and runs the callback that opens the file.
            /// </summary>
            internal override void DoWork(object parameter)
            {
                _callback();
            }
        }

		public Stream DownloadPhoto(Guid photoId)
		{
			var stream = Stream.Null;
			ProjectItem item = null;
			// Invoke is synchronous, so item is set before it is checked.
			Application.Current.Dispatcher.Invoke(new Action(() =>
			{
				item = ProjectItemCollection.Current.FirstOrDefault(i => i.Id == photoId);
			}));
			if (item != null)
			{
				// local function that will handle the download, it needs to be called on UI thread, so we create a Dispatched command
				Action uiThreadAction = null;
				var syncRoot = new object();
				// The lock is held until Monitor.Wait releases it. The callback's lock in finally
				// can only be taken after the wait has begun, so its Pulse cannot fire before the
				// wait and be missed.
				lock(syncRoot)
				{
					Action callback = () =>
					{
						try
						{
							// Asks for the PNG file type's full-bitmap path of the item.
							var fileType = FileTypesService.Current.GetFileType(typeof(PngFileType));
							var path = item.GetFullBitmapSourceFilename(fileType);
							if (!string.IsNullOrEmpty(path))
							{
								// Returns an open file stream; the caller receives ownership. With no
								// path, or a file that cannot be opened, the result stays Stream.Null.
								stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
							}
						}
						catch (IOException)
						{
							stream = Stream.Null;
						}
						catch (UnauthorizedAccessException)
						{
							stream = Stream.Null;
						}
						finally
						{
							// Runs on every exit from the callback, so the waiting thread is woken
							// even after a failure.
							lock (syncRoot)
							{
								Monitor.Pulse(syncRoot);
							}
						}
                    };

                    Application.Current.Dispatcher.BeginInvoke(uiThreadAction = new Action(() =>
                    {
                        new DownloadProjectItems(item, callback).Execute(null);
                    }));

                    Monitor.Wait(syncRoot);
                }
            }

            return stream;
		}

		/// <summary>
		/// An edited document is rasterized first. The stored thumbnail is used next, and if that
		/// is null the code falls back to the element's thumbnail database, or to rasterizing again
		/// if a document exists.
		/// </summary>
		public Stream GetPhotoThumbnail(Guid photoId)
		{
			var stream = Stream.Null;
			Application.Current.Dispatcher.Invoke(new Action(() =>
			{
				var item = ProjectItemCollection.Current.FirstOrDefault(i => i.Id == photoId);
				if (item == null) return;
				// When in edition, get the thumbnail from the edited document, otherwise load it from the item.
				var document = item.Document;
				var thumbnail = item.IsInEdition && document != null
					? BitmapSourceHelper.CreateThumbnail(BitmapSourceHelper.Rasterize(document, null, document.DpiX, document.DpiY, null), null, ExifOrientation.Normal)
					: item.Thumbnail;
				if (thumbnail == null)
				{
					if (document == null)
					{
						if (item.ElementInstance == null) return;
						thumbnail = item.ElementInstance.MediaSource.ThumbnailDatabase.LoadThumbnail(item.ElementInstance);
					}
					else
					{
						thumbnail = BitmapSourceHelper.CreateThumbnail(BitmapSourceHelper.Rasterize(document, null, document.DpiX, document.DpiY, null), null, ExifOrientation.Normal);
					}
				}
				if (thumbnail == null) return;
				stream = new MemoryStream();
				var encoder = new PngBitmapEncoder { Frames = { BitmapFrame.Create(thumbnail) } };
				encoder.Save(stream);
				// Rewinds the stream so the caller reads the PNG from the start.
				stream.Position = 0;
			}));
			return stream;
		}
    }
}
