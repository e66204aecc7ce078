// Stand-in for WIA (the Windows Image Acquisition automation library): a scanner that is never there. Every
// acquisition fails with the COM error that WIA gives when no device is available.
using System.Runtime.InteropServices;

namespace WIA
{
	public enum WiaDeviceType
	{
		ScannerDeviceType
	}

	public enum WiaImageIntent
	{
		ColorIntent
	}

	public enum WiaImageBias
	{
		MaximizeQuality
	}

	/// <summary>An image that a device delivered.</summary>
	public interface ImageFile
	{
		Vector FileData { get; }
	}

	/// <summary>The data of an image file.</summary>
	public interface Vector
	{
		object BinaryData { get; }
	}

	public class CommonDialog
	{
		/// <summary>The HRESULT of WIA_S_NO_DEVICE_AVAILABLE.</summary>
		private const int NoDeviceAvailable = unchecked((int)0x80210015);

		/// <summary>No device is ever found, so no image is acquired.</summary>
		public ImageFile ShowAcquireImage(WiaDeviceType deviceType, WiaImageIntent intent, WiaImageBias bias,
			string formatID, bool alwaysSelectDevice, bool useCommonUI, bool cancelError)
		{
			throw new COMException("No WIA device is available.", NoDeviceAvailable);
		}
	}
}
