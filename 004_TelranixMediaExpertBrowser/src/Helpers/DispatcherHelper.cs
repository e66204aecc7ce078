using System.Windows.Threading;

namespace Telranix.MediaExpert.Browser.Helpers
{
	/// <summary>
	/// Provides helpers for dispatchers.
	/// </summary>
	public static class DispatcherHelper
	{
		#region Methods

		/// <summary>
		/// Waits for the specified priority.
		/// </summary>
		/// <param name="priority">The desired priority to wait for.</param>
		/// <remarks>
		/// Some examples of legitimate uses:
		///		.	You made a synchronous call to define a new theme to apply to the window.
		///			Like calling a synchronous webservice and upon completion, applying the theme.
		///			Because that gets async, your main thread still needs to wait until the template
		///			as been applied to continue.
		///		.	No UI interaction takes place during the wait.
		///		.	The dispatcher will still be able to dispatch that wait idle operation in the meantime.
		///		.	The thread can "indefinitely" wait if that priority is never reached, be careful.
		/// </remarks>
		public static void WaitForPriority( DispatcherPriority priority )
		{
			// A nested message loop keeps the dispatcher pumping until the queued operation at the
			// given priority runs and ends the frame.
			var frame = new DispatcherFrame();
			var exitOperation = Dispatcher.CurrentDispatcher.BeginInvoke( priority, new DispatcherOperationCallback( ExitFrameOperation ), frame );
			Dispatcher.PushFrame( frame );
			// If the frame ended some other way, the queued exit operation is aborted so it does
			// not fire later against a finished frame.
			if ( exitOperation.Status != DispatcherOperationStatus.Completed ) exitOperation.Abort();
		}

		private static object ExitFrameOperation( object obj )
		{
			( ( DispatcherFrame )obj ).Continue = false;
			return null;
		}

		#endregion
	}
}
