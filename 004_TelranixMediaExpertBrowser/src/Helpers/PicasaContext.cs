/*
 * Signs in to a Picasa account through the Google GData client and lists its albums. SignIn checks
 * the current state and queues DoSignIn on the thread pool. DoSignIn sets the credentials,
 * requests an authentication token, records any localized failure in SignInError and then calls
 * NotifyCompleted. GetAlbums queries the user's album feed into the Albums dependency property and
 * marks albums whose ids appear in the comma-separated Settings.Folders. LoadFrom copies the
 * sign-in state, credentials and albums from another context, so the copy does not have to sign in
 * again.
 */
using System;
using System.Linq;
using System.Windows;
using System.Net;
using System.Collections.Generic;
using System.Threading;
using Google.GData.Client;
using Google.GData.Extensions;
using Google.GData.Photos;
using Telranix.MediaExpert.Browser.Properties;
using Telranix.MediaExpert.Browser.Indexing;


namespace Telranix.MediaExpert.Browser.Helpers
{
    public sealed class PicasaContext : ConnectionContext
    {
        public static readonly DependencyProperty AlbumsProperty =
            DependencyProperty.Register("Albums", typeof (List<PicasaAlbum>), typeof (PicasaContext), new UIPropertyMetadata());    

        public List<PicasaAlbum> Albums
        {
            get { return (List<PicasaAlbum>)GetValue(AlbumsProperty); }
            set { SetValue(AlbumsProperty, value); }
        }

        public PicasaService PicasaApi { get; private set; }

        public PicasaSetting Settings { get; set; }

        public string SignInError { get; private set; }      

        public PicasaContext(PicasaSetting settings)
        {
            Settings = settings;
            PicasaApi = new PicasaService("PhotoExplosion.Browser");
        }

        private void DoSignIn()
        {
            bool isSignedIn = false;
            try
            {
                PicasaApi.setUserCredentials(Settings.Username, Settings.Password);

                // A null or empty token leaves isSignedIn false without setting SignInError, so
                // the caller sees a failed sign-in with no message.
                string token = PicasaApi.QueryAuthenticationToken();
                if (!string.IsNullOrEmpty(token))
                {
                    PicasaApi.SetAuthenticationToken(token);
                    isSignedIn = true;
                }
            }
            catch (InvalidCredentialsException)
            {
                SignInError = Resources.InvalidUsernameOrPassword; 
            }
            catch (NotVerifiedException)
            {
                SignInError = Resources.UserAccountNotVerified; 
            }
            catch (AccountDeletedException)
            {
                SignInError = Resources.AccountCredentialsDeleted; 
            }
            catch (AccountDisabledException)
            {
                SignInError = Resources.AccountCredentialsDisabled; 
            }
            catch (CaptchaRequiredException)
            {
                SignInError = Resources.TooMuchLoginRequestRetryIn5Minutes; 
            }
            catch (Exception ex)
            {
                SignInError = ex.Message;
            }
            // Reached after success and after every caught exception, so each DoSignIn run reports
            // completion once.
            NotifyCompleted(isSignedIn);
        }

        public void GetAlbums(bool forceRefresh = false)
        {
            try
            {
                // Albums works as a cache: a non-null list makes the method return at once, and
                // forceRefresh clears it first. The empty list is assigned before the query runs,
                // so if the query throws, the list stays as filled so far and later calls won't
                // query again unless forced.
                if (forceRefresh)
                {
                    Albums = null;
                }

                if (Albums == null)
                {
                    Albums = new List<PicasaAlbum>();
                }
                else
                {
                    return;
                }

                // Example: Folders "123,456" yields ["123","456"]; ids are compared exactly, so a
                // space after a comma prevents a match.
                var albumFeedFilter = Settings.Folders != null ? Settings.Folders.Split(',').ToList() : null;

                var albumQuery = new AlbumQuery(PicasaQuery.CreatePicasaUri(PicasaApi.Credentials.Username));
                var albumFeed = PicasaApi.Query(albumQuery);
                foreach (AtomEntry entry in albumFeed.Entries)
                {
                    var picasaEntry = (PicasaEntry)entry;
                    string title = picasaEntry.Title.Text;
                    // The album id is the last path segment of the entry's Id URI, e.g. a URI
                    // ending in /albumid/987 gives 987.
                    string[] segments = (entry.Id.Uri.ToString().Split('/'));
                    string albumId = segments.LastOrDefault();

                    var albumAccessor = new AlbumAccessor(picasaEntry);

                    string access = albumAccessor.Access;
                    string userid = PicasaHelper.GetUserId(PicasaApi);

                    // Entries whose feed URI doesn't contain the current user's id are skipped;
                    // kept albums are named as their title followed by the access value in
                    // parentheses.
                    if (entry.FeedUri.Contains(userid))
                    {
                        var album = new PicasaAlbum
                        {
                            Id = albumId, 
                            Name = title + " (" + access + ")", 
                            IsChecked = albumFeedFilter != null && albumFeedFilter.Contains(albumId)
                        };

                        Albums.Add(album);
                    }
                }
            }
            catch (LoggedException)
            {
            }
            catch (WebException)
            {
            }
        }

        public void LoadFrom(PicasaContext context)
        {
            IsSignedIn = context.IsSignedIn;

            PicasaApi.Credentials = context.PicasaApi.Credentials;

            Albums = context.Albums;
        }

        public void SignIn()
        {
            // Ignored while a sign-in is already done or in progress, so DoSignIn is never queued
            // twice at once.
            if (Settings == null || IsSignedIn || IsSigningIn)
            {
                return;
            }

            SignInError = null;
            IsSigningIn = true;

            ThreadPool.QueueUserWorkItem(o => DoSignIn());
        }

        public void SignOut()
        {
            if (Settings == null || !IsSignedIn || IsSigningIn)
            {
                return;
            }

            // Only the stored username and password and the signed-in flag are reset here.
            Settings.Username = null;
            Settings.Password = null;
            IsSignedIn = false;
        }
    }
}
