// Stand-in for the webcam capture device (a video capture library that is not at hand): it finds no webcam.
namespace Telranix.MediaExpert.Browser.Controls
{
    public class WebcamCapDevice
    {
        /// <summary>The monikers of the video capture devices present: none.</summary>
        public static string[] DeviceMonikers
        {
            get { return new string[0]; }
        }
    }
}
