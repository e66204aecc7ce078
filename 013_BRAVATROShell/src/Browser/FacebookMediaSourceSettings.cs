/*
 * Backs a modal WPF pane where the user signs in to Facebook, picks a full scan or specific
 * albums, and applies that choice to a media source. OnLoaded finds or creates the FacebookSetting
 * row for the current source, and CreateConnectionContext builds a FacebookContext from it.
 * CreateConnectionContext copies sign-in state from the running media source and sets the scan
 * mode. Login and logout act on that context and record a logout in LogoutDone. Apply then reuses
 * or replaces the media source, writes the checked album ids into Settings.Folders, and saves both
 * stores. Cancel discards the context and settings without saving.
 */
namespace BRAVATRO.Shell.Browser
{
    using System;
    using System.ComponentModel;
    using System.Data.Objects;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows;

    using Telranix.MediaExpert.Browser;
    using Telranix.MediaExpert.Browser.Commands;
    using Telranix.MediaExpert.Browser.Indexing;

    using BRAVATRO.Shell.Properties;

    /// <summary>
    /// Represents the facebook settings.
    /// </summary>
    public sealed class FacebookMediaSourceSettings : BaseMediaSourceSettingPane, IModalDialog
    {
        #region Static Fields

        /// <summary>
        /// Represents the connection context.
        /// </summary>
        public static readonly DependencyProperty ConnectionContextProperty =
            DependencyProperty.Register("ConnectionContext", typeof(FacebookContext), typeof(FacebookMediaSourceSettings), new UIPropertyMetadata());

        /// <summary>
        /// Represents a full scan.
        /// </summary>
        public static readonly DependencyProperty IsFullScanProperty =
            DependencyProperty.Register("IsFullScan", typeof(bool), typeof(FacebookMediaSourceSettings), new UIPropertyMetadata(true));

        /// <summary>
        /// Represents a specific scan.
        /// </summary>
        public static readonly DependencyProperty IsSpecificScanProperty =
            DependencyProperty.Register("IsSpecificScan", typeof(bool), typeof(FacebookMediaSourceSettings), new UIPropertyMetadata());

