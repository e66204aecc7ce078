using System;
using System.Linq;
using System.Windows;
using Telranix.MediaExpert.Browser;

namespace BRAVATRO.Shell.Settings
{
    /// <summary>The shell's settings: the single AppSetting row of the browser database, read once and written
    /// back by <see cref="Save"/>. The App holds the instance under the key "ShellSettingsService".</summary>
    public class ShellSettingsService
    {
        private static ShellSettingsService _current;
        private readonly Database _database;

        public ShellSettingsService()
        {
            _database = Database.Create();
            Settings = _database.AppSettings.FirstOrDefault();
            if (Settings == null)
            {
                Settings = AppSetting.CreateAppSetting(Guid.NewGuid(), false, DateTime.Now, false, true, 500, true, true, false, true, true,
                                                       false, true, false, 3, false, false, 0, true, false, true);
                _database.AddToAppSettings(Settings);
                Save();
            }

            if (_current == null) { _current = this; }
        }

        /// <summary>The instance in the application resources, else the first one made.</summary>
        public static ShellSettingsService Current
        {
            get
            {
                var app = Application.Current;
                var service = app == null ? null : app.TryFindResource("ShellSettingsService") as ShellSettingsService;
                return service ?? _current ?? (_current = new ShellSettingsService());
            }
        }

        public AppSetting Settings { get; private set; }

        public void Save()
        {
            Settings.UpdateAt = DateTime.Now;
            _database.SaveChanges();
        }
    }
}
