/*
 * Runs a WPF settings pane for a Picasa media source. OnLoaded finds or creates the source's
 * PicasaSetting row. CreateConnectionContext reads Settings, so it depends on that row being set
 * first; it builds a PicasaContext, copies any signed-in session from the existing media source
 * and picks full or album-specific scanning. The login and logout commands act on that context.
 * Apply either removes the source, restarts the existing media source with the new context, or
 * rebuilds source and settings when the account changed, then stores the checked album ids and
 * saves both the service and the database.
 */
using System;
using System.Linq;
using System.Windows;
using Telranix.MediaExpert.Browser;
using Telranix.MediaExpert.Browser.Commands;
using Telranix.MediaExpert.Browser.Helpers;
using Telranix.MediaExpert.Browser.Indexing;

namespace BRAVATRO.Shell.Browser
{
    public sealed class PicasaMediaSourceSettings : BaseMediaSourceSettingPane, IModalDialog
    {
        /// <summary>
        /// Backing dependency properties for the four bindable properties declared at the end of
        /// the class.
        /// </summary>
        public static readonly DependencyProperty ConnectionContextProperty;
        public static readonly DependencyProperty IsFullScanProperty;
        public static readonly DependencyProperty IsSpecificScanProperty;
        public static readonly DependencyProperty ScanSettingsProperty;

        static PicasaMediaSourceSettings()
        {
            ConnectionContextProperty = DependencyProperty.Register("ConnectionContext", typeof(PicasaContext), typeof(PicasaMediaSourceSettings), new UIPropertyMetadata(null));
            // IsFullScan defaults to true, while IsSpecificScan falls back to the bool default
            // false, so a fresh pane starts in full-scan mode.
            IsFullScanProperty = DependencyProperty.Register("IsFullScan", typeof(bool), typeof(PicasaMediaSourceSettings), new UIPropertyMetadata(true));
            IsSpecificScanProperty = DependencyProperty.Register("IsSpecificScan", typeof(bool), typeof(PicasaMediaSourceSettings), new UIPropertyMetadata());
            // Registered under the name "Settings", matching the CLR property Settings rather than
            // this field's name.
            ScanSettingsProperty = DependencyProperty.Register("Settings", typeof(PicasaSetting), typeof(PicasaMediaSourceSettings), new UIPropertyMetadata());

            // Makes the control look up its default style by its own type instead of the base
            // pane's.
            DefaultStyleKeyProperty.OverrideMetadata(typeof (PicasaMediaSourceSettings),
                                                    new FrameworkPropertyMetadata(typeof (PicasaMediaSourceSettings)));
        }

        public PicasaMediaSourceSettings()
        {
            // In the designer no commands are created, so all five command properties stay unset
            // there.
            if (Helper.IsInDesignMode)
            {
                return;
            }

            ApplyCommand = new RelayCommand(HandleApplyCommand);
            CancelCommand = new RelayCommand(HandleCancelCommand);
            LoginCommand = new RelayCommand(HandleLoginCommand);
            LogoutCommand = new RelayCommand(HandleLogoutCommand);
            RegisterCommand = new RelayCommand(HandleRegisterCommand);
        }

        protected override ConnectionContext CreateConnectionContext()
        {
            ConnectionContext = new PicasaContext(
                                        Settings);
            var previousContext = (PicasaMediaSource)Source.MediaSource;
            var previousPicasaContext = previousContext == null ? null : previousContext.ConnectionContext;
            // Reusing a signed-in session lets the pane show albums without a fresh login.
            if (previousPicasaContext != null && previousPicasaContext.IsSignedIn)
            {
                ConnectionContext.LoadFrom(previousPicasaContext);
                ConnectionContext.GetAlbums(true);
            }

            // If any album is already checked the pane opens in specific-scan mode; with no
            // albums, or none checked, it opens in full-scan mode.
            IsFullScan = ConnectionContext.Albums != null ? !ConnectionContext.Albums.Any(a => a.IsChecked) : true;
            IsSpecificScan = !IsFullScan;

            return ConnectionContext;
        }

        protected override string GetStatusText()
        {
            // A sign-in error takes precedence over the connected or not-connected text.
            if (ConnectionContext != null && !string.IsNullOrEmpty(ConnectionContext.SignInError))
            {
                return ConnectionContext.SignInError;
            }
            return IsSignedIn ? Properties.Resources.Connected : Properties.Resources.NotConnected;
        }

