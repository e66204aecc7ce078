/*
 * Removes Facebook login cookies from the WPF application's cookie store for two Facebook login
 * URLs. It reads each URL's cookies and overwrites every named cookie with an already expired,
 * empty value. Errors reading or writing cookies are swallowed.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace Telranix.MediaExpert.Browser.Indexing
{
    public static class FacebookCookiesManager
    {
        #region Fields

        private static readonly Uri FaceBookLoginUrl1 = new Uri("https://ssl.facebook.com/desktopapp.php");
        private static readonly Uri FaceBookLoginUrl2 = new Uri("https://login.facebook.com/login.php");

        #endregion

        #region Private Methods

        /// <summary>
        /// Splits a header such as "a=1; b=2" into the names "a" and "b". Pieces with no '=' or
        /// starting with '=' are skipped.
        /// </summary>
        private static void DeleteEveryCookie(Uri url)
        {
            var allCookies = string.Empty;

            try
            {
                allCookies = Application.GetCookie(url);
            }
            catch (Win32Exception)
            {
            }

            if (string.IsNullOrEmpty(allCookies))
            {
                return;
            }

            var cookies = allCookies.Split(';');
            foreach (var cookie in cookies)
            {
                if (cookie.IndexOf('=') > 0)
                {
                    DeleteSingleCookie(cookie.Substring(0, cookie.IndexOf('=')).Trim(), url);
                }
            }
        }

        private static void DeleteSingleCookie(string name, Uri url)
        {
            try
            {
                // An expiry one day in the past makes the store drop the cookie, and "R" produces
                // the RFC 1123 date format that cookies use. The .facebook.com domain covers its
                // subdomains.
                var expires = DateTime.UtcNow - TimeSpan.FromDays(1);
                var newCookie = string.Format("{0}=; expires={1}; path=/; domain=.facebook.com", name, expires.ToString("R"));
                Application.SetCookie(url, newCookie);
            }
            catch (Win32Exception)
            {
            }
        }

        #endregion

        #region Public Methods

        public static void DeleteUserLoginCookie()
        {
            DeleteEveryCookie(FaceBookLoginUrl1);
            DeleteEveryCookie(FaceBookLoginUrl2);
        }

        #endregion
    }
}
