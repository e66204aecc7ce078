namespace Telranix.AldeTro.Data.Properties
{
    /// <summary>
    /// User-editable settings of the data part. The cloud addresses point at this machine unless
    /// the configuration names the real storage server.
    /// </summary>
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// When true, the design module reads its data from the cloud file system.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DBFromCloud
        {
            get { return (bool)this["DBFromCloud"]; }
            set { this["DBFromCloud"] = value; }
        }

        /// <summary>
        /// Address of the container the cloud data files are downloaded from.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://localhost/aldetro/querycache/1/1")]
        public string CloudContainerUrl
        {
            get { return (string)this["CloudContainerUrl"]; }
            set { this["CloudContainerUrl"] = value; }
        }

        /// <summary>
        /// Root address of the shared cloud files (images, cliparts, templates).
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://localhost/aldetro/shared/")]
        public string CloudSharedUrl
        {
            get { return (string)this["CloudSharedUrl"]; }
            set { this["CloudSharedUrl"] = value; }
        }
    }
}
