/*
 * Abstract WPF settings pane for a media source that turns sign-in, network and source state into
 * login, logout and status visuals. At construction it binds network availability to
 * NetworkManager.Current. On first load it runs the derived OnLoaded hook, then binds IsSignedIn
 * and IsSigningIn once to the connection context from CreateConnectionContext. Setting Source
 * binds presence and signing-in flags from online sources. State changes go through
 * InvalidateState, which queues a single RefreshState on the dispatcher to recompute CanSignIn,
 * button visibility and status text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Telranix.MediaExpert.Browser;
using Telranix.MediaExpert.Browser.Commands;
using Telranix.MediaExpert.Browser.Controls;
using Telranix.MediaExpert.Browser.Helpers;
using Telranix.MediaExpert.Browser.Indexing;
using System.ComponentModel;
using BRAVATRO.Shell.Properties;

namespace BRAVATRO.Shell.Browser
{
    public abstract class BaseMediaSourceSettingPane : Control
    {
        #region Constructors
        protected BaseMediaSourceSettingPane()
        {
            // Default size; a derived pane or style can override it.
            Width = 560;
            Height = 400;

            // A Database is created only when none is set yet, for example by a derived field
            // initializer, which runs before this constructor.
            if (Database == null)
            {
                Database = Telranix.MediaExpert.Browser.Database.Create();
            }

            this.Bind(IsNetworkAvailableProperty, NetworkManager.Current, NetworkManager.IsNetworkAvailableProperty);

            // Loaded fires each time the control enters a visual tree. The _isLoaded guard makes
            // OnLoaded and EnsureConnectionContext run only on the first load, with OnLoaded
            // before the connection context is created.
            Loaded += (o, e) =>
                {
                    if (_isLoaded)
                    {
                        return;
                    }

                    _isLoaded = true;
                    OnLoaded();
                    EnsureConnectionContext();
                };
        }
        #endregion

        #region Properties
        /// <summary>
        /// Set on the first attempt to create a connection context, even if it returns null, so
        /// creation is never retried. It also stops source presence from being copied to
        /// SourceWrapper.
        /// </summary>
        private bool _hasConnectionContext;
        private bool _isLoaded;
        /// <summary>
        /// True while a RefreshState is queued, so many changes in one dispatcher pass cause just
        /// one refresh.
        /// </summary>
        private bool _isStateDirty;
        /// <summary>
        /// Template part names looked up in OnApplyTemplate; each part is optional.
        /// </summary>
        public const string LoginButtonPartName = "PART_LoginButton";
        public const string LoginTextBlockPartName = "PART_LoginTextBlock";

        public const string LogoutButtonPartName = "PART_LogoutButton";
        public const string MainBorderPartName = "PART_MainBorder";
        public const string StatutTextBlockPartName = "PART_StatusTextBlock";
        /// <summary>
        /// When set, Close expands the online source navigator of the main window's Browse view
        /// before raising Closed.
        /// </summary>
        protected bool _isApply;
        protected Telranix.MediaExpert.Browser.Database Database;

        protected bool HasInitialSettings;
        protected Button LoginButton;
        protected TextBlock LoginTextBlock;
        protected Button LogoutButton;
        protected bool LogoutDone;
        protected Border PartMainBorder;
        protected TextBlock StatutConnectionTextBlock;
        /// <summary>
        /// Defaults to true until the first RefreshState computes it.
        /// </summary>
        public static readonly DependencyProperty CanSignInProperty = DependencyProperty.Register("CanSignIn", typeof(bool), typeof(BaseMediaSourceSettingPane), new UIPropertyMetadata(true));
        public static readonly DependencyProperty IsEmbeddedProperty = DependencyProperty.Register("IsEmbedded", typeof(bool), typeof(BaseMediaSourceSettingPane), new UIPropertyMetadata(false));
        /// <summary>
        /// IsNetworkAvailable and IsSigningIn only invalidate state; IsSignedIn, IsSourcePresent
        /// and IsSourceSigningIn have their own handlers.
        /// </summary>
        public static readonly DependencyProperty IsNetworkAvailableProperty = DependencyProperty.Register("IsNetworkAvailable", typeof(bool), typeof(BaseMediaSourceSettingPane), new UIPropertyMetadata(InvalidateState));
        public static readonly DependencyProperty IsSigningInProperty = DependencyProperty.Register("IsSigningIn", typeof(bool), typeof(BaseMediaSourceSettingPane), new UIPropertyMetadata(InvalidateState));
        public static readonly DependencyProperty IsSignedInProperty = DependencyProperty.Register("IsSignedIn", typeof(bool), typeof(BaseMediaSourceSettingPane), new UIPropertyMetadata(HandleIsSignedInChanged));
        public static readonly DependencyProperty IsSourcePresentProperty = DependencyProperty.Register("IsSourcePresent", typeof(bool), typeof(BaseMediaSourceSettingPane), new UIPropertyMetadata(HandleIsSourcePresentChanged));
        public static readonly DependencyProperty IsSourceSigningInProperty = DependencyProperty.Register("IsSourceSigningIn", typeof(bool), typeof(BaseMediaSourceSettingPane), new UIPropertyMetadata(HandleIsSourceSigningInChanged));
        public static readonly DependencyProperty MediaSourcesServiceProperty = DependencyProperty.Register("MediaSourcesService", typeof(MediaSourcesService), typeof(BaseMediaSourceSettingPane), new UIPropertyMetadata(HandleMediaSourcesServiceChanged));
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(Telranix.MediaExpert.Browser.Source), typeof(BaseMediaSourceSettingPane), new UIPropertyMetadata(HandleSourceChanged));

        public RelayCommand ApplyCommand { get; internal set; }

        public RelayCommand CancelCommand { get; internal set; }

        public bool CanSignIn
        {
            get { return (bool)GetValue(CanSignInProperty); }
            private set { SetValue(CanSignInProperty, value); }
        }

        public bool IsEmbedded
        {
            get { return (bool)GetValue(IsEmbeddedProperty); }
            set { SetValue(IsEmbeddedProperty, value); }
        }

        public bool IsNetworkAvailable
        {
            get { return (bool)GetValue(IsNetworkAvailableProperty); }
            set { SetValue(IsNetworkAvailableProperty, value); }
        }

        /// <summary>
        /// No setter: the value only arrives through the binding made in EnsureConnectionContext.
        /// </summary>
        public bool IsSigningIn
        {
            get { return (bool)GetValue(IsSigningInProperty); }
        }

        public bool IsSignedIn
        {
            get { return (bool)GetValue(IsSignedInProperty); }
        }

        public bool IsSourcePresent
        {
            get { return (bool)GetValue(IsSourcePresentProperty); }
            set { SetValue(IsSourcePresentProperty, value); }
        }

        public bool IsSourceSigningIn
        {
            get { return (bool)GetValue(IsSourceSigningInProperty); }
            set { SetValue(IsSourceSigningInProperty, value); }
        }

        public RelayCommand LoginCommand { get; internal set; }

        public RelayCommand LogoutCommand { get; internal set; }

        public MediaSourcesService MediaSourcesService
        {
            get { return (MediaSourcesService)GetValue(MediaSourcesServiceProperty); }
            set { SetValue(MediaSourcesServiceProperty, value); }
        }

        public RelayCommand RegisterCommand { get; internal set; }

        public Telranix.MediaExpert.Browser.Source Source
        {
            get { return (Telranix.MediaExpert.Browser.Source)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public SourceWrapper SourceWrapper { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// The main window lookups are null-checked, so Closed is still raised when the window or
        /// Browse view is absent.
        /// </summary>
        protected virtual void Close()
        {
            if (_isApply)
            {
                var window = Application.Current.MainWindow as MainWindow;

                if (window != null)
                {
                    var browse = window.BrowsePlaceHolder.Content as Browse;

                    if (browse != null)
                    {
                        browse.SourceNavigatorOnline.IsExpanded = true;
                    }
                }
            }

            if (Closed != null)
            {
                Closed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Derived panes override this to supply sign-in state; returning null leaves IsSignedIn
        /// and IsSigningIn unbound at false.
        /// </summary>
        protected virtual ConnectionContext CreateConnectionContext()
        {
            return null;
        }

        private void EnsureConnectionContext()
        {
            // Creation waits while the source is signing in or the control is not loaded. It is
            // retried from the Loaded handler and from each IsSourceSigningIn change, so it runs
            // once the source finishes signing in.
            if (_hasConnectionContext || IsSourceSigningIn || !IsLoaded)
            {
                return;
            }

            // The flag is set before the call, so a null context is not requested again.
            _hasConnectionContext = true;
            var connectionContext = CreateConnectionContext();

            if (connectionContext == null)
            {
                return;
            }

            this.Bind(IsSignedInProperty, connectionContext, ConnectionContext.IsSignedInProperty);
            this.Bind(IsSigningInProperty, connectionContext, ConnectionContext.IsSigningInProperty);
        }

        protected virtual string GetStatusText()
        {
            return null;
        }

        /// <summary>
        /// Copies the signed-in state onto the wrapped media source's presence. SourceWrapper is
        /// dereferenced without a check, so it must be set before IsSignedIn changes.
        /// </summary>
        private static void HandleIsSignedInChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var control = (BaseMediaSourceSettingPane)o;
            control.SourceWrapper.MediaSource.IsPresent = (bool)e.NewValue;
            control.InvalidateState();
        }

        private static void HandleIsSourcePresentChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var control = (BaseMediaSourceSettingPane)o;

            // Source presence feeds SourceWrapper only until a connection context is created.
            // After that, HandleIsSignedInChanged sets presence.
            if (!control._hasConnectionContext && control.SourceWrapper != null)
            {
                control.SourceWrapper.MediaSource.IsPresent = (bool)e.NewValue;
            }
        }

        /// <summary>
        /// A source sign-in ending may unblock EnsureConnectionContext, so it is retried before
        /// state is refreshed.
        /// </summary>
        private static void HandleIsSourceSigningInChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var control = (BaseMediaSourceSettingPane)o;
            control.EnsureConnectionContext();
            control.InvalidateState();
        }

        private static void HandleMediaSourcesServiceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // In the designer the service change is ignored, so derived panes do no service work
            // at design time.
            if (DesignerProperties.GetIsInDesignMode(d))
            {
                return;
            }

            var control = (BaseMediaSourceSettingPane)d;
            var oldValue = (MediaSourcesService)e.OldValue;
            var newValue = (MediaSourcesService)e.NewValue;
            control.OnMediaSourcesServiceChanged(oldValue, newValue);
        }

        private static void HandleSourceChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var source = e.NewValue as Telranix.MediaExpert.Browser.Source;

            // A null source clears both flags, removing earlier bindings and returning them to
            // false.
            if (source == null)
            {
                o.ClearValue(IsSourcePresentProperty);
                o.ClearValue(IsSourceSigningInProperty);
                return;
            }

            // Only online sources are bound. An offline source leaves whatever values or bindings
            // were already on these properties.
            if (source.IsOnline)
            {
                o.Bind(IsSourcePresentProperty, source, "MediaSource.IsPresent");
                o.Bind(IsSourceSigningInProperty, source, "MediaSource.ConnectionContext.IsSigningIn");
            }

        }

        /// <summary>
        /// Example: a network change and a signed-in change in the same pass both reach here, but
        /// only the first queues RefreshState; the second returns early.
        /// </summary>
        private void InvalidateState()
        {
            if (_isStateDirty)
            {
                return;
            }

            _isStateDirty = true;
            Dispatcher.BeginInvoke(new Action(RefreshState));
        }

        private static void InvalidateState(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var control = (BaseMediaSourceSettingPane)o;
            control.InvalidateState();
        }

        /// <summary>
        /// Missing parts stay null and RefreshState skips them.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            LoginButton = GetTemplateChild(LoginButtonPartName) as Button;
            LogoutButton = GetTemplateChild(LogoutButtonPartName) as Button;
            StatutConnectionTextBlock = GetTemplateChild(StatutTextBlockPartName) as TextBlock;
            PartMainBorder = GetTemplateChild(MainBorderPartName) as Border;
            LoginTextBlock = GetTemplateChild(LoginTextBlockPartName) as TextBlock;

            // An embedded pane gets a one-unit border around its main part.
            if (PartMainBorder != null && IsEmbedded)
            {
                PartMainBorder.BorderThickness = new Thickness(1);
            }

            // Queues a refresh so newly found parts show the current state.
            InvalidateState();
        }

        protected virtual void OnLoaded()
        {

        }

        protected virtual void OnMediaSourcesServiceChanged(MediaSourcesService oldValue, MediaSourcesService newValue)
        {

        }

        /// <summary>
        /// Example: not signing in, source not signing in, not signed in, network up gives
        /// isWorking false, showLogin true and CanSignIn true. Login is shown and enabled, logout
        /// is hidden, and the status comes from GetStatusText. Once signed in, showLogin and
        /// CanSignIn are false and logout is shown.
        /// </summary>
        private void RefreshState()
        {
            var isWorking = IsSigningIn || IsSourceSigningIn;
            // While any sign-in is in progress, the login button stays shown, disabled, in place
            // of logout.
            var showLogin = isWorking || !IsSignedIn;
            CanSignIn = !isWorking && !IsSignedIn && IsNetworkAvailable;

            if (LoginButton != null)
            {
                LoginButton.IsEnabled = CanSignIn;
                // Hidden rather than collapsed, so the template layout keeps its space.
                LoginButton.Visibility = showLogin ? Visibility.Visible : Visibility.Hidden;
            }

            if (StatutConnectionTextBlock != null)
            {
                // Status priority: authenticating while working, then the derived status text when
                // signed in or online, otherwise the no-network message.
                StatutConnectionTextBlock.Text = isWorking ? BRAVATRO.Shell.Properties.Resources.Authenticating : ((IsSignedIn || IsNetworkAvailable) ? GetStatusText() : BRAVATRO.Shell.Properties.Resources.NoNetworkDetected);
            }

            if (LogoutButton != null)
            {
                LogoutButton.Visibility = showLogin ? Visibility.Hidden : Visibility.Visible;
                LogoutButton.IsEnabled = !isWorking;
            }

            if (LoginTextBlock != null)
            {
                LoginTextBlock.Text = isWorking ? BRAVATRO.Shell.Properties.Resources.Processing : BRAVATRO.Shell.Properties.Resources.SignIn;
            }

            // Cleared only after the refresh, so later changes can queue the next refresh.
            _isStateDirty = false;
        }
        #endregion
        #region Events
        /// <summary>
        /// Raised by Close after any navigator expansion.
        /// </summary>
        public event EventHandler Closed;
        #endregion
    }
}
