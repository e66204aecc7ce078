/*
 * Runs a callback once after a fixed delay, however often it is invalidated in that time, and can
 * hand the run to a Dispatcher. The first Invalidate sets a dirty flag and arms a one-shot timer,
 * and later calls are ignored while the flag is set, so the delay is not restarted. When the timer
 * fires, it clears the flag and then runs or queues the callback. Dispose stops any further
 * scheduling.
 */
namespace Telranix.MediaExpert.Editor.Helpers
{
    using System;
    using System.Threading;
    using System.Windows.Threading;

    /// <summary>
    /// A delay action implementation largely inspired by jquery's debounce method.
    /// </summary>
    public sealed class DelayAction : IDisposable
    {
        #region Fields

        /// <summary>
        /// The callback.
        /// </summary>
        private readonly Action _callback;

        /// <summary>
        /// The delay.
        /// </summary>
        private readonly int _delay;

        /// <summary>
        /// The dirty flag.
        /// </summary>
        private int _dirty;

        /// <summary>
        /// The dispatcher.
        /// </summary>
        private readonly Dispatcher _dispatcher;

        /// <summary>
        /// The dispose flag.
        /// </summary>
        private bool _isDisposed;

        /// <summary>
        /// The timer.
        /// </summary>
        private readonly Timer _timer;

        #endregion

        public DelayAction(Action callback, Dispatcher dispatcher, int delay = 250)
        {
            _callback = callback;
            _delay = delay;
            _dispatcher = dispatcher;
            // The timer is created without a due time, so it never fires until Invalidate sets
            // one.
            _timer = new Timer(HandleTimerCallback);
        }

        #region Public Methods

        public void Dispose()
        {
            _isDisposed = true;
            _timer.Dispose();
        }

        #endregion Public Methods

        #region Private Methods

        private void HandleTimerCallback(object state)
        {
            // The flag is cleared before the callback runs, so an Invalidate that arrives during
            // the callback schedules another run instead of being lost.
            Thread.VolatileWrite(ref _dirty, 0);

            if (_isDisposed)
            {
                return;
            }

            Action wrapCallback = () =>
                                  {
                                      // This is checked again because Dispose can happen after the
                                      // action is queued but before the dispatcher runs it.
                                      if (_isDisposed)
                                      {
                                          return;
                                      }

                                      _callback();
                                  };

            if (_dispatcher != null)
            {
                _dispatcher.BeginInvoke(DispatcherPriority.Normal, wrapCallback);
            }
            else
            {
                _callback();
            }
        }

        #endregion Private Methods

        #region Public Methods

        /// <summary>
        /// Invalidate (delay) the action
        /// </summary>
        public void Invalidate()
        {
            // Example: three calls within 250 ms. The first swaps 0 to 1 and arms the timer, and
            // the other two see 1 and return, so the callback runs once.
            if (_isDisposed || Interlocked.Exchange(ref _dirty, 1) != 0)
            {
                return;
            }

            try
            {
                // The Infinite period makes each arming fire once. The catch covers a Dispose that
                // runs between the check above and this call.
                _timer.Change(_delay, Timeout.Infinite);
            }
            catch (ObjectDisposedException)
            {
            }
        }

        #endregion Public Methods
    }
}
