/*
 * Base for media sources backed by an online service. NetworkManager is a dependency property
 * whose change callback moves the availability subscription from the old manager to the new one,
 * so a source listens to at most one manager. When the network comes back while the source is
 * started, the source is stopped and restarted, and in every case the subclass recomputes
 * IsPresent. The static DownloadToStream copies an HTTP response into a cache stream for
 * inspectors.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Net;
using System.Windows;
using Telranix.MediaExpert.Browser.Caching;
using Telranix.MediaExpert.Browser.Helpers;

namespace Telranix.MediaExpert.Browser.Indexing
{
/// <summary>
/// A MediaSource that gives access to an online service.
/// </summary>
public abstract class BaseOnlineMediaSource : MediaSource
{
public static readonly DependencyProperty ErrorMessageProperty = DependencyProperty.Register("ErrorMessage", typeof(string), typeof(BaseOnlineMediaSource), new UIPropertyMetadata());

public static readonly DependencyProperty NetworkManagerProperty = DependencyProperty.Register("NetworkManager", typeof(NetworkManager), typeof(BaseOnlineMediaSource), new UIPropertyMetadata(new PropertyChangedCallback(HandleNetworkManagerChanged)));

internal BaseOnlineMediaSource(Source source, MediaInspector[] mediaInspectors) : base(source, mediaInspectors)
{
this.EmptyFolderMediasPath = new ObservableCollection<string>();
}

protected abstract void UpdateIsPresent();

/// <summary>
/// Returns without making a request when the stream is already cancelled. Otherwise the using block
/// disposes writeStream on every exit path, including exceptions thrown by the request. Data moves
/// in 4096-byte chunks, and cancellation is checked before each read, so a cancel stops the copy at
/// the next chunk.
/// </summary>
internal static void DownloadToStream(string url, MediaCacheStream writeStream)
{
if (writeStream.IsCancelled)
{
return;
}
using (writeStream)
{
WebRequest webRequest = WebRequest.Create(url);
using (WebResponse webResponse = webRequest.GetResponse())
{
if (webResponse != null)
{
byte[] buffer = new byte[4096];
int bytesRead;
using (Stream responseStream = webResponse.GetResponseStream())
{
// A null response stream leaves without MarkAsCompleted being called.
if (responseStream == null)
{
return;
}
while (!writeStream.IsCancelled && (bytesRead = responseStream.Read(buffer, 0, buffer.Length)) > 0)
{
writeStream.Write(buffer, 0, bytesRead);
}
writeStream.MarkAsCompleted();
}
}
}
}
}

private void HandleIsNetworkAvailableChanged(object sender, NetworkAvailabilityChangedEventArgs e)
{
// Stop then Start forces a restart only when the network returns to a running source; losing the
// network just updates presence below.
if (e.IsAvailable && base.IsStarted)
{
this.Stop();
this.Start();
}
this.UpdateIsPresent();
}

private static void HandleNetworkManagerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
{
BaseOnlineMediaSource baseOnlineMediaSource = (BaseOnlineMediaSource)d;
NetworkManager networkManager = (NetworkManager)e.OldValue;
NetworkManager networkManager2 = (NetworkManager)e.NewValue;
// Detaching from the old manager first keeps a replaced manager from still calling this source.
if (networkManager != null)
{
networkManager.NetworkAvailableChanged -= new EventHandler<NetworkAvailabilityChangedEventArgs>(baseOnlineMediaSource.HandleIsNetworkAvailableChanged);
}
if (networkManager2 != null)
{
networkManager2.NetworkAvailableChanged += new EventHandler<NetworkAvailabilityChangedEventArgs>(baseOnlineMediaSource.HandleIsNetworkAvailableChanged);
}
}

public string AddedFolder
{
get;
set;
}

public Database Database
{
get;
set;
}

public ObservableCollection<string> EmptyFolderMediasPath
{
get;
private set;
}

public string ErrorMessage
{
get
{
return (string)GetValue(ErrorMessageProperty);
}
set
{
SetValue(ErrorMessageProperty, value);
}
}

public NetworkManager NetworkManager
{
get
{
return (NetworkManager)GetValue(NetworkManagerProperty);
}
set
{
SetValue(NetworkManagerProperty, value);
}
}

public string OnlineUserName
{
get;
set;
}
}
}