        private void HandleApplyCommand(object obj)
        {
            if (Settings == null)
            {
                return;
            }

            // When offline or without a context nothing is saved, and the source is removed only
            // if the user logged out in this dialog.
            if (!MediaSourcesService.NetworkManager.IsNetworkAvailable || ConnectionContext == null)
            {
                if (LogoutDone)
                {
                    MediaSourcesService.RemoveSource(Source);
                }
                Close();
                return;
            }
            if (!ConnectionContext.IsSignedIn)
            {
                MediaSourcesService.RemoveSource(Source);
            }
            else
            {
                var isNew = false;
                var previousContext = (PicasaMediaSource)Source.MediaSource;
                if (previousContext != null)
                {
                    var previousPicasaContext = previousContext.ConnectionContext;
                    var previousUsername = previousPicasaContext == null ? null : previousPicasaContext.Settings.Username;

                    // A missing previous username counts as the same account. The comparison
                    // ignores case, so "Ann" and "ann" keep and restart the existing media source.
                    if (previousUsername == null || string.Equals(previousUsername, ConnectionContext.Settings.Username, StringComparison.OrdinalIgnoreCase))
                    {
                        Source.IsActive = true;

                        previousContext.Stop();
                        previousContext.ConnectionContext = ConnectionContext;
                        previousContext.Start();
                    }
                    else
                    {
                        isNew = true;

                        // The credentials are copied out because Settings is replaced below by a
                        // fresh default row.
                        var username = ConnectionContext.Settings.Username;
                        var password = ConnectionContext.Settings.Password;

                        // StoreWins reloads PicasaSettings from the database and discards
                        // in-memory edits to it before the source is removed.
                        Database.Refresh(System.Data.Objects.RefreshMode.StoreWins, Database.PicasaSettings);
                        MediaSourcesService.RemoveSource(Source);
                        // The lambda reads Source.Name from the old source, since the property is
                        // assigned only after the search finishes.
                        Source = MediaSourcesService.Sources.FirstOrDefault(s => s.Name == Source.Name);
                        Settings = PicasaSetting.GetDefault(Source.Id);

                        Settings.Username = username;
                        Settings.Password = password;

                        Database.PicasaSettings.AddObject(Settings);
                    }
                }
                else
                {
                    isNew = true;
                }

                var albums = ConnectionContext.Albums;
                // Full scan clears every check, so the stored folder list ends up empty.
                if (IsFullScan && albums != null)
                {
                    foreach (var album in albums)
                    {
                        album.IsChecked = false;
                    }
                }

                if (albums != null)
                {
                    // Example: albums a1 checked, a2 unchecked, a3 checked give "a1,a3" after the
                    // trailing comma is trimmed; if none are checked the result is an empty
                    // string.
                    var folders = string.Empty;
                    foreach (var album in albums)
                    {
                        if (album.IsChecked)
                        {
                            folders += album.Id + ",";
                        }
                    }

                    folders = folders.TrimEnd(',');
                    Settings.Folders = folders;
                }

                if (isNew)
                {
                    // The previousContext variable is reused to hold the newly created media
                    // source, which is bound to Source, given the context and started.
                    previousContext = (PicasaMediaSource)MediaSourcesService.CreateMediaSource(Source);
                    MediaSourcesService.AssignMediaSourceToSource(previousContext, Source);
                    previousContext.ConnectionContext = ConnectionContext;
                    Source.IsNew = false;
                    Source.IsDisplayMediaActive = true;
                    Source.IsActive = true;
                    MediaSourcesService.StartSource(Source);
                }
                // Service state is saved before the entity context commits the settings row.
                MediaSourcesService.Save();
                Database.SaveChanges();
            }
            
            _isApply = true;
            Close();
        }

        private void HandleCancelCommand(object obj)
        {
            if (ConnectionContext != null)
            {
                // Equivalent to: the pane's IsSignedIn is false but the context is signed in,
                // meaning the login happened in this dialog, so it is undone.
                if (IsSignedIn != ConnectionContext.IsSignedIn && !IsSignedIn)
                {
                    ConnectionContext.SignOut();
                }
            }
            // Clearing Settings makes a later Apply return immediately.
            ConnectionContext = null;
            Settings = null;
            Close();
        }

        private void HandleLoginCommand(object obj)
        {
            // LogoutDone is read by Apply when no network or context is available.
            LogoutDone = false;
            ConnectionContext.SignIn();
        }

        private void HandleLogoutCommand(object obj)
        {
            LogoutDone = true;
            // HasInitialSettings is cleared on logout, so the pane no longer reports that settings
            // existed when it opened.
            HasInitialSettings = false;
            ConnectionContext.SignOut();
        }

        private static void HandleRegisterCommand(object obj)
        {
            PicasaMediaSource.Register();
        }

        protected override void OnLoaded()
        {
            base.OnLoaded();

            Settings = Database.PicasaSettings.FirstOrDefault(fs => fs.SourceId == Source.Id);
            // HasInitialSettings records whether the source already had a stored settings row when
            // the pane loaded.
            HasInitialSettings = Settings != null;

            if (Settings != null)
            {
                return;
            }

            // The default row is only added to the entity context here; Database.SaveChanges in
            // Apply writes it.
            Settings = PicasaSetting.GetDefault(Source.Id);
            Database.PicasaSettings.AddObject(Settings);
        }

        public PicasaContext ConnectionContext
        {
            get { return (PicasaContext)GetValue(ConnectionContextProperty); }
            set { SetValue(ConnectionContextProperty, value); }
        }

        public bool IsFullScan
        {
            get { return (bool)GetValue(IsFullScanProperty); }
            set { SetValue(IsFullScanProperty, value); }
        }

        public bool IsSpecificScan
        {
            get { return (bool)GetValue(IsSpecificScanProperty); }
            set { SetValue(IsSpecificScanProperty, value); }
        }

        public PicasaSetting Settings
        {
            get { return (PicasaSetting)GetValue(ScanSettingsProperty); }
            set { SetValue(ScanSettingsProperty, value); }
        }
    }
}
