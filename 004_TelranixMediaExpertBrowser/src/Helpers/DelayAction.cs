using System;
using System.Windows.Threading;

namespace Telranix.MediaExpert.Browser.Helpers
{
    /// <summary>
    /// Runs an action on the dispatcher once, a fixed delay after the first Invalidate; further
    /// calls within the delay are merged into that one run.
    /// </summary>
    public class DelayAction
    {
        private readonly Action _action;
        protected readonly DispatcherTimer Timer;

        public DelayAction(Action action, Dispatcher dispatcher, int milliseconds)
        {
            _action = action;
            Timer = new DispatcherTimer(TimeSpan.FromMilliseconds(milliseconds), DispatcherPriority.Background, HandleTick, dispatcher);
            Timer.Stop();
        }

        private void HandleTick(object sender, EventArgs e)
        {
            Timer.Stop();
            _action();
        }

        /// <summary>
        /// Thread-safe: the timer is started on its dispatcher.
        /// </summary>
        public void Invalidate()
        {
            if (Timer.Dispatcher.CheckAccess())
                OnInvalidate();
            else
                Timer.Dispatcher.BeginInvoke(new Action(OnInvalidate));
        }

        protected virtual void OnInvalidate()
        {
            if (!Timer.IsEnabled)
                Timer.Start();
        }
    }

    /// <summary>
    /// Like DelayAction, but every Invalidate starts the delay again, so the action runs once the
    /// calls have stopped for the whole delay.
    /// </summary>
    public class DelayRestartAction : DelayAction
    {
        public DelayRestartAction(Action action, Dispatcher dispatcher, int milliseconds)
            : base(action, dispatcher, milliseconds)
        {
        }

        protected override void OnInvalidate()
        {
            Timer.Stop();
            Timer.Start();
        }
    }
}
