using System;
using System.Windows;

namespace Telranix.MediaExpert.Editor
{
    /// <summary>
    /// Event data for the <see cref="Telranix.MediaExpert.Editor.ResolveUndoablePropertyEventHandler">ResolveUndoablePropertyEventHandler</see> event.
    /// </summary>
    public class ResolveUndoablePropertyEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ResolveUndoablePropertyEventArgs"/> class.
        /// </summary>
        /// <param name="instance">The DependencyObject instance that owns the changed property.</param>
        /// <param name="property">The DependencyProperty that is changed.</param>
        public ResolveUndoablePropertyEventArgs(DependencyObject instance, DependencyProperty property)
        {
            // Nulls are accepted here, unlike in the unit and key constructors.
            Instance = instance;
            Property = property;
        }

        /// <summary>
        /// Gets or sets the display name of the undoable property.
        /// </summary>
        public string DisplayName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is handled.
        /// </summary>
        public bool Handled
        {
            // Nothing in the monitor reads this flag; the monitor reads only DisplayName and
            // IsResolved.
            get;
            set;
        }

        /// <summary>
        /// Gets the DependencyObject instance that owns the changed property.
        /// </summary>
        public DependencyObject Instance
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the <see cref="Telranix.MediaExpert.Editor.ResolveUndoablePropertyEventArgs.DisplayName">DisplayName</see> 
        /// argument is resolved.
        /// </summary>
        public bool IsResolved
        {
            // This is what the resolve call returns. Setting DisplayName without also setting
            // IsResolved changes the name but does not start a separate transaction.
            get;
            set;
        }

        /// <summary>
        /// Gets the DependencyProperty that is changed.
        /// </summary>
        public DependencyProperty Property
        {
            get;
            private set;
        }
    }
}
