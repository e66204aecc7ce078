/*
 * Carries the new network availability flag to handlers of a network availability change event.
 */
using System;

namespace Telranix.MediaExpert.Browser.Helpers
{
	public class NetworkAvailabilityChangedEventArgs : EventArgs
	{
		public bool IsAvailable { get; set; }

		public NetworkAvailabilityChangedEventArgs(bool availability)
		{
			IsAvailable = availability;
		}
	}
}
