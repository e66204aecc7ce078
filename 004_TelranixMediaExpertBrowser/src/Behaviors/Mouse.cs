/*
 * Lets XAML switch on drag and hover tracking for an element with the attached Allow flag, which
 * adds or removes an AllowMouseTools behavior on it. The behavior follows the element's own
 * IsMouseOver and its drag events. It then writes the results back onto the element as the
 * attached IsMouseOver and IsDragOver values of MouseTools, so styles and triggers can read them.
 * While something is dragged over the element, IsMouseOver is forced to true as well, so one
 * trigger covers both hover and drag.
 */
namespace Telranix.MediaExpert.Browser.Behaviors
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Interactivity;
    using Telranix.MediaExpert.Browser.Helpers;

    /// <summary>
    /// Helper for manage property AllowMouseTools on uielement
    /// </summary>
    public static class MouseTools
    {
        /// <summary>
        /// For enable mouse tools on uielement.
        /// In XAML, the prefix must be on a declared into your package to declare that it is the Behavior.
        /// If you use the VS2010 designer, visual studio does it for you.
        /// </summary>
        public static readonly DependencyProperty AllowProperty = DependencyProperty.RegisterAttached("Allow", typeof(bool), typeof(MouseTools), new UIPropertyMetadata(false, OnAllowChanged));
        
        public static bool GetAllow(FrameworkElement obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            return (bool)obj.GetValue(AllowProperty);
        }

        public static void SetAllow(FrameworkElement obj, bool value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            obj.SetValue(AllowProperty, value);
        }

        /// <summary>
        /// Keeps at most one AllowMouseTools per element as the flag toggles. Going from true to
        /// false removes the behavior of exactly that type, and going from false to true attaches a
        /// fresh one. A behavior added here always has OnParent false, so it tracks the element
        /// itself.
        /// </summary>
        private static void OnAllowChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var elementBase = (FrameworkElement)d;

            bool newValue = (bool)e.NewValue;
            bool oldValue = (bool)e.OldValue;

            if (oldValue == newValue)
            {
                return;
            }

            if (oldValue)
            {
                // Matches the exact runtime type, so a subclass of AllowMouseTools would not be
                // picked here.
                var allowMouseTools = Interaction.GetBehaviors(elementBase)
                                        .First(b => b.GetType() == typeof(AllowMouseTools)) as AllowMouseTools;
                if (allowMouseTools != null)
                {
                    Interaction.GetBehaviors(elementBase).Remove(allowMouseTools);
                }
            }

            if (newValue)
            {
                Interaction.GetBehaviors(elementBase).Add(new AllowMouseTools());
            }
        }

        /// <summary>
        /// Set by AllowMouseTools from its IsDragOver, on the element the behavior tracks.
        /// </summary>
        public static readonly DependencyProperty IsDragOverProperty = DependencyProperty.RegisterAttached("IsDragOver", typeof(bool), typeof(MouseTools), new UIPropertyMetadata(false));

        public static bool GetIsDragOver(DependencyObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            return (bool)obj.GetValue(IsDragOverProperty);
        }

        public static void SetIsDragOver(DependencyObject obj, bool value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            obj.SetValue(IsDragOverProperty, value);
        }

        /// <summary>
        /// Set by AllowMouseTools from its coerced IsMouseOver, so it reads true while the mouse is
        /// over the element or a drag is in progress over it.
        /// </summary>
        public static readonly DependencyProperty IsMouseOverProperty = DependencyProperty.RegisterAttached("IsMouseOver", typeof(bool), typeof(MouseTools), new UIPropertyMetadata(false));

        public static bool GetIsMouseOver(DependencyObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            return (bool)obj.GetValue(IsMouseOverProperty);
        }

        public static void SetIsMouseOver(DependencyObject obj, bool value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            obj.SetValue(IsMouseOverProperty, value);
        }

    }

    /// <summary>
    /// Behavior for attach property to a UIElement for provide INotifyPropertyChange from UIElement
    /// </summary>
    public class AllowMouseTools : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Set to true by DragEnter and cleared by DragLeave or Drop; each change is copied onto
        /// the tracked element and re-coerces IsMouseOver.
        /// </summary>
        public static readonly DependencyProperty IsDragOverProperty = DependencyProperty.Register("IsDragOver", typeof(bool), typeof(AllowMouseTools), new UIPropertyMetadata(false, OnIsDragOverChanged));

        public bool IsDragOver
        {
            get { return (bool)GetValue(IsDragOverProperty); }
            set { SetValue(IsDragOverProperty, value); }
        }


        /// <summary>
        /// Element whose events and hover state are tracked: the associated object, or its visual
        /// parent when OnParent is set at attach time. It is kept so that detaching unhooks the
        /// same element.
        /// </summary>
        private FrameworkElement _realAssociatedObject;

        /// <summary>
        /// Hooks DragLeave on the element and, depth first, on each FrameworkElement that
        /// GetVisualChilds yields for it, so leaving any nested part reaches OnDragLeave. Only
        /// children present at the time of the call are covered.
        /// </summary>
        protected void AttachDragLeave(FrameworkElement element)
        {
            foreach (var child in element.GetVisualChilds<FrameworkElement>())
            {
                AttachDragLeave(child);
            }

            element.DragLeave += OnDragLeave;
        }

        /// <summary>
        /// Mirror of AttachDragLeave, walking the visual children as they are when detaching.
        /// </summary>
        protected void DetachDragLeave(FrameworkElement element)
        {
            foreach (var child in element.GetVisualChilds<FrameworkElement>())
            {
                DetachDragLeave(child);
            }

            element.DragLeave -= OnDragLeave;
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            // Add event handler
            _realAssociatedObject = this.AssociatedObject;

            // Find the right element if we want the frameworkelement or uielement parent
            if (OnParent)
            {
                // OnParent is read only here, so it must be set before the behavior attaches; with
                // no FrameworkElement parent the associated object is kept.
                var realAssociatedObject = this.AssociatedObject.GetVisualParentOfType<FrameworkElement>();
                if (realAssociatedObject != null)
                {
                    _realAssociatedObject = realAssociatedObject;
                }
            }

            // IsMouseOver follows the tracked element's own IsMouseOver through the Bind helper,
            // and the coercion callback then ORs in IsDragOver.
            this.Bind(IsMouseOverProperty, _realAssociatedObject, UIElement.IsMouseOverProperty);

            // DragEnter is hooked on the tracked element alone, while DragLeave also covers its
            // descendants.
            _realAssociatedObject.DragEnter += OnDragEnter;
            AttachDragLeave(_realAssociatedObject);
            _realAssociatedObject.Drop += OnDrop;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            // Remove event handler
            BindingOperations.ClearBinding(this, IsMouseOverProperty);
            _realAssociatedObject.DragEnter -= OnDragEnter;
            DetachDragLeave(_realAssociatedObject);
            _realAssociatedObject.Drop -= OnDrop;
        }

        private void OnDragEnter(object sender, DragEventArgs e)
        {
            IsDragOver = true;
        }

        /// <summary>
        /// Writes only while a drag is active, so repeated leave notifications from nested children
        /// do not reassign the value.
        /// </summary>
        private void OnDragLeave(object sender, DragEventArgs e)
        {
            if (IsDragOver)
            {
                IsDragOver = false;
            }
        }

        private void OnDrop(object sender, DragEventArgs e)
        {
            IsDragOver = false;
        }

        /// <summary>
        /// Copies the new value to the attached IsDragOver of the tracked element, then calls
        /// CoerceValue so IsMouseOver is recomputed. Example: the mouse is outside (bound value
        /// false) and a drag enters, so IsDragOver becomes true. Coercion gives false OR true =
        /// true, and OnIsMouseOverChanged sets the attached IsMouseOver to true. On Drop it falls
        /// back to false.
        /// </summary>
        private static void OnIsDragOverChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var current = (AllowMouseTools)d;

            bool oldValue = (bool)e.OldValue;
            bool newValue = (bool)e.NewValue;
            if (newValue == oldValue)
            {
                return;
            }

            MouseTools.SetIsDragOver(current._realAssociatedObject, newValue);
            current.CoerceValue(IsMouseOverProperty);
        }

        /// <summary>
        /// Indicate that the mouse or a dragged item is over the associated object.
        /// </summary>
        public static readonly DependencyProperty IsMouseOverProperty = DependencyProperty.Register("IsMouseOver", typeof(bool), typeof(AllowMouseTools), new UIPropertyMetadata(false, OnIsMouseOverChanged, OnIsMouseOverCoercion));

        public bool IsMouseOver
        {
            get { return (bool)GetValue(IsMouseOverProperty); }
            // The setter is internal; outside the assembly the value comes from the binding set in
            // OnAttached.
            internal set { SetValue(IsMouseOverProperty, value); }
        }

        private static void OnIsMouseOverChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var current = (AllowMouseTools)d;

            bool oldValue = (bool)e.OldValue;
            bool newValue = (bool)e.NewValue;
            if (newValue == oldValue)
            {
                return;
            }

            MouseTools.SetIsMouseOver(current._realAssociatedObject, newValue);
        }

        /// <summary>
        /// The effective value is the bound hover state OR IsDragOver, so a drag keeps IsMouseOver
        /// true even when the element's own IsMouseOver is false.
        /// </summary>
        private static object OnIsMouseOverCoercion(DependencyObject d, object basevalue)
        {
            var current = (AllowMouseTools)d;

            return (bool)basevalue || current.IsDragOver;
        }

        public static readonly DependencyProperty OnParentProperty = DependencyProperty.Register("OnParent", typeof(bool), typeof(AllowMouseTools), new UIPropertyMetadata(false));

        /// <summary>
        /// Indicate that AllowMouseTools must be bind on parent.
        /// </summary>
        public bool OnParent
        {
            get { return (bool)GetValue(OnParentProperty); }
            set { SetValue(OnParentProperty, value); }
        }
    }
}
