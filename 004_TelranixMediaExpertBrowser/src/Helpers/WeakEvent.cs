using System;
using System.Collections.Generic;

namespace Telranix.MediaExpert.Browser.Helpers
{
    /// <summary>
    /// An event whose handlers are held weakly, so a subscriber can be collected while the source
    /// lives on. A struct: the owner's field needs no initialisation.
    /// </summary>
    public struct WeakEvent<T> where T : class
    {
        private List<KeyValuePair<WeakReference, System.Reflection.MethodInfo>> _handlers;

        public void AddHandler(T handler)
        {
            var d = handler as Delegate;
            if (d == null) return;
            if (_handlers == null) _handlers = new List<KeyValuePair<WeakReference, System.Reflection.MethodInfo>>();
            foreach (var item in d.GetInvocationList())
                _handlers.Add(new KeyValuePair<WeakReference, System.Reflection.MethodInfo>(new WeakReference(item.Target), item.Method));
        }

        public void RemoveHandler(T handler)
        {
            var d = handler as Delegate;
            if (d == null || _handlers == null) return;
            foreach (var item in d.GetInvocationList())
            {
                int i = _handlers.FindIndex(h => h.Value == item.Method && ReferenceEquals(h.Key.Target, item.Target));
                if (i >= 0) _handlers.RemoveAt(i);
            }
        }

        /// <summary>
        /// Calls every live handler and drops those whose target was collected.
        /// </summary>
        public void InvokeEventHandler(object sender, EventArgs e)
        {
            if (_handlers == null) return;
            foreach (var h in _handlers.ToArray())
            {
                object target = h.Key.Target;
                if (target == null && !h.Value.IsStatic)
                    _handlers.Remove(h);
                else
                    h.Value.Invoke(target, new object[] { sender, e });
            }
        }
    }
}
