// Stand-in for WIA (the Windows Image Acquisition automation library, part of Windows): it hands its calls on, by
// late binding, to Windows' own COM class "WIA.CommonDialog" where that class exists. Where it does not (as on the
// machines that build this project), an acquisition fails with the COM error that WIA gives when no device is
// available.
using System;
using System.Runtime.InteropServices;

namespace WIA
{
	public enum WiaDeviceType
	{
		ScannerDeviceType = 1
	}

	public enum WiaImageIntent
	{
		ColorIntent = 1
	}

	public enum WiaImageBias
	{
		MaximizeQuality = 131072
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

		/// <summary>Shows WIA's acquisition dialog; null when the user cancels.</summary>
		public ImageFile ShowAcquireImage(WiaDeviceType deviceType, WiaImageIntent intent, WiaImageBias bias,
			string formatID, bool alwaysSelectDevice, bool useCommonUI, bool cancelError)
		{
			Type type = Type.GetTypeFromProgID("WIA.CommonDialog");
			if (type == null)
			{
				throw new COMException("No WIA device is available.", NoDeviceAvailable);
			}
			dynamic dialog = Activator.CreateInstance(type);
			object image = dialog.ShowAcquireImage((int)deviceType, (int)intent, (int)bias, formatID, alwaysSelectDevice, useCommonUI, cancelError);
			return image == null ? null : new LateBoundImageFile(image);
		}

		private sealed class LateBoundImageFile : ImageFile
		{
			private readonly dynamic _image;

			internal LateBoundImageFile(object image)
			{
				_image = image;
			}

			public Vector FileData
			{
				get
				{
					object data = _image.FileData;
					return data == null ? null : new LateBoundVector(data);
				}
			}
		}

		private sealed class LateBoundVector : Vector
		{
			private readonly dynamic _vector;

			internal LateBoundVector(object vector)
			{
				_vector = vector;
			}

			public object BinaryData
			{
				get { return _vector.BinaryData; }
			}
		}
	}
}
