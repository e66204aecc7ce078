/*
 * Pairs the framework's cancellation source and token with a manual-reset event, so that a
 * canceller can block until the cancelled work confirms it has stopped. Each token holds a
 * reference back to its source. Work calls NotifyCompleted to set the source's event, and
 * CancelSync requests cancellation and then waits on that event.
 */
using System.Threading;

namespace Telranix.MediaExpert.Browser.Caching
{
    public struct CancellationToken
    {
        public static readonly CancellationToken None;

        private readonly System.Threading.CancellationToken _token;
        private readonly CancellationTokenSource _tokenSource;

        internal CancellationToken(CancellationTokenSource tokenSource, System.Threading.CancellationToken token)
        {
            _tokenSource = tokenSource;
            _token = token;
        }

        static CancellationToken()
        {
            // The default value has a null source and a default framework token, so
            // NotifyCompleted does nothing and CanBeCanceled is false.
            None = default(CancellationToken);
        }

        public void NotifyCompleted()
        {
            if (_tokenSource != null)
            {
                // This is a manual-reset event and nothing resets it, so once set, later
                // CancelSync calls return at once.
                _tokenSource.CancelConfirmWaitHandle.Set();
            }
        }

        public System.Threading.CancellationTokenRegistration Register(System.Action callback)
        {
            return _token.Register(callback);
        }

        public bool CanBeCanceled { get {return _token.CanBeCanceled; } }
        public bool IsCancellationRequested { get { return _token.IsCancellationRequested; } }
    }

    public class CancellationTokenSource : System.IDisposable
    {
        internal ManualResetEvent CancelConfirmWaitHandle { get; private set; }

        private readonly System.Threading.CancellationTokenSource _tokenSource;

        public CancellationTokenSource()
        {
            _tokenSource = new System.Threading.CancellationTokenSource();
            CancelConfirmWaitHandle = new ManualResetEvent(false);
        }

        public void Cancel()
        {
            _tokenSource.Cancel();
        }

        public void CancelSync()
        {
            _tokenSource.Cancel();
            // Returns only after some token holder calls NotifyCompleted, and there is no timeout.
            CancelConfirmWaitHandle.WaitOne();
        }

        public void Dispose()
        {
            CancelConfirmWaitHandle.Dispose();
            _tokenSource.Dispose();
        }

        /// <summary>
        /// Each read builds a new wrapper, but every wrapper shares this source and its event.
        /// </summary>
        public CancellationToken Token { get { return new CancellationToken(this, _tokenSource.Token);} }
    }
}
