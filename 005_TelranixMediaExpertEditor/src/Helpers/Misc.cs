/*
 * Three structs keep weak references to the delegates registered with them, so holding a handler
 * here does not keep the delegate object alive on its own. Each method removes entries whose
 * delegate has been collected as it scans the list. Invoke copies the live handlers into an array
 * first and then calls them, so a handler that adds or removes entries during the call does not
 * disturb the scan. Because these are structs, a copy taken before the first AddHandler keeps its
 * own null list and does not see later registrations.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Telranix.MediaExpert.Editor.Helpers
{
    /// <summary>
    /// Only the delegate itself is weakly held: a handler stays callable only while something else
    /// references that same delegate instance.
    /// </summary>
    struct WeakEventHandler
    {
        /// <summary>
        /// Stays null until the first AddHandler; Invoke and RemoveHandler treat null as "no
        /// handlers".
        /// </summary>
        List<WeakReference> _handlers;

        public void AddHandler(EventHandler handler)
        {
            if (_handlers == null)
            {
                _handlers = new List<WeakReference>();
            }

            // Scans backwards so RemoveAt does not shift entries that are still to be checked.
            for (int i = _handlers.Count - 1; i > -1; i--)
            {
                if (_handlers[i].Target == null)
                {
                    _handlers.RemoveAt(i);
                }
            }

            _handlers.Add(new WeakReference(handler));
        }

        public void Invoke(object sender)
        {
            if (_handlers == null || _handlers.Count == 0)
            {
                return;
            }

            // The array is sized to the full list, and count tracks how many slots hold live
            // handlers.
            EventHandler[] activeHandlers = new EventHandler[_handlers.Count];
            int count = 0;
            // Collecting from the end means handlers run newest-first; for example, A then B added
            // gives the order B, A.
            for (int i = _handlers.Count - 1; i > -1; i--)
            {
                EventHandler handler = _handlers[i].Target as EventHandler;
                if (handler == null)
                {
                    _handlers.RemoveAt(i);
                    continue;
                }

                activeHandlers[count] = handler;
                count++;
            }

            // Calls happen only after the scan has finished, so the snapshot stays fixed even if a
            // handler changes the list.
            for (int i = 0; i < count; i++)
            {
                activeHandlers[i](sender, EventArgs.Empty);
            }
        }

        public void RemoveHandler(EventHandler handler)
        {
            if (_handlers == null)
            {
                return;
            }

            // Once one match is removed, later entries are still checked for collection but not
            // compared, so only the most recently added matching entry is removed.
            bool removingMode = false;
            for (int i = _handlers.Count - 1; i > -1; i--)
            {
                object target = _handlers[i].Target;
                if (target == null)
                {
                    _handlers.RemoveAt(i);
                    continue;
                }

                if (removingMode)
                {
                    continue;
                }

                // Matches by reference, so a separately created delegate for the same method will
                // not match the stored one.
                if (ReferenceEquals(target, handler))
                {
                    removingMode = true;
                    _handlers.RemoveAt(i);
                }
            }
        }
    }

    /// <summary>
    /// Generic-args twin of WeakEventHandler with the same weak holding, newest-first order and
    /// snapshot invoke; the caller supplies the args object.
    /// </summary>
    struct WeakEventHandler<TValue>
        where TValue : EventArgs
    {
        List<WeakReference> _handlers;

        public void AddHandler(EventHandler<TValue> handler)
        {
            if (_handlers == null)
            {
                _handlers = new List<WeakReference>();
            }

            for (int i = _handlers.Count - 1; i > -1; i--)
            {
                if (_handlers[i].Target == null)
                {
                    _handlers.RemoveAt(i);
                }
            }

            _handlers.Add(new WeakReference(handler));
        }

        public void Invoke(object sender, TValue args)
        {
            if (_handlers == null || _handlers.Count == 0)
            {
                return;
            }

            EventHandler<TValue>[] activeHandlers = new EventHandler<TValue>[_handlers.Count];
            int count = 0;
            for (int i = _handlers.Count - 1; i > -1; i--)
            {
                EventHandler<TValue> handler = _handlers[i].Target as EventHandler<TValue>;
                if (handler == null)
                {
                    _handlers.RemoveAt(i);
                    continue;
                }

                activeHandlers[count] = handler;
                count++;
            }

            for (int i = 0; i < count; i++)
            {
                activeHandlers[i](sender, args);
            }
        }

        public void RemoveHandler(EventHandler<TValue> handler)
        {
            if (_handlers == null)
            {
                return;
            }

            bool removingMode = false;
            for (int i = _handlers.Count - 1; i > -1; i--)
            {
                object target = _handlers[i].Target;
                if (target == null)
                {
                    _handlers.RemoveAt(i);
                    continue;
                }

                if (removingMode)
                {
                    continue;
                }

                if (ReferenceEquals(target, handler))
                {
                    removingMode = true;
                    _handlers.RemoveAt(i);
                }
            }
        }
    }

    /// <summary>
    /// Variant for value changes: Invoke builds the event args from the old and new values instead
    /// of receiving them.
    /// </summary>
    struct WeakValueChangedEventHandler<TValue>
    {
        List<WeakReference> _handlers;

        public void AddHandler(ValueChangedEventHandler<TValue> handler)
        {
            if (_handlers == null)
            {
                _handlers = new List<WeakReference>();
            }

            for (int i = _handlers.Count-1; i > -1; i--)
            {
                if (_handlers[i].Target == null)
                {
                    _handlers.RemoveAt(i);
                }
            }

            _handlers.Add(new WeakReference(handler));
        }

        public void Invoke(object sender, TValue oldValue, TValue newValue)
        {
            if (_handlers == null || _handlers.Count == 0)
            {
                return;
            }

            // Built only after the empty check, and this one object is passed to every handler.
            ValueChangedEventArgs<TValue> args = new ValueChangedEventArgs<TValue>(oldValue, newValue);

            ValueChangedEventHandler<TValue>[] activeHandlers = new ValueChangedEventHandler<TValue>[_handlers.Count];
            int count = 0;
            for (int i = _handlers.Count - 1; i > -1; i--)
            {
                ValueChangedEventHandler<TValue> handler = _handlers[i].Target as ValueChangedEventHandler<TValue>;
                if (handler == null)
                {
                    _handlers.RemoveAt(i);
                    continue;
                }

                activeHandlers[count] = handler;
                count++;
            }

            for (int i = 0; i < count; i++)
            {
                activeHandlers[i](sender, args);
            }
        }

        public void RemoveHandler(ValueChangedEventHandler<TValue> handler)
        {
            if (_handlers == null)
            {
                return;
            }

            // As in the other structs, only the newest matching entry is removed, while collected
            // entries are still purged.
            bool removingMode = false;
            for (int i = _handlers.Count - 1; i > -1; i--)
            {
                object target = _handlers[i].Target;
                if (target == null)
                {
                    _handlers.RemoveAt(i);
                    continue;
                }

                if (removingMode)
                {
                    continue;
                }

                if (ReferenceEquals(target, handler))
                {
                    removingMode = true;
                    _handlers.RemoveAt(i);
                }
            }
        }
    }
}
