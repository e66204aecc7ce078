/*
 * Settings pane for a Flickr media source, shown as a modal dialog. It signs a user in or out and
 * chooses whether every album or only the checked ones are scanned. OnLoaded fetches or creates
 * the FlickrSetting row for the current source. CreateConnectionContext builds a FlickrContext
 * from that row, copying sign-in state and albums from the running media source when that one is
 * signed in. Login goes through FlickrLoginBrowserWindow, Apply turns the pane's state into
 * changes to the source, its media source and the database, and Cancel drops the context and
 * settings without saving.
 */
namespace BRAVATRO.Shell.Browser {
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows;

    using Telranix;
    using Telranix.MediaExpert.Browser;
    using Telranix.MediaExpert.Browser.Commands;
    using Telranix.MediaExpert.Browser.Helpers;
    using Telranix.MediaExpert.Browser.Indexing;

    using FlickrNet;

    public sealed class FlickrMediaSourceSettings : BaseMediaSourceSettingPane, IModalDialog {
        public static readonly DependencyProperty ConnectionContextProperty;
        public static readonly DependencyProperty IsFullScanProperty;
        public static readonly DependencyProperty IsSpecificScanProperty;
        public static readonly DependencyProperty ScanSettingsProperty;

        /// <summary>
        /// Registers the bindable state; IsFullScan defaults to true, and the settings property is
        /// registered under the name Settings to match its CLR wrapper.
        /// </summary>
        static FlickrMediaSourceSettings() {
            ConnectionContextProperty = DependencyProperty.Register("ConnectionContext",
                typeof(FlickrContext), typeof(FlickrMediaSourceSettings), new UIPropertyMetadata());
            IsFullScanProperty = DependencyProperty.Register("IsFullScan",
                typeof(bool), typeof(FlickrMediaSourceSettings), new UIPropertyMetadata(true));
            IsSpecificScanProperty = DependencyProperty.Register("IsSpecificScan",
                typeof(bool), typeof(FlickrMediaSourceSettings), new UIPropertyMetadata());
            ScanSettingsProperty = DependencyProperty.Register("Settings",
                typeof(FlickrSetting), typeof(FlickrMediaSourceSettings), new UIPropertyMetadata());

            DefaultStyleKeyProperty.OverrideMetadata(typeof(FlickrMediaSourceSettings),
                new FrameworkPropertyMetadata(typeof(FlickrMediaSourceSettings)));
        }

        public FlickrMediaSourceSettings() {
            // In the designer the constructor stops here, leaving every command null.
            if (Helper.IsInDesignMode) {
                return;
            }

            ApplyCommand = new RelayCommand(HandleApplyCommand);
            CancelCommand = new RelayCommand(HandleCancelCommand);
            LoginCommand = new RelayCommand(HandleLoginCommand);
            LogoutCommand = new RelayCommand(HandleLogoutCommand);
            RegisterCommand = new RelayCommand(HandleRegisterCommand);
        }

        protected override ConnectionContext CreateConnectionContext() {
            // Settings is read here, so it must already hold the source's row.
            ConnectionContext = new FlickrContext(Settings);

            // Casting a null MediaSource yields null, so a source without a running media source
            // gets a fresh, signed-out context.
            var currentConnectionContext = (FlickrMediaSource)Source.MediaSource;
            var currentFlickContext = currentConnectionContext == null ? null : currentConnectionContext.ConnectionContext;
            if (currentFlickContext != null && currentFlickContext.IsSignedIn) {
                // Reuses the running media source's sign-in and loads its albums, so the pane
                // opens already logged in.
                ConnectionContext.LoadFrom(currentFlickContext);
                ConnectionContext.GetAlbums(true);
            }

            // Full scan is chosen when there are no albums or none is checked; e.g. a list with
            // one checked album gives IsFullScan false and IsSpecificScan true.
            IsFullScan = ConnectionContext.Albums != null ? !ConnectionContext.Albums.Any(a => a.IsChecked) : true;
            IsSpecificScan = !IsFullScan;

            return ConnectionContext;
        }

        protected override string GetStatusText() {
            // A sign-in error outranks both login messages, and the user-name text is used only
            // when signed in.
            if (ConnectionContext != null && !string.IsNullOrEmpty(ConnectionContext.SignInError)) {
                return ConnectionContext.SignInError;
            }

            if (!IsSignedIn) {
                return Properties.Resources.YouAreNotLoggedIntoYourFlickrAccount;
            }
            var currentUserName = ConnectionContext == null ? Properties.Resources.Unknown : ConnectionContext.User.UserName;
            return string.Format(Properties.Resources.YouAreLoggedIntoYourFlickrAccountAs, currentUserName);
        }

