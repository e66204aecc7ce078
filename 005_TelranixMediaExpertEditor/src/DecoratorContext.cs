/*
 * Holds one shared, lazily created context that names the effect being edited and the element it
 * belongs to. Setting Decorator raises a weak change event with the old and new values. A second
 * weak event is raised only when editing starts or stops, that is, when the value moves between
 * null and non-null. Listeners are held through weak references, so a handler delegate with no
 * other reference can be collected and stop being called. Dead entries are pruned on each removal
 * and each raise.
 */
using System;
using System.Windows;

namespace Telranix.MediaExpert.Editor
{
    /// <summary>
    /// The decorator (effect) being edited and the element it decorates. Weak* events hold their
    /// handlers weakly, so a listener keeps its own reference to the delegate.
    /// </summary>
    public sealed class DecoratorContext : DependencyObject
    {
        public static readonly DependencyProperty EditedElementProperty = DependencyProperty.Register("EditedElement", typeof(ElementBase), typeof(DecoratorContext), new UIPropertyMetadata());

        public static readonly DependencyProperty DecoratorProperty = DependencyProperty.Register("Decorator", typeof(DecoratorBase), typeof(DecoratorContext), new UIPropertyMetadata((o, e) => ((DecoratorContext)o).HandleDecoratorChanged(e)));

        private static DecoratorContext _current;
        private readonly WeakEvent<DecoratorBase> _decoratorChanged = new WeakEvent<DecoratorBase>();
        private readonly WeakEvent<bool> _isEditingEffectChanged = new WeakEvent<bool>();

        public static DecoratorContext Current
        {
            // Created on first read; every later read returns that same instance.
            get { return _current ?? (_current = new DecoratorContext()); }
        }

        public ElementBase EditedElement
        {
            get { return (ElementBase)GetValue(EditedElementProperty); }
            set { SetValue(EditedElementProperty, value); }
        }

        /// <summary>
        /// The decorator being edited; editing an effect lasts while it is set.
        /// </summary>
        public DecoratorBase Decorator
        {
            get { return (DecoratorBase)GetValue(DecoratorProperty); }
            set { SetValue(DecoratorProperty, value); }
        }

        public bool IsEditingEffect
        {
            get { return Decorator != null; }
        }

        public event ValueChangedEventHandler<DecoratorBase> WeakDecoratorChanged
        {
            add { _decoratorChanged.Add(value); }
            remove { _decoratorChanged.Remove(value); }
        }

        public event ValueChangedEventHandler<bool> WeakIsEditingEffectChanged
        {
            add { _isEditingEffectChanged.Add(value); }
            remove { _isEditingEffectChanged.Remove(value); }
        }

        private void HandleDecoratorChanged(DependencyPropertyChangedEventArgs e)
        {
            var oldValue = (DecoratorBase)e.OldValue;
            var newValue = (DecoratorBase)e.NewValue;
            _decoratorChanged.Raise(this, new ValueChangedEventArgs<DecoratorBase>(oldValue, newValue));
            // Switching from one decorator directly to another raises only the first event,
            // because editing goes on.
            if ((oldValue != null) != (newValue != null))
                _isEditingEffectChanged.Raise(this, new ValueChangedEventArgs<bool>(oldValue != null, newValue != null));
        }

        private sealed class WeakEvent<T>
        {
            private readonly System.Collections.Generic.List<WeakReference> _handlers = new System.Collections.Generic.List<WeakReference>();

            internal void Add(ValueChangedEventHandler<T> handler)
            {
                _handlers.Add(new WeakReference(handler));
            }

            internal void Remove(ValueChangedEventHandler<T> handler)
            {
                // Removal also drops collected entries. Delegate equality compares target and
                // method, so an equal but distinct delegate unsubscribes too, and every duplicate
                // subscription is removed at once.
                _handlers.RemoveAll(r => !r.IsAlive || Equals(r.Target, handler));
            }

            internal void Raise(object sender, ValueChangedEventArgs<T> e)
            {
                _handlers.RemoveAll(r => !r.IsAlive);
                // A copy is iterated, so a handler may add or remove subscriptions while the event
                // is being raised.
                foreach (var reference in _handlers.ToArray())
                {
                    var handler = reference.Target as ValueChangedEventHandler<T>;
                    if (handler != null)
                        handler(sender, e);
                }
            }
        }
    }
}
