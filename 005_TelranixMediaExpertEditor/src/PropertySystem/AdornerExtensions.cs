using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using Telranix.MediaExpert.Editor.Properties;

namespace Telranix.MediaExpert.Editor.PropertySystem
{
    /// <summary>
    /// Defines an adorner attachment.
    /// </summary>
    public sealed class AdornerBinding : DependencyObject
    {
        #region Dependency Properties

        /// <summary>
        /// Identifies the <see cref="Template"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TemplateProperty = DependencyProperty.Register(
            "Template",
            typeof(DataTemplate),
            typeof(AdornerBinding),
            new UIPropertyMetadata());

        /// <summary>
        /// Identifies the <see cref="TemplateKey"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TemplateKeyProperty = DependencyProperty.Register(
            "TemplateKey",
            typeof(object),
            typeof(AdornerBinding),
            new UIPropertyMetadata());

        /// <summary>
        /// Identifies the Bindings attached dependency property.
        /// </summary>
        public static readonly DependencyProperty BindingsProperty = DependencyProperty.RegisterAttached(
            "Bindings",
            typeof(AdornerBindingSet),
            typeof(AdornerBinding),
            new PropertyMetadata(OnBindingsChanged));

        #endregion

        #region Attached Properties

        /// <summary>
        /// Returns the adorner binding set of the given target object.
        /// </summary>
        /// <param name="obj">
        /// The target object.
        /// </param>
        /// <return>
        /// The adorner binding set of the target.
        /// </return>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="obj"/> is <see langword="null"/>.
        /// </exception>
        public static AdornerBindingSet GetBindings(DependencyObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            // The set is created lazily and stored back on the object, so a getter call never
            // returns null and later calls see the same set.
            var adornerBindingSet = (AdornerBindingSet)obj.GetValue(BindingsProperty);
            if (adornerBindingSet == null)
            {
                // Passing the object here makes the set associated before it is stored; the change
                // callback then assigns the same object again, which is a no-op.
                adornerBindingSet = new AdornerBindingSet(obj);
                obj.SetValue(BindingsProperty, adornerBindingSet);
            }
            return adornerBindingSet;
        }

        /// <summary>
        /// Sets the adorner binding set an a target object.
        /// </summary>
        /// <param name="obj">
        /// The target object.
        /// </param>
        /// <param name="value">
        /// The adorner binding set.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="obj"/> is <see langword="null"/>.
        /// </exception>
        public static void SetBindings(DependencyObject obj, AdornerBindingSet value)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            obj.SetValue(BindingsProperty, value);
        }

        #endregion

        /// <summary>
        /// Activates the bindings on the target object.
        /// </summary>
        /// <param name="target">
        /// The target object.
        /// </param>
        /// <param name="adornedElement">
        /// The element to be adorned.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="target"/> is <see langword="null"/> or
        /// <paramref name="adornedElement"/> is <see langword="null"/>.
        /// </exception>
        public static void Activate(DependencyObject target, FrameworkElement adornedElement)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }
            if (adornedElement == null)
            {
                throw new ArgumentNullException("adornedElement");
            }
            AdornerBindingSet bindings = GetBindings(target);
            bindings.Activate(adornedElement);
        }

        /// <summary>
        /// Desactivates the bindings on the target object.
        /// </summary>
        /// <param name="target">
        /// The target object.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="target"/> is <see langword="null"/>.
        /// </exception>
        public static void Desactivate(DependencyObject target)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }
            AdornerBindingSet bindings = GetBindings(target);
            bindings.Desactivate();
        }

        /// <summary>
        /// Keeps each set's AssociatedObject pointing at the object that holds it; detaching the
        /// old set deactivates its adorners, and attaching the new one reactivates on its current
        /// adorned element, if any.
        /// </summary>
        private static void OnBindingsChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var oldSet = (AdornerBindingSet)e.OldValue;
            var newSet = (AdornerBindingSet)e.NewValue;
            if (oldSet != null)
            {
                oldSet.AssociatedObject = null;
            }
            if (newSet != null)
            {
                newSet.AssociatedObject = o;
            }
        }

        /// <summary>
        /// Gets or sets the data template to use as adorner.
        /// </summary>
        /// <value>
        /// The data template to use as an adorner.
        /// </value>
        public DataTemplate Template
        {
            get
            {
                return (DataTemplate)GetValue(TemplateProperty);
            }
            set
            {
                SetValue(TemplateProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the data template key of the adorner.
        /// </summary>
        /// <value>
        /// The data template key of the adorner.
        /// </value>
        public object TemplateKey
        {
            get
            {
                return GetValue(TemplateKeyProperty);
            }
            set
            {
                SetValue(TemplateKeyProperty, value);
            }
        }

        /// <summary>
        /// Gets the element to be adorned.
        /// </summary>
        /// <value>
        /// The element to be adorned.
        /// </value>
        public FrameworkElement AdornedElement
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the binding set.
        /// </summary>
        /// <value>
        /// The binding set.
        /// </value>
        internal AdornerBindingSet BindingSet
        {
            get;
            set;
        }

        private Adorner _adorner;

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="AdornerBinding"/> class.
        /// </summary>
        public AdornerBinding() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdornerBinding"/> class.
        /// </summary>
        /// <param name="templateKey">
        /// The data template's key to use as adorner.
        /// </param>
        public AdornerBinding(object templateKey)
        {
            TemplateKey = templateKey;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdornerBinding"/> class.
        /// </summary>
        /// <param name="template">
        /// The data template to use as adorner.
        /// </param>
        public AdornerBinding(DataTemplate template)
        {
            Template = template;
        }
        #endregion

        /// <summary>
        /// An explicit Template wins over TemplateKey; the key is looked up only in application
        /// resources, so without a running Application nothing is attached.
        /// </summary>
        internal void Activate(FrameworkElement adornedElement)
        {
            Desactivate();
            AdornedElement = adornedElement;
            DataTemplate template = Template;
            if (template == null)
            {
                object templateKey = TemplateKey;
                Application application = Application.Current;
                if (templateKey == null || application == null ||
                    (template = application.TryFindResource(templateKey) as DataTemplate) == null)
                {
                    // Returning here leaves AdornedElement set with no adorner, so a later
                    // Desactivate still runs and simply clears the element.
                    return;
                }
            }
            // The template root must itself be an Adorner; any other content is dropped and the
            // binding stays inert.
            _adorner = template.LoadContent() as Adorner;
            if (_adorner == null)
            {
                return;
            }
            // The adorner binds against the object that holds the set, not the adorned element.
            // BindingSet must be assigned before this call, which the set's CheckItem does.
            _adorner.DataContext = BindingSet.AssociatedObject;
            AdornerCollection adorners = Adorner.GetAdorners(adornedElement);
            adorners.Add(_adorner);
        }

        internal void Desactivate()
        {
            // A binding that was never activated has nothing to remove, so repeated calls are
            // harmless.
            if (AdornedElement == null)
            {
                return;
            }
            if (_adorner != null)
            {
                // The adorner is removed through whatever layer collection now holds it, so this
                // still works if it was moved to another element's adorner layer.
                if (_adorner.AssociatedCollection != null)
                {
                    _adorner.AssociatedCollection.Remove(_adorner);
                }
                _adorner = null;
            }
            AdornedElement = null;
        }
    }

    #region AdornerBindingSet
    /// <summary>
    /// Specifies a collection of <see cref="AdornerBinding"/> objects.
    /// </summary>
    public class AdornerBindingSet : System.Collections.ObjectModel.ObservableCollection<AdornerBinding>
    {
        private DependencyObject _associatedObject;

        /// <summary>
        /// Instantiates a new collection object.
        /// </summary>
        public AdornerBindingSet() { }

        /// <summary>
        /// Used by GetBindings so an implicitly created set is bound to its owner from the start.
        /// </summary>
        internal AdornerBindingSet(DependencyObject associatedObject)
        {
            _associatedObject = associatedObject;
        }

        internal void Activate(FrameworkElement adornedElement)
        {
            if (adornedElement == null)
            {
                throw new ArgumentNullException("adornedElement");
            }
            // A set adorns at most one element at a time; reactivating on the same element is
            // allowed and activates every item again.
            if (AdornedElement != adornedElement && AdornedElement != null)
            {
                throw new InvalidOperationException(Resources.InvalidOperation_AdornerBindingAlreadyActivated);
            }
            // Adorners take their DataContext from the associated object, so activation without
            // one is refused.
            if (AssociatedObject == null)
            {
                throw new InvalidOperationException(Resources.InvalidOperation_AdornerBindingNotAssociated);
            }
            int index, count = Count;
            for (index = 0; index < count; index++)
            {
                Items[index].Activate(adornedElement);
            }
            // Stored after all items succeed, so an exception in an item leaves the set reported
            // as inactive.
            AdornedElement = adornedElement;
        }

        internal void Desactivate()
        {
            if (AdornedElement != null)
            {
                int index;
                // Items are deactivated in reverse of activation order.
                for (index = Count - 1; index > -1; index--)
                {
                    Items[index].Desactivate();
                }
                AdornedElement = null;
            }
        }

        /// <summary>
        /// Each binding may belong to only one set, and a binding added to an active set is
        /// activated at once on the set's element.
        /// </summary>
        private void CheckItem(AdornerBinding item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            // Ownership is claimed before the base insert, so a failing insert leaves the item
            // marked as attached.
            if (item.BindingSet != null)
            {
                throw new ArgumentException(Resources.ArgumentInvalid_AdornerBindingAlreadyAttached);
            }
            item.BindingSet = this;
            if (AdornedElement != null)
            {
                item.Activate(AdornedElement);
            }
        }

        /// <inheritdoc/>
        protected override void ClearItems()
        {
            // The base Clear does not go through RemoveItem, so every item is detached here first.
            int index;
            for (index = Count - 1; index > -1; index--)
            {
                AdornerBinding adornerBinding = Items[index];
                adornerBinding.Desactivate();
                adornerBinding.BindingSet = null;
            }
            base.ClearItems();
        }

        /// <inheritdoc/>
        protected override void InsertItem(int index, AdornerBinding item)
        {
            CheckItem(item);
            base.InsertItem(index, item);
        }

        /// <inheritdoc/>
        protected override void RemoveItem(int index)
        {
            AdornerBinding item = Items[index];
            item.Desactivate();
            item.BindingSet = null;
            base.RemoveItem(index);
        }

        /// <inheritdoc/>
        protected override void SetItem(int index, AdornerBinding item)
        {
            AdornerBinding oldItem = Items[index];
            // Replacing an item with itself is skipped; otherwise CheckItem would reject it as
            // already attached.
            if (item != oldItem)
            {
                // The new item is checked and activated before the old one is detached, so an
                // invalid item leaves the old one in place.
                CheckItem(item);
                oldItem.Desactivate();
                oldItem.BindingSet = null;
                base.SetItem(index, item);
            }
        }

        /// <summary>
        /// Gets the element to be adorned.
        /// </summary>
        /// <value>
        /// The element to be adorned.
        /// </value>
        public FrameworkElement AdornedElement
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the element that is the basis for the adorner bindings.
        /// </summary>
        /// <value>
        /// The element that is the basis for the adorner bindings.
        /// </value>
        public DependencyObject AssociatedObject
        {
            get
            {
                return _associatedObject;
            }
            // Changing the owner restarts the set: adorners are torn down and rebuilt on the same
            // element with the new DataContext. Setting null leaves the set inactive.
            internal set
            {
                if (_associatedObject != value)
                {
                    FrameworkElement adornedElement = AdornedElement;
                    Desactivate();
                    _associatedObject = value;
                    if (value != null && adornedElement != null)
                    {
                        Activate(adornedElement);
                    }
                }
            }
        }
    }
    #endregion
}
