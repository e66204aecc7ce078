/*
 * Manages a Facebook sign-in and the user's album list for indexing. SignIn either restores a
 * session from the token stored in Settings or opens a desktop login dialog, and both paths report
 * their outcome through NotifyCompleted. A successful login saves the access token, builds a
 * FacebookClient, fetches the current user and then loads the albums into the Albums dependency
 * property. Albums stays cached until forceRefresh or SignOut clears it. The token in Settings is
 * the shared state that links sign-in, restore, album loading and sign-out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Forms;
using Facebook;

namespace Telranix.MediaExpert.Browser.Indexing
{
    public sealed class FacebookContext : ConnectionContext
    {
        #region Constants

        private const string ApiKey = "YOUR_FACEBOOK_APP_ID";

        #endregion

        #region Fields

        /// <summary>
        /// Set by each SignIn call. When it is false, DoSignIn reports failure instead of opening
        /// the dialog, so a silent sign-in with no stored token fails.
        /// </summary>
        private bool _canShowLoginDialog;

        /// <summary>
        /// Permissions requested by every DesktopSession this class creates, for both login and
        /// logout.
        /// </summary>
        private readonly string[] _extendedPermissions = new[] { "photo_upload", "read_friendlists", "user_about_me", "user_videos", "video_upload", "user_photos", "friends_photos", "offline_access" };

        #endregion

        #region DependencyProperties

        /// <summary>
        /// Because Albums is a dependency property, only assigning a new list raises a change
        /// notification. Adding items to the existing list does not.
        /// </summary>
        public static readonly DependencyProperty AlbumsProperty = DependencyProperty.Register("Albums", typeof(List<FacebookAlbum>), typeof(FacebookContext), new UIPropertyMetadata(default(List<FacebookAlbum>)));

        #endregion
        #region Constructor

        public FacebookContext(FacebookSetting settings)
        {
            Settings = settings;
        }

        #endregion

        #region ConnectionContext Members

        /// <summary>
        /// Opens a modal login dialog on a new session. LoggedIn is attached only while the dialog
        /// runs and is removed in finally. A non-OK dialog result or any exception reports failure.
        /// </summary>
        private void DoSignIn()
        {
            if (!_canShowLoginDialog)
            {
                NotifyCompleted(false);
                return;
            }

            var session = new DesktopSession(ApiKey, _extendedPermissions);
            // Hooks the dialog's load so the embedded browser can close the dialog on its own.
            session.Load += HandleLoadAndCloseDialogAutomatic;

            try
            {
                session.LoggedIn += HandleSignInCompleted;

                session.Login();

                if (session.ShowDialog() != DialogResult.OK)
                {
                    NotifyCompleted(false);
                    return;
                }
            }
            catch
            {
                NotifyCompleted(false);
                return;
            }
            finally
            {
                session.LoggedIn -= HandleSignInCompleted;
            }
        }

        /// <summary>
        /// Loads the album list once and returns the cached list on later calls; forceRefresh
        /// clears the cache first. Albums is set to an empty list before the request. If there is
        /// no client, or the Facebook or web call fails, the list stays empty and later calls will
        /// not retry without forceRefresh.
        /// </summary>
        public void GetAlbums(bool forceRefresh = false)
        {
            try
            {
                if (forceRefresh)
                {
                    Albums = null;
                }

                if (Albums != null)
                {
                    return;
                }
                else
                {
                    Albums = new List<FacebookAlbum>();
                }

                var facebookClient = FacebookApp;
                if (facebookClient == null)
                {
                    return;
                }

                // Settings.Folders holds comma-separated album ids that were checked. For example,
                // "12,34" marks albums 12 and 34 as checked. Entries are compared exactly as
                // split, without trimming.
                var contentFolders = Settings.Folders != null ? Settings.Folders.Split(new[] { ',' }).ToList() : null;
                dynamic albumList = facebookClient.Get(string.Format("/{0}/albums", "me"));
                foreach (dynamic album in albumList.data)
                {
                    // Albums whose type is friends_walls are left out.
                    if (album.type != "friends_walls")
                    {
                        Albums.Add(new FacebookAlbum { Id = album.id, Name = album.name, IsChecked = contentFolders != null && contentFolders.Contains((string)album.id) });
                    }
                }
            }
            catch(FacebookApiException)
            {
            }
            catch (WebException)
            {
            }
        }

        /// <summary>
        /// Reads the session's non-public webBrowser field through reflection. If that field is
        /// missing or is not a WebBrowser, the dialog is not closed automatically. Otherwise the
        /// dialog closes once a page at the /connect/login_success.html path finishes loading.
        /// </summary>
        private static void HandleLoadAndCloseDialogAutomatic(object sender, EventArgs e)
        {
            var fieldInfo = sender.GetType().GetField("webBrowser", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            if (fieldInfo == null)
            {
                return;
            }

            var webBrowser = fieldInfo.GetValue(sender) as WebBrowser;
            if (webBrowser == null)
            {
                return;
            }

            webBrowser.DocumentCompleted += (o, e1) =>
            {
                if (e1.Url.LocalPath == "/connect/login_success.html")
                {
                    ((DesktopSession)sender).Close();
                }
            };
        }

        /// <summary>
        /// On success, saves the token, and RestoreSession then fetches the user and reports
        /// success before the albums are loaded. On failure, clears the user and token and keeps
        /// the reason in SignInError.
        /// </summary>
        private void HandleSignInCompleted(object sender, FacebookAuthenticationEventArgs e)
        {
            if (e.AuthenticationResult.IsSuccess)
            {
                Settings.Token = e.AuthenticationResult.AccessToken;

                RestoreSession();

                GetAlbums();
            }
            else
            {
                User = null;
                Settings.Token = null;

                SignInError = e.AuthenticationResult.ErrorReason;

                NotifyCompleted(false);
            }
        }

        /// <summary>
        /// Copies user, state and albums from another context, but builds the client from this
        /// instance's own Settings.Token.
        /// </summary>
        public void LoadFrom(FacebookContext context)
        {
            FacebookApp = new FacebookClient(Settings.Token);
            User = context.User;
            IsSignedIn = context.IsSignedIn;
            Albums = context.Albums;
        }

        /// <summary>
        /// With no token, goes straight to the dialog. With a token, the /me call runs on a
        /// thread-pool thread. If that call throws, the interactive login is queued back onto the
        /// Dispatcher thread.
        /// </summary>
        private void RestoreSessionOrSignIn()
        {
            if (string.IsNullOrEmpty(Settings.Token))
            {
                DoSignIn();
                return;
            }

            System.Threading.ThreadPool.QueueUserWorkItem(o =>
            {
                try
                {
                    RestoreSession();
                }
                catch
                {
                    Dispatcher.BeginInvoke(new Action(DoSignIn));
                }
            });

        }

        /// <summary>
        /// Any exception from the /me call propagates to the caller, so NotifyCompleted(true) is
        /// reached only when the call succeeds.
        /// </summary>
        private void RestoreSession()
        {
            FacebookApp = new FacebookClient(Settings.Token);
            User = FacebookApp.Get("/me");
            NotifyCompleted(true);
        }

        /// <summary>
        /// Ignored when there are no Settings, or while already signed in or signing in.
        /// IsSigningIn is set before any work starts, so a second call made during a sign-in
        /// returns early.
        /// </summary>
        public void SignIn(bool canShowLoginDialog)
        {
            if (Settings == null || IsSignedIn || IsSigningIn)
            {
                return;
            }

            _canShowLoginDialog = canShowLoginDialog;

            SignInError = null;

            IsSignedIn = false;
            IsSigningIn = true;

            RestoreSessionOrSignIn();
        }

        /// <summary>
        /// Logs the token out through a new session, then clears the client, albums, user and
        /// stored token. Ignored while not signed in or while a sign-in is in progress.
        /// </summary>
        public void SignOut()
        {
            if (!IsSignedIn || IsSigningIn)
            {
                return;
            }

            var session = new DesktopSession(ApiKey, _extendedPermissions);
            session.Logout(Settings.Token);
            FacebookApp = null;
            Albums = null;
            User = null;
            IsSignedIn = false;
            Settings.Token = null;
        }

        #endregion

        #region Properties

        public List<FacebookAlbum> Albums
        {
            get { return (List<FacebookAlbum>)GetValue(AlbumsProperty); }
            set { SetValue(AlbumsProperty, value); }
        }

        public FacebookClient FacebookApp { get; private set; }

        public FacebookSetting Settings { get; set; }

        public string SignInError { get; private set; }

        public object User { get; set; }

        #endregion
    }
}
