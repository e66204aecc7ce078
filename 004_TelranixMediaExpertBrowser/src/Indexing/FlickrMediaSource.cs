/*
 * Connects a media source to a Flickr account and keeps its index current with periodic scans. A
 * FlickrContext built from the source's database settings drives sign-in. On completion the source
 * becomes present, and a DispatcherTimer creates a FlickrScanner whenever the internet is
 * reachable; it first fires at zero interval and then at the settings' interval in minutes.
 * Creating a scanner stops the timer, and its completion callback disposes it on the dispatcher
 * and restarts the timer, so scans don't overlap. Folders map to photosets: creating one either
 * enables an existing album or saves a default image under the new folder path, and enabled album
 * ids are stored in the settings. The Connection struct gives inspectors a snapshot of the API and
 * user.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Telranix.MediaExpert.Browser.Caching;
using Telranix.MediaExpert.Browser.Helpers;
using Telranix.MediaExpert.Browser.Properties;
using FlickrNet;

namespace Telranix.MediaExpert.Browser.Indexing
{
/// <summary>
/// A MediaSource that connects to Flickr and allows for media indexing.
/// </summary>
public sealed class FlickrMediaSource : BaseOnlineMediaSource
{
/// <summary>
/// The ConnectionContext setter manages the SignInCompleted subscription, so assign through that
/// property rather than this field.
/// </summary>
private FlickrContext _connectionContext;

private readonly DispatcherTimer _monitoringTimer;

private FlickrScanner _scanner;

public static readonly DependencyProperty DefaultPhotoSetImageProperty = DependencyProperty.Register("DefaultPhotoSetImage", typeof(BitmapSource), typeof(FlickrMediaSource), new UIPropertyMetadata());

public FlickrMediaSource(Source source) : base(source, FlickrMediaSource.CreateInspectors())
{
// ApplicationIdle priority lets ticks run only when the dispatcher has no more urgent work.
this._monitoringTimer = new DispatcherTimer(DispatcherPriority.ApplicationIdle);
this._monitoringTimer.Tick += this.HandleMonitoringTimerTick;
}

private static MediaInspector[] CreateInspectors()
{
// One inspector per processor, each holding its own per-photo state.
MediaInspector[] mediaInspectors = new MediaInspector[Environment.ProcessorCount];
for (int index = 0; index < mediaInspectors.Length; index++)
{
mediaInspectors[index] = new FlickrMediaInspector();
}
return mediaInspectors;
}

internal Media CreateNewMedia(string uri)
{
return new Media(Database.GetNextMediaId(), this, uri);
}

private void CreateScanner()
{
// Skipping when a scanner exists keeps scans from overlapping; stopping the timer holds off
// further ticks until HandleScanCompleted restarts it.
if (this._scanner != null || !base.IsStarted)
{
return;
}
this._monitoringTimer.Stop();
this._scanner = new FlickrScanner(this, new Action(this.HandleScanCompleted));
}

private void DisposeScanner()
{
if (this._scanner == null)
{
return;
}
this._scanner.Dispose();
this._scanner = null;
}

internal FlickrMediaSource.Connection GetConnection()
{
FlickrContext connectionContext = this.ConnectionContext;
if (connectionContext != null)
{
// A missing context yields the default struct, whose IsReady is false.
return new FlickrMediaSource.Connection(connectionContext.IsSignedIn, connectionContext.FlickrApi, connectionContext.User);
}
return default(FlickrMediaSource.Connection);
}

private void HandleFlickrContextSignInCompleted(object sender, EventArgs e)
{
FlickrContext flickrContext = this.ConnectionContext;
FoundUser foundUser = (flickrContext != null) ? flickrContext.User : null;
base.OnlineUserName = ((foundUser != null) ? foundUser.UserName : null);
// Presence is dropped when sign-in failed or the context is gone. Otherwise a zero interval makes
// the first scan check run on the next idle tick.
if (flickrContext == null || !flickrContext.IsSignedIn)
{
base.IsPresent = false;
return;
}
base.OnlineUserName = this.ConnectionContext.User.UserName;
base.IsPresent = true;
this._monitoringTimer.Interval = TimeSpan.Zero;
this._monitoringTimer.Start();
}

private void HandleMonitoringTimerTick(object sender, EventArgs e)
{
FlickrContext flickrContext = this.ConnectionContext;
if (flickrContext != null && flickrContext.Settings != null)
{
// Each tick re-reads the interval in minutes from the settings, so after the immediate first run
// the timer follows the configured period.
this._monitoringTimer.Interval = TimeSpan.FromMinutes(flickrContext.Settings.Timer);
}
if (NetworkManager.Current.CheckInternetConnection())
{
this.CreateScanner();
}
}

private void HandleScanCompleted()
{
// Disposal and the timer restart are marshalled to the dispatcher; the timer restarts only if the
// source is still started.
base.Dispatcher.BeginInvoke(new Action(delegate
{
this.DisposeScanner();
if (base.IsStarted)
{
this._monitoringTimer.Start();
}
}), new object[0]);
}

protected override void OnCreateFolder(string folderpath, CancellationToken cancellationToken)
{
base.OnCreateFolder(folderpath, cancellationToken);
FlickrMediaSource.Connection connection = this.GetConnection();
if (!connection.IsReady)
{
return;
}
try
{
// When no album is checked, the source scans everything, so albums aren't recorded in the folder
// list and no rescan is forced.
bool isFullScan = !this._connectionContext.Albums.Any((FlickrAlbum a) => a.IsChecked);

PhotosetCollection photoSets = connection.Api.PhotosetsGetList();
// Albums match the folder name by title, ignoring case.
string albumId = photoSets?.FirstOrDefault((Photoset ps) => string.Equals(ps.Title, folderpath, StringComparison.OrdinalIgnoreCase))?.PhotosetId;
bool albumExists = albumId != null;
if(albumExists)
				{
					FlickrAlbum matchedAlbum = this._connectionContext.Albums.FirstOrDefault((FlickrAlbum a) => a.Id == albumId);
					bool matchedAlbumNotEnabled = matchedAlbum?.IsChecked != true;

				// Asks before adopting an existing album that isn't enabled while a selective
				// album list is in use; answering No leaves it untouched.
				if(matchedAlbumNotEnabled && !isFullScan)
				{
					MessageBoxResult messageBoxResult = Helper.GetService<IMessageDialogService>().Show(string.Format(Resources.AlbumAlreadyExists, folderpath), Application.Current.MainWindow.Title, MessageBoxButton.YesNo, MessageBoxImage.Asterisk, MessageBoxResult.OK);
					if (messageBoxResult == MessageBoxResult.No)
					{
						return;
					}
				}
				// An album already in the context's list only needs enabling; an unknown one is
				// added to that list.
				if(matchedAlbum == null)
					{
						this.SaveFolders(albumId, isFullScan);
						this._connectionContext.Albums.Add(new FlickrAlbum{
							Id = albumId,
							Name = folderpath,
							IsChecked = !isFullScan
						});
					}
					else if(!matchedAlbum.IsChecked)
					{
						matchedAlbum.IsChecked = !isFullScan;
						this.SaveFolders(albumId, isFullScan);
					}
					// A rescan is started right away so the newly enabled album gets indexed.
					if(!isFullScan)
					{
						this.DisposeScanner();
						this._monitoringTimer.Interval = TimeSpan.Zero;
						this._monitoringTimer.Start();
					}
				}
				else
				{
					// No album has that title, so a JPEG of the default photoset image is saved
					// under the folder path. The callback then finds the album by title and
					// records it the same way as an existing one.
					MemoryStream stream = new MemoryStream();
					new JpegBitmapEncoder{
						Frames =
					{
						BitmapFrame.Create(this.DefaultPhotoSetImage, null, null, null)
					}
				}.Save(stream);
				stream.Position = 0L;
				Save(stream, folderpath + '\\' + Resources.DefaultPhotoSetImageFilename, cancellationToken, 
					delegate(SaveCompletedEventArgs args) 
					{ 
						// A failed save leaves the album list and settings unchanged.
						if(!string.IsNullOrEmpty(args.ErrorMessage))
							return;
	
						photoSets = connection.Api.PhotosetsGetList();
						albumId = photoSets?.FirstOrDefault((Photoset ps) => string.Equals(ps.Title, folderpath, StringComparison.OrdinalIgnoreCase))?.PhotosetId;
	
						this.SaveFolders(albumId, isFullScan);
						this._connectionContext.Albums.Add(new FlickrAlbum{
							Id = albumId,
							Name = folderpath,
							IsChecked = !isFullScan
						});
	
						this.DisposeScanner();
						this._monitoringTimer.Interval = TimeSpan.Zero;
						this._monitoringTimer.Start();
					}, null);
				// AddedFolder is set as soon as Save is called, from the user name, a backslash
				// and the folder name.
				this.AddedFolder = connection.User.UserName + '\\' + folderpath;
			}
		}
		catch (FlickrNet.FlickrException)
		{
		}
		catch (WebException)
		{
		}
	}

	private void SaveFolders(string albumId, bool isFullScan)
	{
		// Folders holds comma-separated album ids, e.g. null or "" becomes ",a1" then "a1", and
		// "a1" becomes "a1,a2". Full scans leave it untouched. The matching settings row in the
		// database then gets the same value and is saved.
		if(isFullScan)
		return;
		this._connectionContext.Settings.Folders = this._connectionContext.Settings.Folders + ',' + albumId;
		this._connectionContext.Settings.Folders = this._connectionContext.Settings.Folders.TrimStart(new[]{
			','
		});
		FlickrSetting flickrSetting = this.Database.FlickrSettings.Where((FlickrSetting it) => it.SourceId == this.Source.Id).FirstOrDefault<FlickrSetting>();
		flickrSetting.Folders = this._connectionContext.Settings.Folders;
		this.Database.SaveChanges();
	}

	protected override void OnDeleteFolder(string folderpath, CancellationToken cancellationToken)
	{
		base.OnDeleteFolder(folderpath, cancellationToken);
		FlickrMediaSource.Connection connection = this.GetConnection();
		if (!connection.IsReady)
		{
			return;
		}
		// Matching is by title, ignoring case; with no matching photoset, nothing is deleted
		// remotely or locally.
		Photoset photoset = connection.Api.PhotosetsGetList().FirstOrDefault((Photoset ps) => string.Equals(ps.Title, folderpath, StringComparison.OrdinalIgnoreCase));
		if (photoset == null)
		{
			return;
		}
		try
		{
			connection.Api.PhotosetsDelete(photoset.PhotosetId);
			string photoSetPath = connection.User.UserName + '\\' + folderpath;
			// Locking Medias guards the walk over instances while their media are deleted.
			lock (base.Medias)
			{
				foreach (ElementInstance elementInstance in base.Instances)
				{
					// Only instances whose single folder path equals the user name, a backslash
					// and the folder are affected, e.g. "alice\Holidays".
					if (elementInstance.Filepath.Length == 1 && string.Equals(elementInstance.Filepath[0], photoSetPath, StringComparison.OrdinalIgnoreCase))
					{
						base.Medias.Delete(elementInstance.Media);
						// Deleted media are queued for the inspectors afterwards.
						base.InspectorQueue.Enqueue(elementInstance.Media);
					}
				}
			}
		}
		catch (FlickrNet.FlickrException)
		{
		}
		catch (WebException)
		{
		}
	}

	protected override void OnIsPresentChanged()
	{
		base.OnIsPresentChanged();
		// The scanner is disposed whenever the source is absent or stopped.
		if (base.IsPresent && base.IsStarted)
		{
			return;
		}
		this.DisposeScanner();
	}

	protected override void OnLocateMedia(ElementInstance instance)
	{
		// Opens the media's Uri through the shell's default handler.
		Process.Start(instance.Media.Uri);
	}

	protected override Media OnSaveAs(string filename)
	{
		// The new media has no Uri yet; its folder and file name come from the target path.
		return new Media(Database.GetNextMediaId(), this, null)
		{
			Filepath = new[]
			{
				Path.GetDirectoryName(filename)
			},
			Filename = Path.GetFileName(filename)
		};
	}

	protected override void OnStarted()
	{
		base.OnStarted();
		FlickrContext flickrContext = this.ConnectionContext;
		if (flickrContext == null)
		{
			// Without a context, one is built from this source's settings row; with no row, start
			// ends here and no sign-in happens.
			FlickrSetting flickrSettings = this.Database.FlickrSettings.Where((FlickrSetting fs) => fs.SourceId == this.Source.Id).FirstOrDefault<FlickrSetting>();
			if (flickrSettings == null)
			{
				return;
			}
			flickrContext = new FlickrContext(flickrSettings);
			this.ConnectionContext = flickrContext;
		}
		// An already signed-in context runs the completion handler directly. Otherwise SignIn is
		// started, relying on the SignInCompleted subscription made by the ConnectionContext
		// setter to reach the handler.
		if (flickrContext.IsSignedIn)
		{
			this.HandleFlickrContextSignInCompleted(null, null);
			return;
		}
		flickrContext.SignIn();
	}

	protected override void UpdateIsPresent()
	{
		// Present only when the network is available, the source is started and the connection is
		// ready.
		base.IsPresent = (base.NetworkManager.IsNetworkAvailable && base.IsStarted && this.GetConnection().IsReady);
	}

	public override bool CanCreateFolder
	{
		get
		{
			return true;
		}
	}

	public override bool CanDelete
	{
		get
		{
			return true;
		}
	}

	public override bool CanDeleteFolder
	{
		get
		{
			return true;
		}
	}

	public override bool CanLocate
	{
		get
		{
			return true;
		}
	}

	public override bool CanRename
	{
		get
		{
			return true;
		}
	}

	public override bool CanRotate
	{
		get
		{
			return true;
		}
	}

	public override bool CanSaveOverwrite
	{
		get
		{
			return true;
		}
	}

	public override bool CanUpload
	{
		get
		{
			FlickrMediaSource.Connection connection = this.GetConnection();
			// Each read makes a service call to check whether the account is Pro.
			return connection.IsReady && connection.Api.PeopleGetInfo(connection.User.UserId).IsPro;
}
}

public FlickrContext ConnectionContext
{
get
{
return this._connectionContext;
}
set
{
// Reassigning the same context is a no-op, so the handler is never subscribed twice.
if (value == this._connectionContext)
{
return;
}
if (this._connectionContext != null)
{
this._connectionContext.SignInCompleted -= this.HandleFlickrContextSignInCompleted;
}
this._connectionContext = value;
if (value != null)
{
value.SignInCompleted += this.HandleFlickrContextSignInCompleted;
}
}
}

public BitmapSource DefaultPhotoSetImage
{
get
{
return (BitmapSource)GetValue(DefaultPhotoSetImageProperty);
}
set
{
SetValue(DefaultPhotoSetImageProperty, value);
}
}

internal struct Connection
{
public readonly Flickr Api;

public readonly bool IsReady;

public readonly FoundUser User;

public Connection(bool isReady, Flickr api, FoundUser user)
{
// IsReady is true only when signed in with both the API and the user present.
this.IsReady = (isReady && api != null && user != null);
this.Api = api;
this.User = user;
}
}
}
}
