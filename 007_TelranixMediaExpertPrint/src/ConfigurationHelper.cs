using System.Configuration;

namespace Telranix.MediaExpert.Print
{
    /// <summary>
    /// Display settings of the print and viewer windows, read from the program's appSettings
    /// (keys of the same names); a missing or unreadable key keeps the default.
    /// </summary>
    public class ConfigurationHelper
    {
        public ConfigurationHelper()
        {
            DisplayImageInfo = Read("DisplayImageInfo", true);
            IsZoomWithMouseWheel = Read("IsZoomWithMouseWheel", true);
        }

        public bool DisplayImageInfo { get; set; }

        public bool IsZoomWithMouseWheel { get; set; }

        private static bool Read(string key, bool defaultValue)
        {
            bool value;
            return bool.TryParse(ConfigurationManager.AppSettings[key], out value) ? value : defaultValue;
        }
    }
}
