/*
 * Manages a Flickr connection for one FlickrSetting. It builds a login address from a frob, then
 * signs in on a thread-pool thread, either by checking a stored token or by trading the frob for a
 * new one, and then loads the user's photosets as FlickrAlbum entries. The frob, the client's
 * AuthToken and Settings.Token are kept in step, and SignOut or a failed sign-in clears them
 * together. Albums, a dependency property, is filled on the dispatcher thread, and the final
 * result goes through the base class's NotifyCompleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using FlickrNet;
using Telranix.MediaExpert.Browser.Indexing;

using Photoset = FlickrNet.Photoset;

namespace Telranix.MediaExpert.Browser
{
    public sealed class FlickrContext : ConnectionContext
    {
        #region Fields

        public static readonly DependencyProperty AlbumsProperty =
            DependencyProperty.Register("Albums", typeof (List<FlickrAlbum>), typeof (FlickrContext),
                                        new UIPropertyMetadata());

        private const string Apikey = "YOUR_FLICKR_API_KEY";
        private const string SharedSecret = "YOUR_FLICKR_SHARED_SECRET";

        /// <summary>
        /// Obtained once from Flickr and reused by GetLoginUri and DoSignIn until SignOut clears
        /// it, so the address the user opens and the token request refer to the same frob.
        /// </summary>
        private string _frob;

        #endregion

        public FlickrContext(FlickrSetting settings)
        {
            Settings = settings;
            FlickrApi = new Flickr(Apikey, SharedSecret);
            // CacheDisabled is static, so this turns off FlickrNet's response cache for every
            // Flickr instance, not just this one.
            Flickr.CacheDisabled = true;
        }

        /// <summary>
        /// Reuses a cached frob if there is one. A stored token is checked again; otherwise a token
        /// is requested for the frob. A result with no token is reported as a failed sign-in.
        /// </summary>
        private void DoSignIn()
        {
            IsSigningIn = true;
            ThreadPool.QueueUserWorkItem(
                o =>
                    {
                        bool isFailed = false;
                        try
                        {
                            if (string.IsNullOrEmpty(_frob))
                            {
                                _frob = FlickrApi.AuthGetFrob();
                            }

                            string token = Settings.Token;
                            // A stored token is only verified. Without one, the frob is exchanged
                            // for a token, which works once the user has approved it at the
                            // address from GetLoginUri.
                            Authentication = string.IsNullOrEmpty(token)
                                                 ? FlickrApi.AuthGetToken(_frob)
                                                 : FlickrApi.AuthCheckToken(token);
                            if (Authentication != null && !string.IsNullOrEmpty(Authentication.Token))
                            {
                                FlickrApi.AuthToken = Authentication.Token;
                                Settings.Token = FlickrApi.AuthToken;
                                User = Authentication.User;

                                // Albums is a dependency property, so GetAlbums must run on the
                                // dispatcher thread. Invoke blocks this worker until the list is
                                // loaded, so albums exist before sign-in is reported as complete.
                                Dispatcher.Invoke(DispatcherPriority.Normal, (Action) GetAlbums);
                                NotifyCompleted(true);
                            }
                            else
                            {
                                isFailed = true;
                            }
                        }
                        catch (FlickrException exception)
                        {
                            SignInError = exception.Message;
                            isFailed = true;
                        }
                        catch (WebException exception)
                        {
                            SignInError = exception.Message;
                            isFailed = true;
                        }
                        if (!isFailed)
                        {
                            return;
                        }

                        // Flickr and web errors, and a result with no token, reach this point. They clear the user and the
                        // stored token so the next sign-in starts over.
                        User = null;
                        Settings.Token = null;
                        NotifyCompleted(false);
                    });
        }

        /// <summary>
        /// A parameterless wrapper, so the method group can be cast to Action for
        /// Dispatcher.Invoke; the overload with an optional parameter cannot be.
        /// </summary>
        private void GetAlbums()
        {
            GetAlbums(false);
        }

        #region Public members

        /// <summary>
        /// Loads at most once: an existing Albums list is returned untouched unless forceRefresh
        /// clears it first. Settings.Folders holds comma-separated photoset ids. With "11,22", the
        /// set whose id is "22" is checked and the others are not; with null Folders, none are
        /// checked. A Flickr or network error ends the loop and leaves Albums holding the sets
        /// added so far.
        /// </summary>
        public void GetAlbums(bool forceRefresh = false)
        {
            try
            {
                if (forceRefresh)
                {
                    Albums = null;
                }

                if (Albums == null)
                {
                    Albums = new List<FlickrAlbum>();
                }
                else return;

                List<string> folders = Settings.Folders != null
                                           ? Settings.Folders.Split(new[] { ',' })
                                                         .ToList()
                                           : null;

                PhotosetCollection sets = FlickrApi.PhotosetsGetList();
                foreach (Photoset foldSet in sets)
                {
                    string id = foldSet.PhotosetId;
                    var album = new FlickrAlbum
                        {
                            Id = id,
                            Name = foldSet.Title,
                            IsChecked = folders != null && folders.Contains(id)
                        };
                    Albums.Add(album);
                }
            }
            catch (FlickrException)
            {
            }
            catch (WebException)
            {
            }
        }

        public Uri GetLoginUri()
        {
            if (FlickrApi == null)
            {
                return null;
            }
            if (string.IsNullOrEmpty(_frob))
            {
                _frob = FlickrApi.AuthGetFrob();
            }
            string uri = FlickrApi.AuthCalcUrl(_frob, AuthLevel.Delete);
            return new Uri(uri);
        }

        /// <summary>
        /// Copies another context's sign-in state and albums into this one. Albums then refers to
        /// the same list object. The token is written into this context's client and Settings, or
        /// cleared when the other context has no Authentication.
        /// </summary>
        public void LoadFrom(FlickrContext context)
        {
            _frob = context._frob;
            Authentication = context.Authentication;
            string token = Authentication == null ? null : Authentication.Token;
            FlickrApi.AuthToken = token;
            Settings.Token = token;
            IsSignedIn = context.IsSignedIn;
            User = context.User;
            Albums = context.Albums;
        }

        public void SignIn()
        {
            // Ignored while already signed in or while an attempt is running, so only one sign-in
            // runs at a time.
            if (Settings == null || IsSignedIn || IsSigningIn)
            {
                return;
            }

            SignInError = null;
            DoSignIn();
        }

        public void SignOut()
        {
            // Clears the frob along with the token, so the next sign-in needs a fresh login
            // address. No SignInCompleted event is raised here.
            if (Settings == null || !IsSignedIn || IsSigningIn)
            {
                return;
            }

            Authentication = null;
            FlickrApi.AuthToken = null;
            _frob = null;
            Albums = null;
            User = null;
            Settings.Token = null;
            IsSignedIn = false;
        }

        #endregion

        #region Properties

        public List<FlickrAlbum> Albums
        {
            get { return (List<FlickrAlbum>) GetValue(AlbumsProperty); }
            set { SetValue(AlbumsProperty, value); }
        }

        public Auth Authentication { get; set; }

        public Flickr FlickrApi { get; private set; }

        public FlickrSetting Settings { get; set; }

        public string SignInError { get; private set; }

        public FoundUser User { get; set; }

        #endregion
    }
}
