using System;
using System.Collections;
using System.Windows;

namespace Telranix.MediaExpert.Editor
{
    /// <summary>
    /// A dependency property of a document item (OriginalSource) changed.
    /// </summary>
    public class DocumentPropertyChangedEventArgs : EventArgs
    {
        public DocumentPropertyChangedEventArgs(DependencyObject originalSource, DependencyPropertyChangedEventArgs e)
        {
            OriginalSource = originalSource;
            Property = e.Property;
            OldValue = e.OldValue;
            NewValue = e.NewValue;
        }

        public DependencyObject OriginalSource { get; private set; }

        public DependencyProperty Property { get; private set; }

        public object OldValue { get; private set; }

        public object NewValue { get; private set; }
    }

    /// <summary>
    /// A collection of a document item changed: OldValue is a copy of its items before the change,
    /// NewValue the collection itself.
    /// </summary>
    public class DocumentCollectionChangedEventArgs : EventArgs
    {
        public DocumentCollectionChangedEventArgs(IList oldValue, IList newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public IList OldValue { get; private set; }

        public IList NewValue { get; private set; }
    }
}
