// Stand-in for the Facebook C# SDK (Graph API client and desktop sign-in dialog), which no registry
// serves. Only the members that the parts call. It never signs in: sign-in reports failure and every
// Graph call fails with FacebookApiException ("not signed in").
using System;
using System.Windows.Forms;

namespace Facebook
{
    public class FacebookApiException : Exception
    {
        public FacebookApiException(string message) : base(message) { }
    }

    public class FacebookClient
    {
        public FacebookClient(string accessToken)
        {
            AccessToken = accessToken;
        }

        public string AccessToken { get; set; }

        private static FacebookApiException NotSignedIn()
        {
            return new FacebookApiException("Not signed in: this build has no Facebook service.");
        }

        public dynamic Get(string path) { throw NotSignedIn(); }
        public dynamic Get(string path, object parameters) { throw NotSignedIn(); }
        public dynamic Post(string path, object parameters) { throw NotSignedIn(); }
    }

    public class FacebookMediaObject
    {
        private byte[] _value;

        public string FileName { get; set; }
        public string ContentType { get; set; }

        public FacebookMediaObject SetValue(byte[] value)
        {
            _value = value;
            return this;
        }
    }

    public class FacebookAuthenticationResult
    {
        public bool IsSuccess { get; set; }
        public string AccessToken { get; set; }
        public string ErrorReason { get; set; }
    }

    public class FacebookAuthenticationEventArgs : EventArgs
    {
        public FacebookAuthenticationEventArgs(FacebookAuthenticationResult result)
        {
            AuthenticationResult = result;
        }

        public FacebookAuthenticationResult AuthenticationResult { get; private set; }
    }

    /// <summary>
    /// The sign-in dialog. Login reports a failed sign-in, and the dialog closes as soon as it loads.
    /// </summary>
    public class DesktopSession : Form
    {
        public DesktopSession(string appId, string[] extendedPermissions)
        {
        }

        public event EventHandler<FacebookAuthenticationEventArgs> LoggedIn;

        public void Login()
        {
            var handler = LoggedIn;
            if (handler != null)
                handler(this, new FacebookAuthenticationEventArgs(new FacebookAuthenticationResult
                    { ErrorReason = "Sign-in is not available in this build." }));
        }

        public void Logout(string accessToken)
        {
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Close();
        }
    }
}