        /// <summary>
        /// Represents the settings.
        /// </summary>
        public static readonly DependencyProperty SettingsProperty =
            DependencyProperty.Register("Settings", typeof(FacebookSetting), typeof(FacebookMediaSourceSettings), new UIPropertyMetadata());

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes static members of the <see cref="FacebookMediaSourceSettings"/> class.
        /// </summary>
        static FacebookMediaSourceSettings()
        {
            // Makes WPF look up the default template by this type's key, so the control gets its
            // own theme style instead of the base pane's.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FacebookMediaSourceSettings), new FrameworkPropertyMetadata(typeof(FacebookMediaSourceSettings)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FacebookMediaSourceSettings"/> class.
        /// </summary>
        public FacebookMediaSourceSettings()
        {
            // In the designer the commands stay null, so no handlers are created there.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            this.ApplyCommand = new RelayCommand(this.HandleApplyCommand);
            this.CancelCommand = new RelayCommand(this.HandleCancelCommand);
            // The register handler is static because it reads no instance state.
            this.RegisterCommand = new RelayCommand(HandleRegisterCommand);
            this.LoginCommand = new RelayCommand(this.HandleLoginCommand);
            this.LogoutCommand = new RelayCommand(this.HandleLogoutCommand);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the connection context.
        /// </summary>
        public FacebookContext ConnectionContext
        {
            get
            {
                return (FacebookContext)this.GetValue(ConnectionContextProperty);
            }

            set
            {
                this.SetValue(ConnectionContextProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this is a full scan.
        /// </summary>
        public bool IsFullScan
        {
            get
            {
                return (bool)this.GetValue(IsFullScanProperty);
            }

            set
            {
                this.SetValue(IsFullScanProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether a specific scan is active.
        /// </summary>
        public bool IsSpecificScan
        {
            get
            {
                return (bool)this.GetValue(IsSpecificScanProperty);
            }

            set
            {
                this.SetValue(IsSpecificScanProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the settings.
        /// </summary>
        public FacebookSetting Settings
        {
            get
            {
                return (FacebookSetting)this.GetValue(SettingsProperty);
            }

            set
            {
                this.SetValue(SettingsProperty, value);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The create connection context.
        /// </summary>
        /// <returns>
        /// The <see cref="ConnectionContext"/>.
        /// </returns>
        protected override ConnectionContext CreateConnectionContext()
        {
            // Each call builds a new context from the current Settings, so Settings must already
            // be loaded by OnLoaded.
            this.ConnectionContext = new FacebookContext(this.Settings);
            var mediaSource = (FacebookMediaSource)this.Source.MediaSource;
            var sourceContext = mediaSource == null ? null : mediaSource.ConnectionContext;
            // Only a signed-in context from the running media source is copied, so the user is not
            // asked to sign in again. Its albums are then fetched to show their checked state.
            if (sourceContext != null && sourceContext.IsSignedIn)
            {
                this.ConnectionContext.LoadFrom(sourceContext);
                this.ConnectionContext.GetAlbums(true);
            }

            // A full scan is chosen when there are no albums or none is checked. For example,
            // three albums with none checked give IsFullScan true and IsSpecificScan false, while
            // one checked album gives the reverse.
            this.IsFullScan = this.ConnectionContext.Albums == null || !this.ConnectionContext.Albums.Any(a => a.IsChecked);
            this.IsSpecificScan = !this.IsFullScan;
            return this.ConnectionContext;
        }

        /// <summary>
        /// The get status text.
        /// </summary>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        protected override string GetStatusText()
        {
            // Order of precedence: a sign-in error is shown first, then the not-logged-in text,
            // and only then the user's name.
            if (this.ConnectionContext != null && !string.IsNullOrEmpty(this.ConnectionContext.SignInError))
            {
                return this.ConnectionContext.SignInError;
            }

            if (!this.IsSignedIn)
            {
                return Properties.Resources.YouAreNotLoggedIntoYourFacebookAccount;
            }

            // User is dynamic, so name is resolved at run time. The Unknown text is used when
            // there is no user object.
            dynamic user = this.ConnectionContext == null ? null : this.ConnectionContext.User;
            dynamic name = user == null ? Properties.Resources.Unknown : user.name;
            return string.Format(Properties.Resources.YouAreLoggedIntoYourFacebookAccountAs, name);
        }

        /// <summary>
        /// The handle apply command.
        /// </summary>
        /// <param name="obj">
        /// The obj.
        /// </param>
        private void HandleApplyCommand(object obj)
        {
            if (this.Settings == null)
            {
                return;
            }

            // Without a network or a context nothing is saved. The source is removed only if the
            // user logged out in this dialog.
            if (!MediaSourcesService.NetworkManager.IsNetworkAvailable || this.ConnectionContext == null)
            {
                if (this.LogoutDone)
                {
                    MediaSourcesService.RemoveSource(this.Source);
                }

                this.Close();
                return;
            }

            if (this.ConnectionContext.IsSignedIn)
            {
                bool createNewSource = false;
                var mediaSource = (FacebookMediaSource)this.Source.MediaSource;
                if (mediaSource != null)
                {
                    var source = mediaSource.ConnectionContext;
                    dynamic sourceContext = source == null ? null : source.User;
                    dynamic context = this.ConnectionContext.User;
                    // The existing media source is reused when either user is missing or both ids
                    // match. It is stopped, given the new context and restarted so it runs with
                    // the current sign-in.
                    if (sourceContext == null
                        || context == null
                        || sourceContext.id == context.id)
                    {
                        this.Source.IsActive = true;
                        mediaSource.Stop();
                        mediaSource.ConnectionContext = this.ConnectionContext;
                        mediaSource.Start();
                    }
                    else
                    {
                        // A different account replaces the source. Stored Facebook settings are
                        // reloaded with StoreWins, which drops unsaved local edits. Then the old
                        // source is removed, a source with the same name is looked up, and a fresh
                        // default setting row is added for its id.
                        createNewSource = true;
                        this.Database.Refresh(RefreshMode.StoreWins, this.Database.FacebookSettings);
                        MediaSourcesService.RemoveSource(this.Source);
                        this.Source = MediaSourcesService.Sources.FirstOrDefault(s => s.Name == this.Source.Name);
                        this.Settings = FacebookSetting.GetDefault(this.Source.Id);
                        this.Database.FacebookSettings.AddObject(this.Settings);
                    }
                }
                else
                {
                    createNewSource = true;
                }

                var albums = this.ConnectionContext.Albums;
                // In a full scan every album is unchecked, so the folder list built below comes
                // out empty.
                if (this.IsFullScan && albums != null)
                {
                    foreach (var album in albums)
                    {
                        album.IsChecked = false;
                    }
                }

                // Checked album ids are joined with commas, and the trailing comma is trimmed. For
                // example, checked albums 11 and 42 give "11,42,", which becomes "11,42". If no
                // album is checked, the result is an empty string.
                if (albums != null)
                {
                    var folders = string.Empty;
                    foreach (var album in albums)
                    {
                        if (album.IsChecked)
                        {
                            folders += album.Id + ",";
                        }
                    }

                    folders = folders.TrimEnd(',');
                    this.Settings.Folders = folders;
                }

                // The new media source is created and bound to the source before it gets the
                // context. The source is marked as no longer new and active, then started.
                if (createNewSource)
                {
                    mediaSource = (FacebookMediaSource)MediaSourcesService.CreateMediaSource(this.Source);
                    MediaSourcesService.AssignMediaSourceToSource(mediaSource, this.Source);
                    mediaSource.ConnectionContext = this.ConnectionContext;
                    this.Source.IsNew = false;
                    this.Source.IsDisplayMediaActive = true;
                    this.Source.IsActive = true;
                    MediaSourcesService.StartSource(this.Source);
                }

                // The source list is saved first, then the entity changes, which include the
                // Folders value and any settings row added in OnLoaded or above.
                MediaSourcesService.Save();
                this.Database.SaveChanges();
            }
            else
            {
                // Applying while signed out removes the source.
                MediaSourcesService.RemoveSource(this.Source);
            }

            this._isApply = true;
            this.Close();
        }

        /// <summary>
        /// The handle cancel command.
        /// </summary>
        /// <param name="obj">
        /// The obj.
        /// </param>
        private void HandleCancelCommand(object obj)
        {
            // The condition holds only when the context reports signed in but the pane's
            // IsSignedIn is false; only then is the context signed out.
            if (this.ConnectionContext != null && this.IsSignedIn != this.ConnectionContext.IsSignedIn && !this.IsSignedIn)
            {
                this.ConnectionContext.SignOut();
            }

            // Context and settings are cleared without SaveChanges, so edits made in this dialog
            // are not written.
            this.ConnectionContext = null;
            this.Settings = null;
            this.Close();
        }

        /// <summary>
        /// The handle login command.
        /// </summary>
        /// <param name="obj">
        /// The obj.
        /// </param>
        private void HandleLoginCommand(object obj)
        {
            // Clearing LogoutDone stops a later offline apply from removing the source.
            this.LogoutDone = false;
            this.ConnectionContext.SignIn(true);
        }

        /// <summary>
        /// The handle logout command.
        /// </summary>
        /// <param name="obj">
        /// The obj.
        /// </param>
        private void HandleLogoutCommand(object obj)
        {
            // LogoutDone makes an offline apply remove the source. HasInitialSettings is cleared
            // as well.
            this.LogoutDone = true;
            this.HasInitialSettings = false;
            this.ConnectionContext.SignOut();
        }

        /// <summary>
        /// The handle register command.
        /// </summary>
        /// <param name="obj">
        /// The obj.
        /// </param>
        private static void HandleRegisterCommand(object obj)
        {
            // Opens the Facebook site with the shell's default handler for the address.
            const string Url = @"http://www.facebook.com";
            Process.Start(Url);
        }

        /// <summary>
        /// The on loaded.
        /// </summary>
        protected override void OnLoaded()
        {
            base.OnLoaded();
            // Settings are matched to the source by SourceId, and HasInitialSettings records
            // whether a row already existed. Apply does nothing while Settings is null, so this
            // must run first.
            this.Settings = this.Database.FacebookSettings.FirstOrDefault(fs => fs.SourceId == this.Source.Id);
            this.HasInitialSettings = this.Settings != null;
            if (this.Settings != null)
            {
                return;
            }

            // A default row is added to the context here but only written by SaveChanges in the
            // apply handler.
            this.Settings = FacebookSetting.GetDefault(this.Source.Id);
            this.Database.FacebookSettings.AddObject(this.Settings);
        }

        #endregion
    }
}
