/*
 * Debounces text input. The text of an AutoCompleteBox, TextBox or ComboBox is bound one-way into
 * a private dependency property, and each change restarts a DispatcherTimer. When the timer
 * finally ticks, the actions run once with the latest text as their parameter. _shouldIgnoreChange
 * mutes the change callback while the binding is set up and torn down, so attaching or detaching
 * does not schedule a run.
 */
namespace Telranix.MediaExpert.Browser.Behaviors
{
    using Telranix.MediaExpert.Browser.Controls.WpfTK;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Interactivity;
    using System.Windows.Threading;

    public class TextChangedTrigger : TriggerBase<Control>
    {
        private bool _shouldIgnoreChange;
        private readonly DispatcherTimer _timer;
        /// <summary>
        /// Default delay is 500 ms; HandleDelayChanged pushes later values into the timer.
        /// </summary>
        public static readonly DependencyProperty DelayProperty = DependencyProperty.Register("Delay", typeof(TimeSpan), typeof(TextChangedTrigger), new UIPropertyMetadata(TimeSpan.FromMilliseconds(500.0), new PropertyChangedCallback(TextChangedTrigger.HandleDelayChanged)));
        private static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextChangedTrigger), new UIPropertyMetadata(new PropertyChangedCallback(TextChangedTrigger.HandleTextChanged)));

        public TextChangedTrigger()
        {
            // Interval is read from Delay at construction, when it still holds the metadata
            // default.
            this._timer = new DispatcherTimer(DispatcherPriority.Background) {
                Interval = this.Delay
            };
            this._timer.Tick += new EventHandler(this.HandleTimerTick);
        }

        private void BindText(DependencyProperty p)
        {
            Binding binding = new Binding {
                Mode = BindingMode.OneWay,
                Path = new PropertyPath(p),
                Source = base.AssociatedObject,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            // Any value delivered while the binding is set up arrives with _shouldIgnoreChange
            // still true and is ignored.
            BindingOperations.SetBinding(this, TextProperty, binding);
        }

        private void HandleTimerTick(object sender, EventArgs e)
        {
            // Stopping first makes each tick one-shot; the timer starts again only on the next
            // text change.
            this._timer.Stop();
            base.InvokeActions(this.Text);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            this._shouldIgnoreChange = true;
            try
            {
                if (base.AssociatedObject is AutoCompleteBox)
                {
                    this.BindText(AutoCompleteBox.TextProperty);
                }
                else if (base.AssociatedObject is TextBox)
                {
                    this.BindText(TextBox.TextProperty);
                }
                else if (base.AssociatedObject is ComboBox)
                {
                    this.BindText(ComboBox.TextProperty);
                }
                else
                {
                    // Any other control type gets no binding, so the trigger never fires; the
                    // finally block still clears the flag on this early return.
                    return;
                }
            }
            finally
            {
                this._shouldIgnoreChange = false;
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            this._shouldIgnoreChange = true;
            // ClearValue removes the binding. Muting the callback stops that change from
            // restarting the timer, and the Stop below discards any run still pending.
            base.ClearValue(TextProperty);
            this._shouldIgnoreChange = false;
            this._timer.Stop();
        }

        public TimeSpan Delay
        {
            get
            {
                return (TimeSpan)base.GetValue(DelayProperty);
            }
            set
            {
                base.SetValue(DelayProperty, value);
            }
        }

        private static void HandleDelayChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            TextChangedTrigger trigger = (TextChangedTrigger) o;
            trigger._timer.Interval = (TimeSpan) e.NewValue;
        }

        private string Text
        {
            get
            {
                return (string)base.GetValue(TextProperty);
            }
        }

        private static void HandleTextChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            TextChangedTrigger trigger = (TextChangedTrigger) o;
            if (!trigger._shouldIgnoreChange)
            {
                trigger._timer.Stop();
                // Stop then Start restarts the countdown, so the tick fires only after a pause of
                // Delay with no changes. Example with 500 ms: typing a, ab, abc 200 ms apart gives
                // one run with abc, 500 ms after the last keystroke.
                trigger._timer.Start();
            }
        }
    }
}
