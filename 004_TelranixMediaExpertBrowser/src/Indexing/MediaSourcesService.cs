/*
 * Keeps the application's media sources in step with the database and with the machine, and runs a
 * media source object for each one. StartSources calls EnsureSources, which finds or creates a
 * Source row for each ready drive and each online source and raises SourceArrived for rows not
 * stored before. StartSource then builds a media source, gives file sources their exclude,
 * priority and extension settings, adds it to MediaView and starts it. VolumeMonitor events feed
 * the same path: EnsureSource and StartSource when a volume arrives, ResetSource when one is
 * removed. Element changes from started sources pass through a DelayAction before
 * ElementInstanceChanged is raised, and a DelayRestartAction clears IsScanning afterwards. Setting
 * IsSuspended to true stops every source in the view, and setting it to false starts them all
 * again.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Data.Objects;
using System.ComponentModel;
using System.Windows.Media;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Telranix.MediaExpert.Browser.Caching;
using Telranix.MediaExpert.Browser.Helpers;
using Telranix.MediaExpert.Browser.Commands;
using Telranix.MediaExpert.Browser.Organizing;
using Microsoft.WindowsAPICodePack.Shell;
using Application = System.Windows.Application;

namespace Telranix.MediaExpert.Browser.Indexing
{
	/// <summary>
	/// Derives from DependencyObject so each setting below is a registered dependency property.
	/// Current expects the instance to be an application resource keyed "MediaSourcesService".
	/// </summary>
	public sealed class MediaSourcesService : DependencyObject
	{
		/// <summary>
		/// Filled by Current on first use. If the resource is not of this type, the as-cast gives
		/// null, so the field stays null and the next call looks the resource up again.
		/// </summary>
		private static MediaSourcesService _current;

		private readonly DelayAction _elementInstanceChangedDelay;

		/// <summary>
		/// Each new change overwrites this field, so the delayed handler forwards whichever args
		/// were stored last when it runs.
		/// </summary>
		private ElementInstanceChangedArgs _elementInstanceChangedArgs;

		/// <summary>
		/// Invalidated each time a change is forwarded; when it runs, HandleIdleTimer clears
		/// IsScanning.
		/// </summary>
		private readonly DelayRestartAction _idleTimer;

		public static readonly bool IsPictureLibrarySupported;

		/// <summary>
		/// Set once in the static constructor. Every Path ends with a backslash, and the array is
		/// empty when shell libraries are not supported.
		/// </summary>
		internal static readonly MediaSourcesService.NamePath[] PicturesLibraryFolders;

		/// <summary>
		/// Read from the first AppSetting row at type load. It is true when no row exists, and it
		/// can be changed later, which affects every following call of ShouldStartFileMediaSource
		/// and AssignExcludeAndPriorityFolders.
		/// </summary>
		public static bool ShouldScanPictureLibrary;

		private readonly VolumeMonitor _volumeMonitor;

		public static readonly DependencyProperty BitmapSourceDecoderProperty;

		public static readonly DependencyProperty DatabaseProperty;

		public static readonly DependencyProperty DefaultAlbumImageProperty;

		public static readonly DependencyProperty FileExtensionsProperty;

		public static readonly DependencyProperty IsScanningProperty;

		public static readonly DependencyProperty IsSuspendedProperty;

		public static readonly DependencyProperty JobServiceProperty;

		public static readonly DependencyProperty MediaViewProperty;

		public static readonly DependencyProperty NetworkManagerProperty;

		public static readonly DependencyProperty SourcesProperty;

		public static readonly DependencyProperty SpecialFoldersProperty;

		public static readonly DependencyProperty SystemExcludedPathsProperty;

		public IBitmapSourceDecoder BitmapSourceDecoder
		{
			get
			{
				return (IBitmapSourceDecoder)base.GetValue(MediaSourcesService.BitmapSourceDecoderProperty);
			}
			set
			{
				base.SetValue(MediaSourcesService.BitmapSourceDecoderProperty, value);
			}
		}

		public static MediaSourcesService Current
		{
			get
			{
				MediaSourcesService result;
				// Caches only a non-null result. FindResource throws if no resource has the key.
				if ((result = _current) == null)
				{
					result = (_current = (Application.Current.FindResource("MediaSourcesService") as MediaSourcesService));
				}
				return result;
			}
		}

		public Database Database
		{
			get
			{
				return (Database)base.GetValue(MediaSourcesService.DatabaseProperty);
			}
			set
			{
				base.SetValue(MediaSourcesService.DatabaseProperty, value);
			}
		}

		public ImageSource DefaultAlbumImage
		{
			get
			{
				return (ImageSource)base.GetValue(MediaSourcesService.DefaultAlbumImageProperty);
			}
			set
			{
				base.SetValue(MediaSourcesService.DefaultAlbumImageProperty, value);
			}
		}

		public ObservableCollection<Extension> FileExtensions
		{
			get
			{
				return (ObservableCollection<Extension>)base.GetValue(MediaSourcesService.FileExtensionsProperty);
			}
			set
			{
				base.SetValue(MediaSourcesService.FileExtensionsProperty, value);
			}
		}

		public Boolean IsScanning
		{
			get
			{
				return (Boolean)base.GetValue(MediaSourcesService.IsScanningProperty);
			}
			set
			{
				base.SetValue(MediaSourcesService.IsScanningProperty, value);
			}
		}

		public Boolean IsSuspended
		{
			get
			{
				return (Boolean)base.GetValue(MediaSourcesService.IsSuspendedProperty);
			}
			set
			{
				base.SetValue(MediaSourcesService.IsSuspendedProperty, value);
			}
		}

		public JobService JobService
		{
			get
			{
				return (JobService)base.GetValue(MediaSourcesService.JobServiceProperty);
			}
			set
			{
				base.SetValue(MediaSourcesService.JobServiceProperty, value);
			}
		}

		public MediaView MediaView
		{
			get
			{
				return (MediaView)base.GetValue(MediaSourcesService.MediaViewProperty);
			}
			set
			{
				base.SetValue(MediaSourcesService.MediaViewProperty, value);
			}
		}

		public NetworkManager NetworkManager
		{
			get
			{
				return (NetworkManager)base.GetValue(MediaSourcesService.NetworkManagerProperty);
			}
			set
			{
				base.SetValue(MediaSourcesService.NetworkManagerProperty, value);
			}
		}

		public ObservableCollection<Source> Sources
		{
			get
			{
				return (ObservableCollection<Source>)base.GetValue(MediaSourcesService.SourcesProperty);
			}
			set
			{
				base.SetValue(MediaSourcesService.SourcesProperty, value);
			}
		}

		public IEnumerable<string> SpecialFolders
		{
			get
			{
				return (IEnumerable<string>)base.GetValue(MediaSourcesService.SpecialFoldersProperty);
			}
			set
			{
				base.SetValue(MediaSourcesService.SpecialFoldersProperty, value);
			}
		}

		public ICommand SuspendResumeCommand
		{
			get;
			private set;
		}

		public ObservableCollection<string> SystemExcludedPaths
		{
			get
			{
				return (ObservableCollection<string>)base.GetValue(MediaSourcesService.SystemExcludedPathsProperty);
			}
			set
			{
				base.SetValue(MediaSourcesService.SystemExcludedPathsProperty, value);
			}
		}

		public event Action<ElementInstanceChangedArgs> ElementInstanceChanged;

		public event EventHandler<SourceManipulationEventArgs> SourceArrived;

		public event EventHandler<SourceManipulationEventArgs> SourceRemoved;

		public MediaSourcesService()
		{
			// At design time the constructor returns at once, leaving Database, Sources, the
			// monitor and both timers null.
			if (Helper.IsInDesignMode)
			{
				return;
			}
			// This instance keeps its own Database for its whole life, apart from the short-lived
			// one the static constructor opens.
			Database = Database.Create();
			this.Sources = new ObservableCollection<Source>();
			// The handler is attached before any source is added, so every Source put in the
			// collection by this class gets its thumbnail from it.
			this.Sources.CollectionChanged += MediaSourcesService.HandleSourcesCollectionChanged;
			this.SystemExcludedPaths = DirectoriesValidator.GetSystemExludePaths().ToObservableCollection<string>();
			this.SpecialFolders = new List<string>
			{
				Environment.GetFolderPath(Environment.SpecialFolder.MyPictures),
				Environment.GetFolderPath(Environment.SpecialFolder.CommonPictures),
				Environment.GetFolderPath(Environment.SpecialFolder.Personal),
				Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments)
			};
			_volumeMonitor = new VolumeMonitor();
			_volumeMonitor.VolumeArrived += HandleVolumeArrived;
			_volumeMonitor.VolumeRemoved += HandleVolumeRemoved;
			// Both delayed actions run their handlers on this object's Dispatcher, so they can set
			// dependency properties such as IsScanning.
			_idleTimer = new DelayRestartAction(new Action(HandleIdleTimer), Dispatcher, 3000);
			_elementInstanceChangedDelay = new DelayAction(new Action(HandleElementInstanceChangedDelay), Dispatcher, 250);
			this.SuspendResumeCommand = new RelayCommand(new Action<object>(HandleSuspendResumeCommand));
		}

		static MediaSourcesService()
		{
			// Only FileExtensions and IsSuspended have change callbacks; the other properties only
			// store values.
			MediaSourcesService.BitmapSourceDecoderProperty = DependencyProperty.Register("BitmapSourceDecoder", typeof(IBitmapSourceDecoder), typeof(MediaSourcesService), new UIPropertyMetadata());
			MediaSourcesService.DatabaseProperty = DependencyProperty.Register("Database", typeof(Database), typeof(MediaSourcesService), new UIPropertyMetadata());
			MediaSourcesService.DefaultAlbumImageProperty = DependencyProperty.Register("DefaultAlbumImage", typeof(ImageSource), typeof(MediaSourcesService), new UIPropertyMetadata());
			MediaSourcesService.FileExtensionsProperty = DependencyProperty.Register("FileExtensions", typeof(ObservableCollection<Extension>), typeof(MediaSourcesService), new UIPropertyMetadata(new PropertyChangedCallback(MediaSourcesService.HandleFileExtensionsChanged)));
			MediaSourcesService.IsScanningProperty = DependencyProperty.Register("IsScanning", typeof(Boolean), typeof(MediaSourcesService), new UIPropertyMetadata());
			MediaSourcesService.IsSuspendedProperty = DependencyProperty.Register("IsSuspended", typeof(Boolean), typeof(MediaSourcesService), new UIPropertyMetadata(new PropertyChangedCallback(MediaSourcesService.HandleIsSuspendedChanged)));
			MediaSourcesService.JobServiceProperty = DependencyProperty.Register("JobService", typeof(JobService), typeof(MediaSourcesService), new UIPropertyMetadata());
			MediaSourcesService.MediaViewProperty = DependencyProperty.Register("MediaView", typeof(MediaView), typeof(MediaSourcesService), new UIPropertyMetadata());
			MediaSourcesService.NetworkManagerProperty = DependencyProperty.Register("NetworkManager", typeof(NetworkManager), typeof(MediaSourcesService), new UIPropertyMetadata());
			MediaSourcesService.SourcesProperty = DependencyProperty.Register("Sources", typeof(ObservableCollection<Source>), typeof(MediaSourcesService), new UIPropertyMetadata());
			MediaSourcesService.SpecialFoldersProperty = DependencyProperty.Register("SpecialFolders", typeof(IEnumerable<string>), typeof(MediaSourcesService), new UIPropertyMetadata());
			// The default collection is shared by all instances, but the instance constructor
			// replaces it with its own collection.
			MediaSourcesService.SystemExcludedPathsProperty = DependencyProperty.Register("SystemExcludedPaths", typeof(ObservableCollection<string>), typeof(MediaSourcesService), new UIPropertyMetadata(new ObservableCollection<string>()));
			MediaSourcesService.IsPictureLibrarySupported = ShellLibrary.IsPlatformSupported;
			List<MediaSourcesService.NamePath> list = new List<MediaSourcesService.NamePath>();
			if (MediaSourcesService.IsPictureLibrarySupported)
			{
				// The "Pictures" library is opened read-only, and its folder paths are copied out
				// before it is disposed.
				using (ShellLibrary shellLibrary = ShellLibrary.Load("Pictures", true))
				{
					foreach (ShellFileSystemFolder current in shellLibrary)
					{
						string path = current.Path;
						// Normalizes each path to end with a separator, so "D:\Photos" is stored
						// as "D:\Photos\".
						if (path[path.Length - 1] != '\\')
						{
							path += '\\';
						}
						list.Add(new MediaSourcesService.NamePath(((ShellObject)current).Name, path));
					}
				}
			}
			MediaSourcesService.PicturesLibraryFolders = list.ToArray<MediaSourcesService.NamePath>();
			using (Database database = Database.Create())
			{
				AppSetting appSetting = database.AppSettings.FirstOrDefault<AppSetting>();
				MediaSourcesService.ShouldScanPictureLibrary = (appSetting == null || appSetting.ScanPictureLibrary);
			}
		}

		/// <summary>
		/// Builds the scan settings of a file source. Excluded folders go into a frozen
		/// DirectorySet. The priority list is ordered as follows: the source's priority folders
		/// first, then special folders turned on in its FileScanSetting, then picture library
		/// folders under its root, then the root itself for a full scan.
		/// </summary>
		private void AssignExcludeAndPriorityFolders(Source source, FileMediaSource mediaSource)
		{
			DirectorySet directorySet = new DirectorySet();
			foreach (ExcludedFolder current in source.ExcludedFolders)
			{
				directorySet.Add(current.Path, true);
			}
			directorySet.Freeze();
			List<string> list = (from pf in source.PriorityFolders
			select pf.Path).ToList<string>();
			FileScanSetting fileScanSetting = (from fss in this.Database.FileScanSettings
			where fss.SourceId == source.Id
			select fss).FirstOrDefault<FileScanSetting>();
			if (fileScanSetting != null)
			{
				// StoreWins reloads the setting from the database and discards unsaved local
				// edits, so the flags below are the saved ones.
				this.Database.Refresh(RefreshMode.StoreWins, fileScanSetting);
				if (fileScanSetting.ScanMyPictures)
				{
					// Special folders are added without checking that they lie on this source's
					// drive.
					list.Add(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures));
				}
				if (fileScanSetting.ScanMyDocuments)
				{
					list.Add(Environment.GetFolderPath(Environment.SpecialFolder.Personal));
				}
				if (fileScanSetting.ScanPublicPictures)
				{
					list.Add(Environment.GetFolderPath(Environment.SpecialFolder.CommonPictures));
				}
				if (fileScanSetting.ScanPublicDocuments)
				{
					list.Add(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments));
				}
				if (fileScanSetting.ScanDesktop)
				{
					list.Add(Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
				}
			}
			if (MediaSourcesService.ShouldScanPictureLibrary)
			{
				list.AddRange(MediaSourcesService.GetPictureLibraryFolders(source));
			}
			if (source.IsFullScan)
			{
				list.Add(source.Name);
			}
			mediaSource.ExcludePaths = directorySet;
			mediaSource.PriorityList = new ReadOnlyCollection<string>(list);
		}

		private void AssignFileExtensions(MediaSource mediaSource)
		{
			// Replaces the extension set with the distinct FileExtension values. FileExtensions
			// must be set before a file source starts, because a null collection makes the query
			// throw.
			mediaSource.Extensions = (from e in this.FileExtensions
			select e.FileExtension).ToHashSet<string>();
		}

		/// <summary>
		/// Any media source already attached is stopped, taken out of the view and disposed before
		/// the new one is initialized and attached.
		/// </summary>
		public void AssignMediaSourceToSource(MediaSource mediaSource, Source source)
		{
			if (source.MediaSource != null)
			{
				this.StopSource(source.MediaSource, true);
			}
			if (!mediaSource.IsInitialized)
			{
				mediaSource.Initialize();
			}
			source.MediaSource = mediaSource;
		}

		public void Cancel()
		{
			// StoreWins overwrites the loaded Sources' property values with the stored ones,
			// dropping unsaved edits.
			this.Database.Refresh(RefreshMode.StoreWins, this.Sources);
		}

		public MediaSource CreateMediaSource(Source source)
		{
			MediaSource mediaSource;
			// The three numbered cases choose the online media source classes and share the
			// Database and NetworkManager. Every other value, file drives included, gets a
			// FileMediaSource named after the source.
			switch (source.DriveType)
			{
			case 8:
				mediaSource = new FacebookMediaSource(source)
				{
					Database = this.Database,
					Name = source.Name,
					NetworkManager = this.NetworkManager
				};
				break;
			case 9:
				mediaSource = new FlickrMediaSource(source)
				{
					Database = this.Database,
					DefaultPhotoSetImage = (this.DefaultAlbumImage as BitmapSource),
					Name = source.Name,
					NetworkManager = this.NetworkManager
				};
				break;
			case 10:
				mediaSource = new PicasaMediaSource(source)
				{
					Database = this.Database,
					Name = source.Name,
					NetworkManager = this.NetworkManager
				};
				break;
			default:
				mediaSource = new FileMediaSource(source.Name, source, this.BitmapSourceDecoder)
				{
					Name = source.Name
				};
				break;
			}
			return mediaSource;
		}

		/// <summary>
		/// A new row starts with IsNew true and IsActive false, so StartSource skips it unless
		/// ShouldStartFileMediaSource holds. It is added to the context but not saved here.
		/// </summary>
		private Source CreateSource(string name, string uri, int driveType)
		{
			Source source = new Source
			{
				Id = Guid.NewGuid(),
				Name = name,
				Uri = uri,
				DriveType = driveType,
				IsActive = false,
				IsNew = true,
				IsDisplayMediaActive = true
			};
			this.Database.Sources.AddObject(source);
			return source;
		}

		/// <summary>
		/// Only ready drives are ensured. The query runs lazily inside the foreach, and a source
		/// counts as arrived only if its Uri, which for a drive is the VolumeId, is missing from
		/// oldSources.
		/// </summary>
		private IEnumerable<Source> EnsureDrivesSources(IEnumerable<Source> oldSources)
		{
			List<Source> sources = new List<Source>();
			IEnumerable<ExtendedDriveInfo> drives = ExtendedDriveInfo.GetDrives();
			IEnumerable<ExtendedDriveInfo> readyDrives = from d in drives
			where d.IsReady
			select d;
			foreach (Source current in from source in (
				from d in readyDrives
				select this.EnsureSource(d))
				where source != null
				select source)
			{
				this.Database.SaveChanges();
				if (!oldSources.Any((Source os) => os.Uri == current.Uri))
				{
					sources.Add(current);
				}
			}
			return sources;
		}

		private Source EnsureOnlineSource(OnlineSourceInfo onlineSourceInfo)
		{
			return this.EnsureOnlineSource(onlineSourceInfo.Name, onlineSourceInfo.Uri, (SourceType)onlineSourceInfo.Type);
		}

		/// <summary>
		/// An existing row is matched by Name alone. Its Uri and DriveType stay as stored, and type
		/// is used only when a row is created.
		/// </summary>
		private Source EnsureOnlineSource(string name, string uri, SourceType type)
		{
			Source existing = (from s in this.Database.Sources
			where s.Name == name
			select s).FirstOrDefault<Source>();
			Source source = existing ?? this.CreateSource(name, uri, (int)type);
			source.Name = name;
			source.VolumeLabel = source.Name;
			if (!this.Sources.Contains(source))
			{
				this.Sources.Add(source);
			}
			this.Database.SaveChanges();
			return source;
		}

		private IEnumerable<Source> EnsureOnlinesSources(IEnumerable<Source> oldSources)
		{
			List<Source> sources = new List<Source>();
			IEnumerable<OnlineSourceInfo> onlineSources = OnlineSourceInfo.GetOnlineSource();
			foreach (Source current in from source in (
				from onlineSource in onlineSources
				select this.EnsureOnlineSource(onlineSource))
			where source != null
			select source)
			{
				this.Database.SaveChanges();
				if (!oldSources.Any((Source os) => os.Uri == current.Uri))
				{
					sources.Add(current);
				}
			}
			return sources;
		}

		/// <summary>
		/// Matches a stored row by VolumeId and drive type. Name is then set to the current root,
		/// so a volume mounted under a different root keeps its row but takes the new root.
		/// </summary>
		private Source EnsureSource(ExtendedDriveInfo drive)
		{
			Source existing = (from s in this.Database.Sources
			where s.Uri == drive.VolumeId && s.DriveType == (int)drive.Type
			select s).FirstOrDefault<Source>();
			Source source = existing ?? this.CreateSource(drive.Root, drive.VolumeId, (int)drive.Type);
			source.Name = drive.Root;
			// A missing volume label is stored as an empty string rather than null.
			source.VolumeLabel = ((!string.IsNullOrEmpty(drive.VolumeLabel)) ? drive.VolumeLabel : string.Empty);
			FileMediaSource fileMediaSource = source.MediaSource as FileMediaSource;
			if (fileMediaSource != null)
			{
				// A file source already attached gets fresh exclude and priority folders and is
				// marked present only if it is started or the picture library applies to it.
				if (fileMediaSource.IsStarted || MediaSourcesService.ShouldStartFileMediaSource(fileMediaSource.Source))
				{
					this.AssignExcludeAndPriorityFolders(source, fileMediaSource);
					fileMediaSource.IsPresent = true;
				}
			}
			if (!this.Sources.Contains(source))
			{
				this.Sources.Add(source);
			}
			this.Database.SaveChanges();
			return source;
		}

		private void EnsureSources()
		{
			// The snapshot is taken before any row is ensured, so rows created below are not in
			// oldSources and are reported as arrived.
			List<Source> storedSources = new List<Source>(this.Database.Sources);
			List<Source> oldSources = new List<Source>(storedSources);
			List<Source> arrivedSources = new List<Source>();
			arrivedSources.AddRange(this.EnsureDrivesSources(oldSources));
			arrivedSources.AddRange(this.EnsureOnlinesSources(oldSources));
			foreach (Source current in storedSources)
			{
				// Stored sources with IsOnline set that were not ensured above, for example ones
				// whose drive is not ready, are still added to Sources.
				if (!this.Sources.Contains(current) && current.IsOnline)
				{
					this.Sources.Add(current);
				}
			}
			if (this.SourceArrived == null)
			{
				return;
			}
			// Events are raised only after all sources are ensured and listed, so handlers see the
			// complete Sources collection.
			foreach (Source arrived in arrivedSources)
			{
				this.SourceArrived(this, new SourceManipulationEventArgs(arrived));
			}
		}

		public static IEnumerable<string> GetPictureLibraryFolders(Source source)
		{
			string root = source.Name;
			// Prefix match on the drive root, case-insensitive. Example: the root "D:\" matches
			// the library folder "D:\Photos\". An empty Name matches no folder.
			return from f in MediaSourcesService.PicturesLibraryFolders
			where !string.IsNullOrEmpty(root) && f.Path.StartsWith(root, StringComparison.OrdinalIgnoreCase)
			select f.Path;
		}

		private void HandleSuspendResumeCommand(object obj)
		{
			this.IsSuspended = !this.IsSuspended;
		}

		private void HandleElementInstanceChangedDelay()
		{
			// Runs after the DelayAction fires. It forwards the stored args, sets IsScanning and
			// invalidates the idle timer, which clears IsScanning again when it runs.
			if (this.ElementInstanceChanged != null)
			{
				this.ElementInstanceChanged(this._elementInstanceChangedArgs);
			}
			this.IsScanning = true;
			this._idleTimer.Invalidate();
		}

		private void HandleIdleTimer()
		{
			this.IsScanning = false;
		}

		private void HandleElementInstanceChanged(ElementInstanceChangedArgs e)
		{
			this._elementInstanceChangedArgs = e;
			this._elementInstanceChangedDelay.Invalidate();
		}

		private static void HandleSourcesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Only Add is handled. Sources with an empty Uri get no thumbnail, and
			// ThumbnailInMediaList is filled only when ShowThumbnailInMediaList is set.
			if (e.Action != NotifyCollectionChangedAction.Add)
			{
				return;
			}
			foreach (Source source in e.NewItems)
			{
				if (!string.IsNullOrEmpty(source.Uri))
				{
					source.Thumbnail = source.GenerateThumbnail(null);
					source.ThumbnailInMediaList = (source.ShowThumbnailInMediaList ? source.Thumbnail : null);
				}
			}
		}

		/// <summary>
		/// StartSource returns early for a source already started, so a started source is stopped
		/// and started again here. Even one StartSource has just started is restarted, and it then
		/// runs with the folders EnsureSource just assigned.
		/// </summary>
		private void HandleVolumeArrived(object sender, VolumeManipulationEventArgs e)
		{
			ExtendedDriveInfo drive = new ExtendedDriveInfo(e.VolumeName);
			Source source = this.EnsureSource(drive);
			this.StartSource(source);
			if (source.MediaSource != null && source.MediaSource.IsStarted)
			{
				source.MediaSource.Stop();
				source.MediaSource.Start();
			}
			if (this.SourceArrived == null)
			{
				return;
			}
			this.SourceArrived(this, new SourceManipulationEventArgs(source));
		}

		private void HandleVolumeRemoved(object sender, VolumeManipulationEventArgs e)
		{
			ExtendedDriveInfo drive = new ExtendedDriveInfo(e.VolumeName);
			// Looks up the source by drive.Name, not by VolumeId. If no source matches, nothing
			// changes and no event is raised.
			Source source = (from s in this.Sources
			where s.Name == drive.Name
			select s).FirstOrDefault<Source>();
			if (source == null)
			{
				return;
			}
			// Clearing and saving Name also makes GetPictureLibraryFolders match nothing for this
			// source while it is away.
			source.Name = string.Empty;
			this.Database.SaveChanges();
			if (source.MediaSource != null)
			{
				// With IsPresent false, ResetSource stops and disposes the media source and, for a
				// source that is not online, does not start a new one.
				source.MediaSource.IsPresent = false;
				this.ResetSource(source.MediaSource);
			}
			if (this.SourceRemoved == null)
			{
				return;
			}
			this.SourceRemoved(this, new SourceManipulationEventArgs(source));
		}

		public void RefreshSourceVisibility(Source source)
		{
			// A visible source is started; a hidden one is stopped, taken out of the view and
			// disposed.
			if (source.IsDisplayMediaActive)
			{
				this.StartSource(source);
				return;
			}
			if (source.MediaSource != null)
			{
				this.StopSource(source.MediaSource, true);
			}
		}

		public void RemoveFromView(MediaSource mediaSource)
		{
			if (this.MediaView.Sources.Contains(mediaSource))
			{
				this.MediaView.RemoveSource(mediaSource);
			}
		}

		/// <summary>
		/// After the row is deleted and saved, EnsureSources runs again. A drive that is still
		/// ready, or a configured online source, therefore gets a fresh row with IsNew set and is
		/// reported through SourceArrived.
		/// </summary>
		public void RemoveSource(Source source)
		{
			if (source == null)
			{
				throw new ArgumentNullException("source");
			}
			MediaSource mediaSource = source.MediaSource;
			if (mediaSource != null)
			{
				this.StopSource(mediaSource, true);
				mediaSource.Clear();
			}
			this.Sources.Remove(source);
			this.Database.DeleteObject(source);
			this.Save();
			this.EnsureSources();
		}

		public void ResetSource(MediaSource mediaSource)
		{
			// StopSource with true disposes the media source and clears source.MediaSource, so any
			// restart below creates a new object.
			this.StopSource(mediaSource, true);
			if (!mediaSource.IsPresent && !mediaSource.Source.IsOnline)
			{
				return;
			}
			this.StartSource(mediaSource.Source);
		}

		public void ResetSources()
		{
			// Sources stay in the view and attached while stopped, so StartSource reuses each
			// object, assigns its settings again and restarts it.
			this.StopSources(false);
			ObservableCollection<Source> sources = this.Sources;
			for (int i = 0; i < sources.Count; i++)
			{
				Source source = sources[i];
				this.StartSource(source);
			}
		}

		/// <summary>
		/// Folders already in the collection are kept. New ones are attached by setting their
		/// Source in Path order, and the rest are removed and deleted. Nothing is saved here, so a
		/// later Save or Cancel decides the outcome.
		/// </summary>
		public void SetExcludedFolders(Source source, IEnumerable<ExcludedFolder> newFolders)
		{
			List<ExcludedFolder> foldersToDelete = source.ExcludedFolders.ToList<ExcludedFolder>();
			List<ExcludedFolder> orderedNewFolders = (from p in newFolders
			select p).OrderBy((ExcludedFolder p) => p.Path).ToList<ExcludedFolder>();
			foreach (ExcludedFolder current in orderedNewFolders)
			{
				if (!source.ExcludedFolders.Contains(current))
				{
					current.Source = source;
				}
				else
				{
					foldersToDelete.Remove(current);
				}
			}
			foreach (ExcludedFolder folder in foldersToDelete)
			{
				source.ExcludedFolders.Remove(folder);
				this.Database.DeleteObject(folder);
			}
		}

		/// <summary>
		/// Existing folders keep their stored Index, while each new one takes its position in the
		/// list sorted by Index. For example, with A kept at index 0 and new B sorted second, B
		/// gets Index 1.
		/// </summary>
		public void SetPriorityFolders(Source source, IEnumerable<PriorityFolder> newFolders)
		{
			List<PriorityFolder> foldersToDelete = source.ObservablePriorityFolders.ToList<PriorityFolder>();
			List<PriorityFolder> orderedNewFolders = (from p in newFolders
			select p).OrderBy((PriorityFolder p) => p.Index).ToList<PriorityFolder>();
			for (int i = 0; i < orderedNewFolders.Count; i++)
			{
				PriorityFolder priorityFolder = orderedNewFolders[i];
				if (!source.ObservablePriorityFolders.Contains(priorityFolder))
				{
					priorityFolder.Index = i;
					priorityFolder.Source = source;
				}
				else
				{
					foldersToDelete.Remove(priorityFolder);
				}
			}
			foreach (PriorityFolder folder in foldersToDelete)
			{
				source.ObservablePriorityFolders.Remove(folder);
				this.Database.DeleteObject(folder);
			}
		}

		public static bool ShouldStartFileMediaSource(Source source)
		{
			// True only when library scanning is on, the source is not online, and at least one
			// library folder lies under its root.
			return MediaSourcesService.ShouldScanPictureLibrary && !source.IsOnline && MediaSourcesService.GetPictureLibraryFolders(source).Any<string>();
		}

		public void StartSource(Source source)
		{
			// Nothing starts while suspended. A new or inactive source starts only through the
			// picture library rule; for example, a new "C:\" source whose library holds
			// "C:\Pictures\" still starts.
			if (this.IsSuspended || ((source.IsNew || !source.IsActive) && !MediaSourcesService.ShouldStartFileMediaSource(source)))
			{
				return;
			}
			MediaSource mediaSource = source.MediaSource;
			if (mediaSource != null && mediaSource.IsStarted)
			{
				return;
			}
			if (mediaSource == null)
			{
				mediaSource = this.CreateMediaSource(source);
				this.AssignMediaSourceToSource(mediaSource, source);
			}
			// A file source that is not present is created and attached but not started or added
			// to the view.
			if (!mediaSource.IsPresent && !source.IsOnline)
			{
				return;
			}
			FileMediaSource fileMediaSource = mediaSource as FileMediaSource;
			if (fileMediaSource != null)
			{
				this.AssignExcludeAndPriorityFolders(source, fileMediaSource);
				this.AssignFileExtensions(fileMediaSource);
			}
			if (source.IsDisplayMediaActive && !this.MediaView.Sources.Contains(mediaSource) && (mediaSource.IsPresent || source.IsOnline))
			{
				this.MediaView.AddSource(mediaSource);
			}
			// Removing before adding leaves exactly one subscription, even when StartSource runs
			// again on the same object.
			mediaSource.ElementInstanceChanged -= new Action<ElementInstanceChangedArgs>(this.HandleElementInstanceChanged);
			mediaSource.ElementInstanceChanged += new Action<ElementInstanceChangedArgs>(this.HandleElementInstanceChanged);
			mediaSource.Start();
		}

		public void StartSources()
		{
			this.MediaView.ClearSources();
			this.EnsureSources();
			ObservableCollection<Source> sources = this.Sources;
			for (int i = 0; i < sources.Count; i++)
			{
				Source source = sources[i];
				this.StartSource(source);
			}
		}

		public void StopSource(MediaSource mediaSource, bool removeFromView = true)
		{
			// Stopping always unhooks change events. With removeFromView false the object stays
			// attached and in the view so it can be restarted; otherwise it is removed, detached
			// from its Source and disposed.
			mediaSource.Stop();
			mediaSource.ElementInstanceChanged -= new Action<ElementInstanceChangedArgs>(this.HandleElementInstanceChanged);
			if (!removeFromView)
			{
				return;
			}
			this.RemoveFromView(mediaSource);
			mediaSource.Source.MediaSource = null;
			mediaSource.Dispose();
		}

		public void StopSources(bool removeFromView = true)
		{
			// Copied to an array because StopSource can remove entries from MediaView.Sources
			// during the loop. Only sources in the view are stopped.
			MediaSource[] source = this.MediaView.Sources.ToArray<MediaSource>();
			for (int i = 0; i < source.Length; i++)
			{
				MediaSource mediaSource = source[i];
				this.StopSource(mediaSource, removeFromView);
			}
		}

		public void Save()
		{
			this.Database.SaveChanges();
		}

		private static void HandleFileExtensionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (e.NewValue == null)
			{
				return;
			}
			// Sorts the new collection's default view by FileExtension; a null value leaves
			// nothing to sort.
			ICollectionView defaultView = CollectionViewSource.GetDefaultView(e.NewValue);
			defaultView.SortDescriptions.Add(new SortDescription("FileExtension", ListSortDirection.Ascending));
		}

		private static void HandleIsSuspendedChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			MediaSourcesService mediaSourcesService = (MediaSourcesService)o;
			bool isSuspended = (bool)e.NewValue;
			// The inspector queue's suspended flag follows this property in both directions.
			MediaInspectorQueue.IsSuspended = isSuspended;
			if (isSuspended)
			{
				// Suspending keeps media sources attached and in the view and clears their UI
				// queues. Resuming runs the full StartSources path, including EnsureSources.
				mediaSourcesService.StopSources(false);
				foreach (Source source in mediaSourcesService.Sources)
				{
					MediaSource mediaSource = source.MediaSource;
					if (mediaSource != null)
					{
						mediaSource.ClearUiQueue();
					}
				}
			}
			else
			{
				mediaSourcesService.StartSources();
			}
		}

		public struct NamePath
		{
			public readonly string Name;

			public readonly string Path;

			public NamePath(string name, string path)
			{
				this.Name = name;
				this.Path = path;
			}
		}
	}
}
