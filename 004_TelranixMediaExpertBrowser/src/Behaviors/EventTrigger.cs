/*
 * Fires its actions each time a named event on an arbitrary Source object is raised. It subscribes
 * through reflection, so it works with public events whose handler takes a sender and an
 * EventArgs-derived argument. The subscription follows the associated element: it is made on
 * attach if the element is already loaded, otherwise on Loaded, and dropped on Unloaded and on
 * detach. Changing EventName or Source removes the old subscription and at once tries the new
 * pair. _source, _handler and _eventInfo describe the one live subscription and are null when
 * there is none.
 */
namespace Telranix.MediaExpert.Browser.Behaviors
{
    using System;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Interactivity;

    public class EventTrigger : TriggerBase<FrameworkElement>
    {
        private EventInfo _eventInfo;
        private object _source;
        private Delegate _handler;
        public static readonly DependencyProperty EventNameProperty = DependencyProperty.Register("EventName", typeof(string), typeof(EventTrigger), new UIPropertyMetadata(new PropertyChangedCallback(EventTrigger.HandleEventChanged)));
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(object), typeof(EventTrigger), new UIPropertyMetadata(new PropertyChangedCallback(EventTrigger.HandleEventChanged)));

        private void HandleEvent(object sender, EventArgs e)
        {
            base.InvokeActions(e);
        }

        private void HandleAssociatedObjectLoaded(object sender, RoutedEventArgs e)
        {
            // Checking _eventInfo avoids a second subscription when the element was already loaded
            // at attach and then raises Loaded.
            if (this._eventInfo == null)
            {
                this.RegisterEvent();
            }
        }

        private void HandleAssociatedObjectUnloaded(object sender, RoutedEventArgs e)
        {
            this.UnregisterEvent();
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            base.AssociatedObject.Loaded += new RoutedEventHandler(this.HandleAssociatedObjectLoaded);
            base.AssociatedObject.Unloaded += new RoutedEventHandler(this.HandleAssociatedObjectUnloaded);
            if (base.AssociatedObject.IsLoaded)
            {
                this.RegisterEvent();
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            this.UnregisterEvent();
            base.AssociatedObject.Loaded -= new RoutedEventHandler(this.HandleAssociatedObjectLoaded);
            base.AssociatedObject.Unloaded -= new RoutedEventHandler(this.HandleAssociatedObjectUnloaded);
        }

        private void RegisterEvent()
        {
            object source = this.Source;
            if (source == null)
            {
                return;
            }
            string eventName = this.EventName;
            if (string.IsNullOrEmpty(eventName))
            {
                return;
            }
            // GetEvent finds public events by name; an unknown name leaves the trigger
            // unsubscribed without any error.
            EventInfo eventInfo = source.GetType().GetEvent(eventName);
            if (eventInfo == null)
            {
                return;
            }
            // The source is kept separately because the Source property already holds the new
            // value when HandleEventChanged runs. Removal must target the object that was actually
            // subscribed to.
            this._source = source;
            // CreateDelegate binds HandleEvent to this instance under the event's own delegate
            // type. It throws if that type's parameters cannot be passed as (object, EventArgs).
            Delegate handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, this, new EventHandler(this.HandleEvent).Method);
            eventInfo.AddEventHandler(source, handler);
            this._handler = handler;
            this._eventInfo = eventInfo;
        }

        private void UnregisterEvent()
        {
            // Does nothing when no subscription is live, so repeated calls have no effect.
            if (this._eventInfo != null)
            {
                this._eventInfo.RemoveEventHandler(this._source, this._handler);
                this._handler = null;
                this._eventInfo = null;
                this._source = null;
            }
        }

        public string EventName
        {
            get
            {
                return (string)base.GetValue(EventNameProperty);
            }
            set
            {
                base.SetValue(EventNameProperty, value);
            }
        }

        /// <summary>
        /// Runs for changes to both EventName and Source, even before attach or while the element
        /// is unloaded. RegisterEvent still needs a non-null Source and a non-empty name before it
        /// subscribes.
        /// </summary>
        private static void HandleEventChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            EventTrigger trigger = (EventTrigger) o;
            trigger.UnregisterEvent();
            trigger.RegisterEvent();
        }

        public object Source
        {
            get
            {
                return base.GetValue(SourceProperty);
            }
            set
            {
                base.SetValue(SourceProperty, value);
            }
        }
    }
}
