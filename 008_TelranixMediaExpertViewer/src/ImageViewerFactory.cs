
namespace Telranix.MediaExpert.Viewer
{
	/// <summary>
	/// Factory class for ImageViewer control 
	/// </summary>
	public class ImageViewerFactory
	{
		static ImageViewerFactory()
		{
		}

		private static ViewerWindow _singleton = null;
		/// <summary>
		/// Should be invoked on viewer quit
		/// </summary>
		public static void SingletonQuit()
		{
			// Drops the reference so the next CreateViewer has no earlier window to close.
			_singleton = null;
			System.GC.Collect();
		}
		/// <summary>
		/// Create an instance of the ImageViewer
		/// </summary>
		/// <param name="fileName">File Name</param>
		/// <param name="id">Image Id (optional Can be set to -1)</param>
		/// <returns>An instance of an Image Viewer</returns>
		public static ViewerWindow CreateViewer(string fileName, long id)
		{
            // Only one viewer window stays open. Any existing one is closed and dropped before the
            // new one is created.
            if (_singleton != null)
            {
				_singleton.Close();
				_singleton = null;
				System.GC.Collect();
			}

			ViewerWindow viewer = new ViewerWindow();
			viewer.StartFileName = fileName;
			viewer.StartFileId = id;
			viewer.BrowserLaunch = true;

		    _singleton = viewer;
			return viewer;
		}
	}
}
