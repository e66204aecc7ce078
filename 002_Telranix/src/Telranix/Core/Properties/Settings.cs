namespace Telranix.Core.Properties
{
    /// <summary>
    /// User-editable settings of the core part. The content address points at this machine unless
    /// the configuration names the real content server.
    /// </summary>
    public sealed class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Root address of the shared content files (templates, images, cliparts); the path below it
        /// is the entry of the local data archive that holds the same file.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://localhost/aldetro/shared/")]
        public string ContentUrl
        {
            get { return (string)this["ContentUrl"]; }
            set { this["ContentUrl"] = value; }
        }
    }
}
