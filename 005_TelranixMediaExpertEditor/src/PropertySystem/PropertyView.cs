using System.ComponentModel;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Telranix.MediaExpert.Editor.PropertySystem {

    /// <summary>
    /// Represents a read-only bindable view over a property, with extra
    /// information to allow clients to build user interfaces, editors and
    /// object value setters.
    /// </summary>
    /// <threadsafety instance="false"/>
    public abstract class PropertyView : INotifyPropertyChanged {

        /// <summary>
        /// One args instance serves every view and every raise, so changes allocate nothing; its
        /// name must stay "Value" to match what bound views watch.
        /// </summary>
        private static readonly PropertyChangedEventArgs ValuePropertyChangedArgs;

        static PropertyView() {
            ValuePropertyChangedArgs = new PropertyChangedEventArgs("Value");
        }

        /// <summary>
        /// Raises every time it is called, without checking that the value differs.
        /// </summary>
        internal void RaiseValuePropertyChanged() {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot cause a NullReferenceException.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if(handler != null) {
                handler(this, ValuePropertyChangedArgs);
            }
        }

        /// <summary>
        /// Gets the bindable object that this instance is viewing the property of.
        /// </summary>
        public BindableObject BindableObject {
            // Only this assembly can set these; until then they are null.
            get;
            internal set;
        }

        /// <summary>
        /// Gets the property view into the property value of the bindable object instance.
        /// </summary>
        public PropertyContext.BoundProperty BoundProperty {
            get;
            internal set;
        }

        /// <summary>
        /// Gets the property context where this property is defined.
        /// </summary>
        public PropertyContext PropertyContext {
            get;
            internal set;
        }

        /// <summary>
        /// Gets the base property to this property view.
        /// </summary>
        public PropertyEntry Property {
            get;
            internal set;
        }

        /// <summary>
        /// Gets the data template used to display this view.
        /// </summary>
        public DataTemplate Template {
            get;
            internal set;
        }

        /// <summary>
        /// Updates the property value with the one provided. Depending on the mode, the value may
        /// or may not be finalized after the first call to this method (and after repetitive calls).
        /// </summary>
        /// <param name="newValue">New value to assign.</param>
        internal abstract void SetValue(object newValue);

        /// <summary>Occurs when a property value changes.</summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }

}
