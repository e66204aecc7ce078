/*
 * Holds the sign-in state of a connection as two WPF dependency properties. Derived classes report
 * the result through NotifyCompleted, which moves it onto the object's dispatcher thread, sets
 * IsSignedIn, clears IsSigningIn and raises SignInCompleted.
 */
using System;
using System.Windows;

namespace Telranix.MediaExpert.Browser
{
    public abstract class ConnectionContext : DependencyObject
    {
        public static readonly DependencyProperty IsSignedInProperty =
            DependencyProperty.Register("IsSignedIn", typeof (bool), typeof (ConnectionContext),
                                        new UIPropertyMetadata(HandleIsSignedChanged));

        public static readonly DependencyProperty IsSigningInProperty =
            DependencyProperty.Register("IsSigningIn", typeof (bool), typeof (ConnectionContext), new UIPropertyMetadata());

        private bool _isSignedIn;

        /// <summary>
        /// Can be called from any thread. A call made off the dispatcher thread reposts itself with
        /// BeginInvoke and returns at once, so the state changes later. Calls made while
        /// IsSigningIn is false are dropped, so a second report for the same attempt has no effect.
        /// </summary>
        protected void NotifyCompleted(bool isSignedIn)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke((Action) (() => NotifyCompleted(isSignedIn)));
                return;
            }
            if (!IsSigningIn)
            {
                return;
            }
            IsSignedIn = isSignedIn;
            IsSigningIn = false;

            OnSignInCompleted();
        }

        protected virtual void OnSignInCompleted()
        {
            if (SignInCompleted != null)
            {
                SignInCompleted(this, EventArgs.Empty);
            }
        }

        #region Dependency Properties

        /// <summary>
        /// The getter reads _isSignedIn rather than calling GetValue, so it skips
        /// DependencyObject's thread check. HandleIsSignedChanged copies each new property value
        /// into that field.
        /// </summary>
        public bool IsSignedIn
        {
            get { return _isSignedIn; }
            set { SetValue(IsSignedInProperty, value); }
        }

        private static void HandleIsSignedChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var context = (ConnectionContext) o;
            context._isSignedIn = (bool) e.NewValue;
        }

        public bool IsSigningIn
        {
            get { return (bool) GetValue(IsSigningInProperty); }
            set { SetValue(IsSigningInProperty, value); }
        }

        #endregion

        #region Events & Callers

        public event EventHandler SignInCompleted;

        #endregion
    }
}