        private void HandleApplyCommand(object obj) {
            // With no Settings loaded the command does nothing and the pane stays open.
            if (Settings == null) {
                return;
            }
            // Offline or without a context nothing is saved; the source is removed only if the
            // user logged out in this pane, and then the pane closes.
            if (!MediaSourcesService.NetworkManager.IsNetworkAvailable || ConnectionContext == null) {
                if (LogoutDone) {
                    // Delete here because when in logout done the user wants to delete the source from here
                    MediaSourcesService.RemoveSource(Source);
                }
                Close();
                return;
            }

            // Ending signed out removes the source entirely and skips all the album handling
            // below.
            if (!ConnectionContext.IsSignedIn) {
                MediaSourcesService.RemoveSource(Source);
            } else {
                var newMediaSource = false;
                var fMediaSource = (FlickrMediaSource)Source.MediaSource;
                if (fMediaSource != null) {
                    var mediaSourceContext = fMediaSource.ConnectionContext;
                    var mediaSourceUser = mediaSourceContext == null ? null : mediaSourceContext.User;
                    var connectionContextUser = ConnectionContext.User;
                    // Technically this shouldn't happen - BUT - who knows - it happened once
                    if (mediaSourceUser != null && connectionContextUser != null &&
                        !StringComparer.OrdinalIgnoreCase.Equals(mediaSourceUser.UserId, connectionContextUser.UserId)) {

                        // A different account is now signed in, so the old source is dropped and
                        // rebuilt as a new one for this user.
                        newMediaSource = true;

                        // StoreWins reloads the Flickr settings from the database, discarding
                        // unsaved edits in the context before the old source is removed.
                        Database.Refresh(System.Data.Objects.RefreshMode.StoreWins, Database.FlickrSettings);

                        MediaSourcesService.RemoveSource(Source);

                        // The source is looked up again by name in the service's list, and a fresh
                        // default settings row is attached for its id.
                        Source = MediaSourcesService.Sources.FirstOrDefault(s => s.Name == Source.Name);
                        Settings = FlickrSetting.GetDefault(Source.Id);
                        Database.FlickrSettings.AddObject(Settings);
                    } else {
                        // Same account: the running media source is stopped, given the new context
                        // and restarted so it uses the current sign-in.
                        Source.IsActive = true;
                        fMediaSource.Stop();
                        fMediaSource.ConnectionContext = ConnectionContext;
                        fMediaSource.Start();
                    }
                } else {
                    newMediaSource = true;
                }

                var albums = ConnectionContext.Albums;
                
                // A full scan is stored as an empty album list by clearing every check first.
                if (IsFullScan && albums != null) {
                    foreach (var album in albums)
                        album.IsChecked = false;
                }

                if (albums != null) {
                    // Builds a comma-separated id list; e.g. checked albums 12 and 34 give
                    // "12,34," which trims to "12,34", and no checked album gives an empty string.
                    var selectedIds = string.Empty;
                    foreach (var album in albums)
                    {
                        if (album.IsChecked)
                        {
                            selectedIds += album.Id + ",";
                        }
                    }
                    selectedIds = selectedIds.TrimEnd(',');
                    Settings.Folders = selectedIds;
                }
				
                // The new media source is created, bound to the source, given this context,
                // flagged active and started.
                if (newMediaSource) {
                    fMediaSource = (FlickrMediaSource)MediaSourcesService.CreateMediaSource(Source);
                    MediaSourcesService.AssignMediaSourceToSource(fMediaSource, Source);
                    fMediaSource.ConnectionContext = ConnectionContext;
                    Source.IsNew = false;
                    Source.IsDisplayMediaActive = true;
                    Source.IsActive = true;
                    MediaSourcesService.StartSource(Source);
                }

                // The service state is saved before the entity changes, which include any settings
                // row added above.
                MediaSourcesService.Save();
                Database.SaveChanges();
            }

            // Marks the pane as applied before closing.
            _isApply = true;
            Close();
        }

        private void HandleCancelCommand(object obj) {
            // Signs the context out only when it reports signed in while the pane's IsSignedIn is
            // false, then forgets the context and settings so nothing is applied.
            if (ConnectionContext != null && IsSignedIn != ConnectionContext.IsSignedIn && !IsSignedIn) {
                ConnectionContext.SignOut();
            }
            ConnectionContext = null;
            Settings = null;
            Close();
        }

        private void HandleLoginCommand(object obj) {
            // Clearing LogoutDone keeps a later offline Apply from removing the source.
            LogoutDone = false;
            // The browser window uses this context to get its login address, and only a true
            // dialog result completes the sign-in; false or null leave the context unchanged.
            var loginBrowserWindow = new FlickrLoginBrowserWindow(ConnectionContext);
            var result = loginBrowserWindow.ShowDialog();
            if (result != null && (bool)result) {
                ConnectionContext.SignIn();
            }
        }

        private void HandleLogoutCommand(object obj) {
            // LogoutDone makes an Apply without network or context remove the source.
            LogoutDone = true;
            HasInitialSettings = false;
            ConnectionContext.SignOut();
        }

        protected override void OnLoaded() {
            base.OnLoaded();
            
            // Looks up the stored settings for this source, and HasInitialSettings records whether
            // a row existed.
            Settings = Database.FlickrSettings.FirstOrDefault(fs => fs.SourceId == Source.Id);

            HasInitialSettings = Settings != null;
            if (Settings != null) {
                return;
            }

            // With no row, a default one is added to the entity set, to be written by a later
            // SaveChanges.
            Settings = FlickrSetting.GetDefault(Source.Id);
            Database.FlickrSettings.AddObject(Settings);
        }

        private static void HandleRegisterCommand(object obj) {
            // Opens the Flickr sign-up page through the shell, so it shows in the default browser.
            Process.Start("http://www.flickr.com/signup");
        }

        public FlickrContext ConnectionContext {
            get { return (FlickrContext)GetValue(ConnectionContextProperty); }
            set { SetValue(ConnectionContextProperty, value); }
        }

        public bool IsFullScan {
            get { return (bool)GetValue(IsFullScanProperty); }
            set { SetValue(IsFullScanProperty, value); }
        }

        public bool IsSpecificScan {
            get { return (bool)GetValue(IsSpecificScanProperty); }
            set { SetValue(IsSpecificScanProperty, value); }
        }

        public FlickrSetting Settings {
            get { return (FlickrSetting)GetValue(ScanSettingsProperty); }
            set { SetValue(ScanSettingsProperty, value); }
        }
    }
}
