/*
 * Tracks whether an internet host answers a ping and exposes the result both as a bindable
 * dependency property and as an event. A background thread pings every 20 seconds, system address
 * changes trigger an immediate ping, and system availability changes copy the reported flag
 * directly. Every write goes through the private setter, which moves the update onto the object's
 * dispatcher thread. The property-changed callback then copies the value into the backing field
 * and raises NetworkAvailableChanged, so handlers run on that thread and only when the value
 * differs from the previous one.
 */
using System.Windows;
using System.Net.NetworkInformation;
using System.Threading;
using System.Windows.Threading;
using System;

namespace Telranix.MediaExpert.Browser.Helpers
{
	public class NetworkManager : DependencyObject
	{
		public static readonly DependencyProperty IsNetworkAvailableProperty =
			DependencyProperty.Register("IsNetworkAvailable", typeof (bool), typeof (NetworkManager),
			                            new UIPropertyMetadata(false, HandleIsNetworkAvailableChanged));

		public NetworkManager()
		{
			_pingThread = new Thread(CheckInternetConnectionWorker);
			_pingThread.IsBackground = true;
			_pingThread.Name = "CheckInternetConnection";
			_pingThread.Priority = ThreadPriority.BelowNormal;
			_pingThread.SetApartmentState(ApartmentState.STA);
			_pingThread.Start();

			NetworkChange.NetworkAvailabilityChanged += HandleNetworkAvailabilityChanged;
			NetworkChange.NetworkAddressChanged += HandleNetworkAddressChanged;
		}

		private static NetworkManager _current;
		public static NetworkManager Current
		{
			get
			{
				// Looks up the application resource keyed NetworkManager on first use and caches
				// it; if that resource is not a NetworkManager, null is returned and the lookup is
				// repeated on the next access.
				return _current ?? (_current = Application.Current.FindResource("NetworkManager") as NetworkManager);
			}
		}

		public bool CheckInternetConnection()
		{
			var pingSender = new Ping();
			try
			{
				// The ping waits up to 5000 milliseconds; any exception from Send reports the
				// network as unavailable instead of propagating.
				PingReply reply = pingSender.Send("www.software-vendor.example", 5000);
				return (reply != null) && (reply.Status == IPStatus.Success);
			}
			catch (Exception)
			{
				return false;
			}
			finally
			{
				pingSender.Dispose();
			}
		}

		private readonly Thread _pingThread;
		private void CheckInternetConnectionWorker()
		{
			while (true)
			{
				IsNetworkAvailable = CheckInternetConnection();
				Thread.Sleep(TimeSpan.FromSeconds(20));
			}
		}        

        private bool _isNetworkAvailable;
		public bool IsNetworkAvailable
		{
			get 
            {
                return _isNetworkAvailable;
            }
			private set
			{
				// The ping thread and the NetworkChange handlers are not the dispatcher's thread,
				// so their updates take the BeginInvoke branch and are applied later at Background
				// priority.
				if (Dispatcher.CheckAccess())
				{
					SetValue(IsNetworkAvailableProperty, value);
				}
				else
				{
					Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(o => SetValue(IsNetworkAvailableProperty, value)), value);
				}
			}
		}

        private static void HandleIsNetworkAvailableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var manager = (NetworkManager) d;
            var isAvailable = (bool) e.NewValue;

            manager._isNetworkAvailable = isAvailable;
            var eh = manager.NetworkAvailableChanged;
            if (eh != null) eh(manager, new NetworkAvailabilityChangedEventArgs(isAvailable));
        }

		public event EventHandler<NetworkAvailabilityChangedEventArgs> NetworkAvailableChanged;

		private void HandleNetworkAddressChanged(object sender, System.EventArgs e)
		{
			IsNetworkAvailable = CheckInternetConnection();
		}

		private void HandleNetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
		{
			IsNetworkAvailable = e.IsAvailable;
		}
	}
}
