/*
 * Indexes the photos of a Facebook account as an online media source. Starting loads this source's
 * FacebookSetting into a FacebookContext and signs in, and sign-in success marks the source
 * present and starts the monitoring timer with a zero interval. Each tick takes the interval from
 * the settings and, when online, creates a FacebookScanner and stops the timer. The scan's
 * completion callback disposes the scanner on the dispatcher and restarts the timer while the
 * source is started, so scans run one at a time, spaced by the configured interval.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Threading;
using Facebook;
using Telranix.MediaExpert.Browser.Helpers;

namespace Telranix.MediaExpert.Browser.Indexing
{
    /// <summary>
    /// A MediaSource for the photos of a Facebook account, rescanned on a timer while signed in.
    /// </summary>
    public sealed class FacebookMediaSource : BaseOnlineMediaSource
    {
        private FacebookContext _connectionContext;
        private readonly DispatcherTimer _monitoringTimer;
        private FacebookScanner _scanner;

        public FacebookMediaSource(Source source)
            : base(source, CreateInspectors())
        {
            // The timer is only created here. It first starts after sign-in, and at
            // ApplicationIdle priority its ticks run only when the dispatcher is otherwise idle.
            _monitoringTimer = new DispatcherTimer(DispatcherPriority.ApplicationIdle);
            _monitoringTimer.Tick += HandleMonitoringTimerTick;
        }

        private static MediaInspector[] CreateInspectors()
        {
            // One inspector is created per processor.
            var inspectors = new MediaInspector[Environment.ProcessorCount];
            for (int i = 0; i < inspectors.Length; i++)
                inspectors[i] = new FacebookMediaInspector();
            return inspectors;
        }

        /// <summary>
        /// The file name a photo is shown under: its id with a .jpg extension.
        /// </summary>
        internal static string GetPhotoName(dynamic photo)
        {
            return (string)photo.id + ".jpg";
        }

        internal Connection GetConnection()
        {
            FacebookContext context = ConnectionContext;
            // Without a context, the default Connection has a null Api and IsReady false.
            return context != null ? new Connection(context.IsSignedIn, context.FacebookApp) : new Connection();
        }

        internal Media CreateNewMedia(string uri)
        {
            return new Media(Database.GetNextMediaId(), this, uri);
        }

        private void CreateScanner()
        {
            // This guard keeps at most one scanner and stops scans from starting after a stop. The
            // timer is halted so that no tick arrives while the scan runs.
            if (_scanner != null || !IsStarted) return;
            _monitoringTimer.Stop();
            _scanner = new FacebookScanner(this, HandleScanCompleted);
        }

        private void DisposeScanner()
        {
            if (_scanner == null) return;
            _scanner.Dispose();
            _scanner = null;
        }

        private void HandleContextSignInCompleted(object sender, EventArgs e)
        {
            // Calls that arrive off the dispatcher thread are re-posted to it, and the original
            // sender and arguments are dropped.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(() => HandleContextSignInCompleted(null, EventArgs.Empty)));
                return;
            }
            FacebookContext context = ConnectionContext;
            // A missing context or a failed sign-in only clears IsPresent and leaves the timer
            // alone.
            if (context == null || !context.IsSignedIn)
            {
                IsPresent = false;
                return;
            }
            IsPresent = true;
            // A zero interval makes the first tick come as soon as the dispatcher is idle, and
            // that tick then sets the real interval.
            _monitoringTimer.Interval = TimeSpan.Zero;
            _monitoringTimer.Start();
        }

        private void HandleMonitoringTimerTick(object sender, EventArgs e)
        {
            FacebookContext context = ConnectionContext;
            // Settings.Timer is in minutes, so 30 makes later ticks 30 minutes apart. Without
            // settings, the previous interval stays in place.
            if (context != null && context.Settings != null)
                _monitoringTimer.Interval = TimeSpan.FromMinutes(context.Settings.Timer);
            // An offline tick skips the scan but leaves the timer running, so the check repeats
            // after the next interval.
            if (NetworkManager.Current.CheckInternetConnection())
                CreateScanner();
        }

        private void HandleScanCompleted()
        {
            // The completion is posted to the dispatcher, so disposing the scanner and restarting
            // the timer happen on the thread that owns the timer.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                DisposeScanner();
                if (IsStarted) _monitoringTimer.Start();
            }));
        }

        protected override void OnIsPresentChanged()
        {
            base.OnIsPresentChanged();
            // The scanner is dropped once the source is absent or stopped. The timer is not
            // stopped here.
            if (!IsPresent || !IsStarted) DisposeScanner();
        }

        protected override void OnLocateMedia(ElementInstance instance)
        {
            // The media Uri is appended to the source's Uri, and Process.Start hands the result to
            // the shell.
            Process.Start(Source.Uri + instance.Media.Uri);
        }

        protected override Media OnSaveAs(string filename)
        {
            return new Media(Database.GetNextMediaId(), this, null)
            {
                Filepath = new[] { Path.GetDirectoryName(filename) },
                Filename = Path.GetFileName(filename)
            };
        }

        protected override void OnStarted()
        {
            base.OnStarted();
            if (ConnectionContext == null)
            {
                // If this source has no setting, the start ends with no context, so no sign-in
                // takes place and the timer does not start.
                FacebookSetting setting = Database.FacebookSettings.FirstOrDefault(fs => fs.SourceId == Source.Id);
                if (setting == null) return;
                ConnectionContext = new FacebookContext(setting);
            }
            // An existing signed-in context is handled at once. Otherwise SignIn(false) is called,
            // and the SignInCompleted handler hooked by the ConnectionContext setter continues
            // from there.
            if (ConnectionContext.IsSignedIn)
                HandleContextSignInCompleted(null, null);
            else
                ConnectionContext.SignIn(false);
        }

        protected override void OnStopped()
        {
            base.OnStopped();
            // The timer is stopped before the scanner is disposed, so no new scanner is created in
            // between.
            _monitoringTimer.Stop();
            DisposeScanner();
        }

        protected override void UpdateIsPresent()
        {
            IsPresent = NetworkManager.IsNetworkAvailable && IsStarted && GetConnection().IsReady;
        }

        public override bool CanLocate { get { return true; } }

        public override bool CanUpload { get { return true; } }

        public FacebookContext ConnectionContext
        {
            get { return _connectionContext; }
            set
            {
                // Setting the same context again returns early, so the handler is not added twice.
                // A replaced context is unhooked before the new one is hooked, so only the current
                // context can reach this source.
                if (value == _connectionContext) return;
                if (_connectionContext != null) _connectionContext.SignInCompleted -= HandleContextSignInCompleted;
                _connectionContext = value;
                if (value != null) value.SignInCompleted += HandleContextSignInCompleted;
            }
        }

        internal struct Connection
        {
            public readonly FacebookClient Api;
            public readonly bool IsReady;

            public Connection(bool isReady, FacebookClient api)
            {
                Api = api;
                // IsReady needs both a signed-in state and a non-null client.
                IsReady = isReady && api != null;
            }
        }
    }
}
