/*
 * Invokes the trigger's actions for a single click only, and delays the decision by the system
 * double-click time. A left press starts a DispatcherTimer. The click fires at whichever comes
 * last, the release or the tick, and a second press before the tick stops the timer so the pair
 * never fires. The two flags record which of the release and the tick has already happened.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Threading;

namespace Telranix.MediaExpert.Browser.Behaviors
{
    /// <summary>
    /// Trigger that fires on a discrete mouse click.
    /// </summary>
    /// <remarks>
    /// A discrete click is defined as a single mouse down/up sequence within the double click time before doing a mouse up.
    /// </remarks>
    public class ClickTrigger : TriggerBase<FrameworkElement>
    {
        #region Fields

        private bool _haveMouseUp;
        private bool _haveTimeElapsed;
        private DispatcherTimer _timer;

        #endregion Fields

        #region Methods

        private void HandleMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _haveMouseUp = false;
            _haveTimeElapsed = false;
            // A press while the timer is still running, or one the system counts as a double
            // click, cancels the pending click. No new timer is created, so the following release
            // only sets _haveMouseUp.
            if (_timer != null || e.ClickCount > 1)
            {
                StopTimer();
            }
            else
            {
                // This constructor starts the timer at once. With a double-click time of 500 ms, a
                // press released after 100 ms fires at the 500 ms tick, and a press held for 800
                // ms fires on its release.
                _timer = new DispatcherTimer(TimeSpan.FromMilliseconds(System.Windows.Forms.SystemInformation.DoubleClickTime), DispatcherPriority.Input, HandleTimerTick, Dispatcher);
            }
        }

        private void HandleMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_haveTimeElapsed)
            {
                InvokeActions(null);
            }
            else
            {
                _haveMouseUp = true;
            }
        }

        private void HandleTimerTick(object sender, EventArgs e)
        {
            StopTimer();
            if (_haveMouseUp)
            {
                InvokeActions(null);
            }
            else
            {
                _haveTimeElapsed = true;
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.MouseLeftButtonDown += HandleMouseLeftButtonDown;
            AssociatedObject.MouseLeftButtonUp += HandleMouseLeftButtonUp;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.MouseLeftButtonDown -= HandleMouseLeftButtonDown;
            AssociatedObject.MouseLeftButtonUp -= HandleMouseLeftButtonUp;
            // Stopping the timer here keeps a pending tick from invoking actions after detaching.
            StopTimer();
            _haveMouseUp = false;
            _haveTimeElapsed = false;
        }

        private void StopTimer()
        {
            if (_timer != null)
            {
                _timer.Stop();
                _timer = null;
            }
        }

        #endregion Methods
    }
}
