using System;
using System.Windows;
using System.Windows.Media;
using Telranix.MediaExpert.Editor.Helpers;

namespace Telranix.MediaExpert.Editor
{
    /// <summary>
    /// Indicates the undo unit before and after a DependencyProperty change.
    /// </summary>
    public sealed class PropertyChangedUndoUnit : UndoUnit
    {
        /// <summary>
        /// Built lazily from Instance and Property on first read and then kept, so changing
        /// Instance or Property afterwards does not change the key.
        /// </summary>
        private PropertyChangedUndoUnitKey _mergeKey;

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyChangedUndoUnit"/> class.
        /// </summary>
        public PropertyChangedUndoUnit() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyChangedUndoUnit"/> class.
        /// </summary>
        /// <param name="instance">The DependencyObject instance that owns the changed property.</param>
        /// <param name="property">The DependencyProperty that has changed.</param>
        /// <param name="oldValue">The old value of the property.</param>
        /// <param name="newValue">The new value of the property.</param>
        public PropertyChangedUndoUnit(DependencyObject instance, DependencyProperty property, object oldValue, object newValue)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }
            if (property == null)
            {
                throw new ArgumentNullException("property");
            }

            Instance = instance;
            Property = property;
            OldValue = oldValue;
            NewValue = newValue;
        }

        /// <summary>
        /// Attempts to merge the specified undo unit into this instance.
        /// </summary>
        /// <param name="undoUnit">The undo unit to merge with this instance.</param>
        /// <returns>An element of the <see cref="Telranix.MediaExpert.Editor.UndoUnitMergeResult"/> that indicates
        /// whether <paramref name="undoUnit"/> has been merged with this instance into one undo unit, or has been
        /// merged into nothing.</returns>
        /// <remarks>This implementation supports merging the <see cref="Telranix.MediaExpert.Editor.PropertyChangedUndoUnit"/>
        /// instances having the same <see cref="Telranix.MediaExpert.Editor.PropertyChangedUndoUnit.MergeKey">MergeKey</see>.</remarks>
        public override UndoUnitMergeResult Merge(UndoUnit undoUnit)
        {
            // Only units with an equal MergeKey reach here, so the cast assumes the other unit is
            // also a PropertyChangedUndoUnit for the same instance and property.
            var u = (PropertyChangedUndoUnit)undoUnit;

            // if the unit's old value and new value are the same then do nothing
            // this will prevent causing any property to undo/redo when you Cancel the UndoTransaction or when
            // end user type something and then empty it out.
            if (u.OldValue == NewValue 
                || (u.OldValue != null && NewValue != null 
                    && u.OldValue.GetType().IsValueType && NewValue.Equals(u.OldValue)))
            {
                return UndoUnitMergeResult.MergedToNothing;
            }

            // Brushes are reference types, so two brushes that look the same would fail the check
            // above; BrushHelper compares them by content instead.
            Brush oldBrush = u.OldValue as Brush;
            if (oldBrush != null && BrushHelper.Equals(oldBrush, NewValue as Brush))
            {
                return UndoUnitMergeResult.MergedToNothing;
            }

            // The merged unit keeps the earliest old value and the latest new value, so one undo
            // returns the property to where it started.
            OldValue = u.OldValue;
            return UndoUnitMergeResult.MergedIntoOneUnit;
        }

        /// <summary>
        /// Redoes this unit.
        /// </summary>
        public override void Redo()
        {
            object currentValue = Instance.GetValue(Property);
            // The values should not be same otherwise there is no need to redo.
            // In fact this workaround is needed to make two-way data binding work properly
            // in redo scenario.
            if (currentValue != NewValue)
            {
                Instance.SetValue(Property, NewValue);                 
            }
        }

        /// <summary>
        /// Returns a <see cref="System.String">String</see> that represents the current <see cref="System.Object"/>.
        /// </summary>
        /// <returns>A <see cref="System.String">String</see> that represents the current
        /// <see cref="System.Object"/>.</returns>
        public override string ToString()
        {
            return string.Format("{{Instance={0}, Property={1}, OldValue={2}, NewValue={3}}}", Instance, 
                Property, OldValue, NewValue);
        }

        /// <summary>
        /// Undoes this unit.
        /// </summary>
        public override void Undo()
        {
            object currentValue = Instance.GetValue(Property);
            // The values should not be same otherwise there is no need to undo.
            // In fact this workaround is needed to make two-way data binding work properly
            // in undo scenario.
            if (currentValue != OldValue)
            {
                Instance.SetValue(Property, OldValue);
            }
        }

        /// <summary>
        /// Gets or sets DependencyObject instance that contains the property that has changed.
        /// </summary>
        public DependencyObject Instance
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the object that represents this unit in <see cref="Telranix.MediaExpert.Editor.UndoTransaction">UndoTransaction</see>.
        /// </summary>
        /// <value>The object that represents this unit in UndoTransaction.</value>
        public override object MergeKey 
        { 
            get
            {
                return _mergeKey ?? (_mergeKey = new PropertyChangedUndoUnitKey(Instance, Property));
            }
        }

        /// <summary>
        /// Gets or sets the new value of the property.
        /// </summary>
        public object NewValue
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the old value of the property.
        /// </summary>
        public object OldValue
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the DependencyProperty that has changed.
        /// </summary>
        public DependencyProperty Property
        {
            get;
            set;
        }

        internal override IUndoAware UndoAware
        {
            get
            {
                // Null when the instance does not implement IUndoAware.
                return Instance as IUndoAware;
            }
        }
    }
}
