using System;

namespace Telranix.Controls
{
    public delegate void PropertyChangedEventHandler<T>(object sender, PropertyChangedEventArgs<T> e);

    public delegate void CollectionChangedEventHandler<T>(object sender, CollectionChangedEventArgs<T> e);

    /// <summary>
    /// A property of the selection was given a new value in the property grid.
    /// </summary>
    public class PropertyChangedEventArgs<T> : EventArgs
    {
        public PropertyChangedEventArgs(string propertyName, T oldValue, T newValue)
        {
            PropertyName = propertyName;
            OldValue = oldValue;
            NewValue = newValue;
        }

        public string PropertyName { get; private set; }
        public T OldValue { get; private set; }
        public T NewValue { get; private set; }
    }

    /// <summary>
    /// An item of a collection property was inserted (OldValue null), removed (NewValue null) or replaced.
    /// </summary>
    public class CollectionChangedEventArgs<T> : EventArgs
    {
        public CollectionChangedEventArgs(string propertyName, int index, T oldValue, T newValue)
        {
            PropertyName = propertyName;
            Index = index;
            OldValue = oldValue;
            NewValue = newValue;
        }

        public string PropertyName { get; private set; }
        public int Index { get; private set; }
        public T OldValue { get; private set; }
        public T NewValue { get; private set; }
    }

    /// <summary>
    /// The button of a TextButton editor was clicked; CommandName comes from its PropertyEditorAttribute.
    /// </summary>
    public class ButtonClickedEventArgs : EventArgs
    {
        public ButtonClickedEventArgs(string commandName)
        {
            CommandName = commandName;
        }

        public string CommandName { get; private set; }
    }
}
