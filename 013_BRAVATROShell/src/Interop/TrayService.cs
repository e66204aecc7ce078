/*
 * A WCF service over named pipes, with one instance per client session. It lets a client read the
 * current project items as PhotoInfo objects and get callbacks when the collection or one of its
 * items changes. Start opens two hosts on fixed pipe addresses: this service and a StreamService
 * with streamed responses. Stop closes both. Subscribe stores the session's callback channel and
 * hooks the collection's delayed change events. Unsubscribe, Dispose or a failed callback unhooks
 * them, and a static count of subscribed sessions backs HasClientConnected.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Windows;
using BRAVATRO.Shell.Browser;

namespace BRAVATRO.Shell.Interop
{
  /// <summary>
  /// Calls arrive on WCF threads rather than through the UI synchronization context, which is why
  /// GetPhotos marshals its work to the dispatcher.
  /// </summary>
  [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, ConcurrencyMode = ConcurrencyMode.Reentrant,
    UseSynchronizationContext = false)]
  public sealed class TrayService : ITrayService, IDisposable
  {
    #region Subscription

    #region Fields

    private ITrayChangeCallback _callback;
    /// <summary>
    /// 1 while this session is subscribed and 0 otherwise; it is swapped atomically.
    /// </summary>
    private int _subscribed;
    /// <summary>
    /// Number of subscribed sessions across all instances.
    /// </summary>
    private static int _connected;
    #endregion

    public static bool HasClientConnected
    {
      get { return _connected > 0; }
    }

    public void Dispose()
    {
      Unsubscribe();
    }

    public PhotoInfo[] GetPhotos()
    {
      PhotoInfo[] photos = null;
      Action action = () => photos = ProjectItemCollection.Current.Select(p => new PhotoInfo(p)).ToArray();
      // The collection is read on the UI dispatcher. Invoke blocks until the projection finishes,
      // so photos is set before the method returns.
      Application.Current.Dispatcher.Invoke(action);
      return photos;
    }

    private void HandleProjectItemCollectionChanged(object sender, EventArgs e)
    {
      try
      {
        _callback.OnTrayChanged();
      }
      catch (CommunicationException)
      {
        // Happens, is ok
        // Just unsubscribe
        Unsubscribe();
      }
    }

    private void HandleProjectItemChanged(ProjectItem obj)
    {
      try
      {
        // Only the changed item's Id is sent.
        _callback.OnPhotoChanged(obj.Id);
      }
      catch (CommunicationException)
      {
        // Happens, is ok
        // Just unsubscribe
        Unsubscribe();
      }
    }

    /// <summary>
    /// Does nothing; for the caller its only effect is a completed round trip.
    /// </summary>
    public void Ping()
    {
    }

    #endregion

    #region Host

    #region Fields

    static ServiceHost _host;
    static ServiceHost _streamHost;

    #endregion

    public static void Start()
    {
      // Repeated Start calls do nothing while the hosts exist.
      if (_host != null)
      {
        return;
      }

      _host = new ServiceHost(typeof(TrayService));
      _host.AddServiceEndpoint(typeof(ITrayService), new NetNamedPipeBinding(NetNamedPipeSecurityMode.None),
                               "net.pipe://8B408EFE-EA51-4DF6-BBD4-53C73C7153F1/TrayService");
      _host.Open();


      _streamHost = new ServiceHost(typeof (StreamService));
      _streamHost.AddServiceEndpoint(typeof (IStreamService),
                                     new NetNamedPipeBinding(NetNamedPipeSecurityMode.None)
                                       {
                                         TransferMode = TransferMode.StreamedResponse
                                       },
                                     "net.pipe://8B408EFE-EA51-4DF6-BBD4-53C73C7153F1/StreamService");
      _streamHost.Open();
    }

    public static void Stop()
    {
      ServiceHost host = _host;
      if (host != null)
      {
        // Each field is cleared before Close, and each host waits at most five seconds. The stream
        // host is closed even if the main host was already gone.
        _host = null;
        host.Close(TimeSpan.FromSeconds(5));
      }

      host = _streamHost;
      if (host != null)
      {
        _streamHost = null;
        host.Close(TimeSpan.FromSeconds(5));
      }
    }

    #region ITrayService Members

    public void Subscribe()
    {
      // Subscribe and Unsubscribe are paired per session by a flag: Dispose and communication failures
      // also call Unsubscribe, but the count falls only once for one client.
      if (Interlocked.Exchange(ref _subscribed, 1) == 0)
        Interlocked.Increment(ref _connected);
      // Each call replaces the stored channel with the current caller's.
      _callback = OperationContext.Current.GetCallbackChannel<ITrayChangeCallback>();
      ProjectItemCollection collection = ProjectItemCollection.Current;
      // Removing before adding keeps one handler per instance when Subscribe is called again.
      collection.DelayedItemChanged -= HandleProjectItemChanged;
      collection.DelayedItemChanged += HandleProjectItemChanged;
      collection.DelayedCollectionChanged -= HandleProjectItemCollectionChanged;
      collection.DelayedCollectionChanged += HandleProjectItemCollectionChanged;
    }

    public void Unsubscribe()
    {
      ProjectItemCollection collection = ProjectItemCollection.Current;
      collection.DelayedItemChanged -= HandleProjectItemChanged;
      collection.DelayedCollectionChanged -= HandleProjectItemCollectionChanged;
      // Clearing the channel after unhooking means a later Unsubscribe from Dispose finds nothing
      // left to undo.
      _callback = null;
      if (Interlocked.Exchange(ref _subscribed, 0) == 1)
        Interlocked.Decrement(ref _connected);
    }

    #endregion

    #endregion
  }
}
