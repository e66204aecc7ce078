/*
 * Watches the application's main window for device-change messages and turns volume arrival and
 * removal broadcasts into events that carry drive names such as "E:". The constructor hooks the
 * window's message procedure at once, or waits for SourceInitialized if the window has no handle
 * yet. WindowProc sends WM_DEVICECHANGE to DeviceChange, which reads the native broadcast header
 * and then the volume unit mask. The finalizer removes the hook and disposes the window source.
 */
#region Using directives

using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

#endregion

namespace Telranix.MediaExpert.Browser.Indexing
{
    /// <summary>
    /// Class for passing VolumeManipulation out of VolumeMonitore
    /// </summary>
	public class VolumeManipulationEventArgs : EventArgs
	{
		/// <summary>
		/// Volume name.
		/// </summary>
		public string VolumeName;
        /// <summary>
        /// Constructor of VolumeManipulationEventArgs class
        /// </summary>
		public VolumeManipulationEventArgs(string volumeName)
		{
			// Holds the drive name built from the unit mask, a letter followed by a colon.
			VolumeName = volumeName;
		}
	}

    /// <summary>
    /// Volume Monitoring Component for commponent user. Volume Arriving or Removing 
    /// </summary>
    public class VolumeMonitor
    {

        #region Private data

        /// <summary>
        /// Obtained from the main window's handle when hooking is first attached, and null before
        /// then.
        /// </summary>
        private HwndSource _source;
        private readonly Window _window;

        #endregion


        #region Public event
        /// <summary>
        /// Event for notifying volume arriving
        /// </summary>
        public event EventHandler<VolumeManipulationEventArgs> VolumeArrived;

        /// <summary>
        /// Event for notifying volume removing
        /// </summary>
        public event EventHandler<VolumeManipulationEventArgs> VolumeRemoved;
        #endregion Public event


        #region Constructor & destructor

        /// <summary>
        /// Initialize a new instance of the VolumeMonitor class.
        /// </summary>
        public VolumeMonitor()
        {
            // Throws if the application has no main window, because the messages come from that
            // window.
            Window window = Application.Current.MainWindow;
            if (window == null)
                throw new NullReferenceException("window");
            _window = window;

            // While the window has no handle yet, hooking waits for SourceInitialized.
            if (new WindowInteropHelper(_window).Handle == IntPtr.Zero)
            {
                _window.SourceInitialized += OnWindowSourceInitialized;
                return;
            }
            AttachHooking(true);
        }

        /// <summary>
        /// Destructor of this class
        /// </summary>
        ~VolumeMonitor()
        {
            if (_source != null)
                AttachHooking(false);
        }

        #endregion Constructor & destructor


        #region Private methods

        private void AttachHooking(bool state)
        {
            // The source is looked up once and reused, so the same source gets the hook added and
            // later removed. If the window has no source, nothing is hooked.
            if (_source == null)
            {
                _source = HwndSource.FromHwnd(new WindowInteropHelper(_window).Handle);
            }
            if (_source == null)
            {
                return;
            }

            if (state)
                _source.AddHook(WindowProc);
            else
            {
                // Removing the hook also disposes the source, so hooking is not attached again
                // after this.
                _source.RemoveHook(WindowProc);
                _source.Dispose();
            }
        }

        private void DeviceChange(IntPtr wParam, IntPtr lParam)
        {
            int intwParam = wParam.ToInt32();
            switch (intwParam)
            {
                case 0x0007:    // DBT_DEVNODES_CHANGED
                case 0x8000:    // DBT_DEVICEARRIVAL
                case 0x8004:    // DBT_DEVICEREMOVECOMPLETE
                    // A zero lParam carries no broadcast structure, so nothing is read.
                    if (lParam.ToInt32() == 0)
                        return;

                    // Only the common header is read first. The larger volume structure is read
                    // only after the device type is confirmed to be a volume.
                    var dbhdr = (SafeNativeMethods.DevBroadcastHdr)Marshal.PtrToStructure(lParam, typeof(SafeNativeMethods.DevBroadcastHdr));

                    if (dbhdr.dbch_devicetype == 2) // DBT_DEVTYP_VOLUME
                    {
                        var tmp = (SafeNativeMethods.DevBroadcastVolume)Marshal.PtrToStructure(lParam, typeof(SafeNativeMethods.DevBroadcastVolume));

                        var unitMask = tmp.dbcv_unitmask;
                        for (int i = 0; i < 26; i++)
                        {
                            // Each set bit i names the drive letter 'A' + i. For example, a mask
                            // of 0x10 has bit 4 set and gives "E:". Several bits raise one event
                            // per drive.
                            if ((unitMask & (1 << i)) != 0)
                            {
                                var volumeName = Convert.ToChar(65 + i) + ":";
                                // Arrival raises VolumeArrived, and every other matched code
                                // raises VolumeRemoved.
                                if (intwParam == 0x8000) // Device arrival
                                {
                                    if (VolumeArrived != null)
                                        VolumeArrived(this, new VolumeManipulationEventArgs(volumeName));
                                }
                                else if (VolumeRemoved != null)
                                    VolumeRemoved(this, new VolumeManipulationEventArgs(volumeName));
                            }
                        }
                    }
                    break;
            }
        }

        private IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case 0x0219: // WM_DEVICECHANGE
                    DeviceChange(wParam, lParam);
                    break;
            }

            // Returning zero without setting handled leaves the message to be processed by the
            // window as usual.
            return IntPtr.Zero;
        }

        private void OnWindowSourceInitialized(object sender, EventArgs e)
        {
            // Unsubscribes first so the hook is attached only once, when the handle exists.
            _window.SourceInitialized -= OnWindowSourceInitialized;
            AttachHooking(true);
        }
        #endregion Private methods
    }
}
