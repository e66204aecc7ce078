/*
 * Hosts the Flickr sign-in page in an embedded browser as a modal dialog whose DialogResult tells
 * the caller whether sign-in finished. When the window loads it asks the shared FlickrContext for
 * the login address, and a connection error shows a message and closes the window. Navigation
 * waits on two chained dispatcher timers, 0.6 s and then 0.5 s, both on the UI thread. The
 * Navigated handler ends the dialog once the browser reaches a known page, and the Apply and
 * Cancel commands, bound through DataContext, end it by hand.
 */
namespace BRAVATRO.Shell.Browser {
    using System;
    using System.Net;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Navigation;
    using System.Windows.Threading;

    using Telranix.MediaExpert.Browser;
    using Telranix.MediaExpert.Browser.Commands;
    using Telranix.MediaExpert.Browser.Indexing;

    public partial class FlickrLoginBrowserWindow {
        private readonly FlickrContext _flickrContext;
        private DispatcherTimer _loadTimer;
        private Uri _uri;

        public FlickrLoginBrowserWindow(FlickrContext flickrContext) {
            InitializeComponent();
            ApplyCommand = new RelayCommand(HandleApplyCommand);
            CancelCommand = new RelayCommand(HandleCancelCommand);
            _flickrContext = flickrContext;
            // Every completed navigation is checked, so the dialog can end on its own without the
            // user pressing Apply.
            WebBrowser.Navigated += HandleNavigated;
            Loaded += HandleLoaded;
            DataContext = this;
        }

        private void HandleApplyCommand(object obj) {
            // Apply reports success only if a login address was obtained; without one the result
            // is false.
            DialogResult = _uri != null;
        }

        private void HandleCancelCommand(object obj) {
            DialogResult = false;
        }

        private void HandleLoaded(object sender, RoutedEventArgs e) {
            try {
                _uri = _flickrContext.GetLoginUri();
            } catch (WebException) {
                MessageDialog.Show(Properties.Resources.UnableToConnectToFlickr,
                    Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Error)
                    ;
                Close();
            } catch (FlickrNet.FlickrWebException) {
                MessageDialog.Show(Properties.Resources.UnableToConnectToFlickr,
                    Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Error)
                    ;
                Close();
            }
            _loadTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(.6) };
            _loadTimer.Tick += HandleLoadTimerTick;
            _loadTimer.Start();
        }

        private void HandleLoadTimerTick(object sender, EventArgs e) {
            ((DispatcherTimer)sender).Stop();

            TryOnlineSourceLogin();
        }

        private void HandleNavigated(object sender, NavigationEventArgs e) {
            // Reaching the authorization page counts as a finished sign-in, while reaching the
            // site's home page ends the dialog with false.
            if (e.Uri.ToString() == "http://www.flickr.com/services/auth/") {
                DialogResult = true;
            }

            if (e.Uri.ToString() == "http://www.flickr.com/") {
                DialogResult = false;
            }
        }

        private void TryLoadLoginPage(object sender, EventArgs e) {
            ((DispatcherTimer)sender).Stop();
            if (_uri != null) {
                WebBrowser.Navigate(_uri);
            }
        }

        private void TryOnlineSourceLogin() {
            if (!Dispatcher.CheckAccess()) {
                // When called off the UI thread it re-enters itself through the dispatcher,
                // because a DispatcherTimer ticks on the thread that created it.
                Dispatcher.Invoke(DispatcherPriority.Normal, new Action(TryOnlineSourceLogin), _uri);
                return;
            }
            var delay = new DispatcherTimer {
                Interval = TimeSpan.FromMilliseconds(500)
            };
            delay.Tick += TryLoadLoginPage;
            delay.Start();
        }

        public ICommand ApplyCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }
    }
}
