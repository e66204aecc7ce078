/*
 * Gathers dependency property values from several target objects into one shared Freezable, so
 * that every target sees the same value and listeners get one change event. Each target is wrapped
 * in a TargetBinding. A TargetBinding reflects over its target for attributed properties, follows
 * the target's attached PropertyBinding set, and two-way binds the target's properties to its own
 * dependency properties. A change on any target passes from TargetBinding.OnPropertyChanged to
 * BindableObject.SetValue; BindableObject.OnPropertyChanged then writes the value to every
 * TargetBinding and raises PropertyChanged. Properties holds one PropertyEntry per dependency
 * property, shared by all targets. The attached Current property ties a BindableObject to one
 * source object, which becomes its Source and a target.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Telranix.MediaExpert.Editor.Helpers;
using Telranix.MediaExpert.Editor.Properties;

namespace Telranix.MediaExpert.Editor.PropertySystem
{
    /// <summary>
    /// Specifies a collection of <see cref="PropertyEntry"/> objects attached to a specific object.
    /// </summary>
    [RuntimeNameProperty("Name")]
    public sealed class BindableObject : Freezable, INamedObject
    {
        #region Autres

        /// <summary>
        /// Read-only view of the PropertyEntry objects exposed by the owner, keyed by their
        /// DependencyProperty; entries are added and removed only through the internal Add and
        /// Remove, which the TargetBindings call.
        /// </summary>
        internal sealed class PropertyCollection : ReadOnlyObservableCollection<PropertyEntry>
        {
            internal readonly BindableObject BindableObject;

            internal PropertyCollection(BindableObject bindableObject)
                : base(new System.Collections.ObjectModel.ObservableCollection<PropertyEntry>())
            {
                BindableObject = bindableObject;
            }

            /// <summary>
            /// Adds the entry only if no entry with the same DependencyProperty is present, so two
            /// targets exposing the same property yield one entry and the first one added is kept.
            /// </summary>
            internal void Add(PropertyEntry propertyEntry)
            {
                if (IndexOf(propertyEntry.DependencyProperty) == -1)
                {
                    Items.Add(propertyEntry);
                }
            }

            /// <summary>
            /// Linear scan from the end that compares DependencyProperty objects by reference;
            /// returns -1 when none matches.
            /// </summary>
            int IndexOf(DependencyProperty dependencyProperty)
            {
                for (int i = Items.Count - 1; i > -1; i--)
                {
                    if (Items[i].DependencyProperty == dependencyProperty)
                    {
                        return i;
                    }
                }
                return -1;
            }

            /// <summary>
            /// Removes whichever entry has the same DependencyProperty, which need not be the same
            /// PropertyEntry instance; does nothing when none matches.
            /// </summary>
            internal void Remove(PropertyEntry propertyEntry)
            {
                int index = IndexOf(propertyEntry.DependencyProperty);
                if (index > -1)
                {
                    Items.RemoveAt(index);
                }
            }
        }

        /// <summary>
        /// Specifies a collection of <see cref="TargetBinding"/> objects.
        /// </summary>
        public sealed class TargetBindingCollection : ReadOnlyObservableCollection<TargetBinding>
        {
            private readonly BindableObject _bindableObject;

            internal TargetBindingCollection(BindableObject bindableObject)
                : base(new System.Collections.ObjectModel.ObservableCollection<TargetBinding>())
            {
                _bindableObject = bindableObject;
            }

            /// <summary>
            /// Adds a <see cref="System.Windows.DependencyObject"/> to the collection.
            /// </summary>
            /// <param name="target">
            /// The <see cref="System.Windows.DependencyObject"/> to add.
            /// </param>
            /// <exception cref="ArgumentNullException">
            /// <paramref name="target"/> is <see langword="null"/>.
            /// </exception>
            public void Add(DependencyObject target)
            {
                if (target == null)
                {
                    throw new ArgumentNullException("target");
                }
                // A target already present is ignored, so adding the same object twice creates a
                // single TargetBinding; only a new target gets a TargetBinding, whose constructor
                // reflects over it and binds it.
                if (IndexOfTarget(target) == -1)
                {
                    Items.Add(new TargetBinding(_bindableObject, target));
                }
            }

            int IndexOfTarget(DependencyObject target)
            {
                for (int i = Items.Count - 1; i > -1; i--)
                {
                    if (Items[i].Target == target)
                    {
                        return i;
                    }
                }
                return -1;
            }

            /// <summary>
            /// Returns true after unbinding the first matching TargetBinding, and false when the
            /// target is not in the collection.
            /// </summary>
            internal bool Remove(DependencyObject target)
            {
                if (target == null)
                {
                    throw new ArgumentNullException("target");
                }
                for (int i = Items.Count - 1; i > -1; i--)
                {
                    TargetBinding targetBinding = Items[i];
                    if (targetBinding.Target == target)
                    {
                        // The item leaves the collection before Unbind, so
                        // ContainsPropertyInAnotherSet, which walks Targets, only considers the
                        // remaining targets when deciding whether a PropertyEntry is still needed.
                        Items.RemoveAt(i);
                        targetBinding.Unbind();
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Specifies a binding between a target property and a <see cref="PropertyEntry"/>.
        /// </summary>
        public sealed class TargetBinding : DependencyObject
        {
            private readonly BindableObject _bindableObject;


            /// <summary>
            /// Gets the target of the binding.
            /// </summary>
            /// <value>
            /// The target of the binding.
            /// </value>
            public DependencyObject Target { get; private set; }

            /// <summary>
            /// Identifies the <see cref="Bindings"/> dependency property.
            /// </summary>

            static readonly DependencyProperty BindingsProperty = DependencyProperty.Register(
                "Bindings",
                typeof(PropertyBindingSet),
                typeof(TargetBinding),
                new UIPropertyMetadata(OnBindingsChanged));

            

            /// <summary>
            /// Holds the bindings found by reflection on the target and is filled once at
            /// construction, while the set in BindingsProperty mirrors the target's attached
            /// PropertyBinding set and can be replaced.
            /// </summary>
            private readonly PropertyBindingSet _generatedBindings;
            /// <summary>
            /// Names a property whose next change must not be copied to the BindableObject;
            /// RemoveBindings sets it only around its ClearValue call.
            /// </summary>
            private DependencyProperty _ignoreProperty;
            /// <summary>
            /// Set by OnPropertyChanged when it forwards a value, letting AddBindings tell whether
            /// creating a binding already pushed the target's value to the owner.
            /// </summary>
            private bool _propertyChanged;

            #region Constructors
            internal TargetBinding(BindableObject bindableObject, DependencyObject target)
            {
                _bindableObject = bindableObject;
                Target = target;
                _generatedBindings = new PropertyBindingSet();
                // Order matters: the attributed properties are bound first, then the one-way
                // binding below delivers the target's attached set to OnBindingsChanged, which
                // binds that set's entries as well.
                AddAttributedPropertyBinding();
                // Mirrors the target's attached PropertyBinding.BindingsProperty into this
                // object's private BindingsProperty, so OnBindingsChanged sees every replacement
                // of the target's set.
                var path = new PropertyPath(PropertyBinding.BindingsProperty);
                var binding = new Binding
                {
                    Mode = BindingMode.OneWay,
                    Path = path,
                    Source = target
                };
                BindingOperations.SetBinding(this, BindingsProperty, binding);
            }
            #endregion

            /// <summary>
            /// Keeps each public property of the target that is backed by a public static
            /// DependencyProperty field named after the property plus "Property", e.g. a property
            /// Volume with a field VolumeProperty. A PropertyEntryAttribute creates a new entry,
            /// with display name and description read from resources. Otherwise a
            /// PropertyBindingAttribute looks up an existing entry by name. Properties with neither
            /// attribute, or whose lookup fails, are skipped.
            /// </summary>
            private void AddAttributedPropertyBinding()
            {
                DependencyObject target = Target;
                Type type = target.GetType();
                PropertyInfo[] propertyInfos = type.GetProperties();
                Dictionary<Assembly, ResourceManager> resourceManagerDictionary = null;
                int i;
                for (i = 0; i < propertyInfos.Length; i++)
                {
                    PropertyInfo propertyInfo = propertyInfos[i];
                    PropertyEntry propertyEntry;
                    Type reflectedType = propertyInfo.DeclaringType;
                    // GetField with these flags does not return static fields of base types, so
                    // the lookup uses the type that declares the property, where its field sits.
                    System.Reflection.FieldInfo fieldInfo = reflectedType.GetField(
                        propertyInfo.Name + "Property",
                        BindingFlags.Public | BindingFlags.Static);
                    if (fieldInfo == null || fieldInfo.FieldType != typeof(DependencyProperty))
                    {
                        continue;
                    }
                    // The field is static, so GetValue ignores the target argument.
                    var dependencyProperty = fieldInfo.GetValue(target) as DependencyProperty;
                    if (dependencyProperty == null)
                    {
                        continue;
                    }
                    PropertyEntryAttribute peAttribute =
                        ((PropertyEntryAttribute[])propertyInfo.GetCustomAttributes(typeof(PropertyEntryAttribute), false)).FirstOrDefault();
                    if (peAttribute == null)
                    {
                        PropertyBindingAttribute peBinding =
                            ((PropertyBindingAttribute[])propertyInfo.GetCustomAttributes(typeof(PropertyBindingAttribute), false)).FirstOrDefault();
                        // A binding attribute needs a Name and either a Namespace or an OwnerType;
                        // when both are given the Namespace wins, otherwise the owner type's
                        // assembly-qualified name serves as the namespace.
                        if (peBinding == null || String.IsNullOrEmpty(peBinding.Name) ||
                            (String.IsNullOrEmpty(peBinding.Namespace) && peBinding.OwnerType == null))
                        {
                            continue;
                        }
                        string ns = String.IsNullOrEmpty(peBinding.Namespace) ? peBinding.OwnerType.AssemblyQualifiedName : peBinding.Namespace;
                        propertyEntry = PropertyEntry.FindByName(peBinding.Name, ns);
                        if (propertyEntry == null)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        string displayName = null;
                        string description = null;
                        if (!String.IsNullOrEmpty(peAttribute.DisplayNameKey) ||
                            !String.IsNullOrEmpty(peAttribute.DescriptionKey))
                        {
                            // The dictionary is created only when some attribute asks for
                            // localized text, and it caches one ResourceManager per assembly so
                            // properties from the same assembly share it.
                            if (resourceManagerDictionary == null)
                            {
                                resourceManagerDictionary = new Dictionary<Assembly, ResourceManager>();
                            }
                            Assembly assembly = reflectedType.Assembly;
                            ResourceManager resourceManager;
                            if (!resourceManagerDictionary.TryGetValue(assembly, out resourceManager))
                            {
                                // The base name is the assembly's simple name plus
                                // ".Properties.Resources", e.g. an assembly named Sample gives
                                // Sample.Properties.Resources.
                                resourceManager = new ResourceManager(assembly.GetName().Name + ".Properties.Resources",
                                                                      assembly);
                                resourceManagerDictionary.Add(assembly, resourceManager);
                            }
                            if (!String.IsNullOrEmpty(peAttribute.DisplayNameKey))
                            {
                                // An empty key leaves the text null; GetString returns null when
                                // the key is not found in the resources.
                                displayName = resourceManager.GetString(peAttribute.DisplayNameKey);
                            }
                            if (!String.IsNullOrEmpty(peAttribute.DescriptionKey))
                            {
                                description = resourceManager.GetString(peAttribute.DescriptionKey);
                            }
                        }
                        propertyEntry = PropertyEntry.FromProperty(dependencyProperty, true,
                                                                   displayName, description, peAttribute.TemplateKey);
                    }
                   
                    var propertyBinding = new PropertyBinding
                    {
                        PropertyEntry = propertyEntry,
                        TargetProperty = dependencyProperty
                    };
                    // The binding is only recorded here; AddBindings runs once after the loop for
                    // the whole set.
                    _generatedBindings.Add(propertyBinding);
                }
                AddBindings(_generatedBindings);
            }

            /// <summary>
            /// Processes the bindings from last to first. For each one it registers the entry with
            /// the owner and two-way binds this object's property for that entry to the target's
            /// TargetProperty. The entry's DependencyProperty, not the target's, is the key under
            /// which values travel between TargetBinding and BindableObject.
            /// </summary>
            private void AddBindings(System.Collections.IList propertyBindings)
            {
                int count;
                var indexes = new object[1];
                for (count = propertyBindings.Count - 1; count > -1; count--)
                {
                    var propertyBinding = (PropertyBinding)propertyBindings[count];
                    PropertyEntry propertyEntry = propertyBinding.PropertyEntry;
                    _bindableObject._properties.Add(propertyEntry);
                    // Reset before binding: if SetBinding changes this object's value,
                    // OnPropertyChanged forwards it and sets the flag back to true.
                    _propertyChanged = false;
                    indexes[0] = propertyBinding.TargetProperty;
                    // "(0)" refers to the first path parameter, so the path names the target
                    // property by its DependencyProperty object instead of by a string.
                    var path = new PropertyPath("(0)", indexes);
                    var bind = new Binding
                    {
                        Mode = BindingMode.TwoWay,
                        Path = path,
                        Source = Target
                    };
                    BindingOperations.SetBinding(this, propertyEntry.DependencyProperty, bind);
                    // When binding produced no change, the current value is still written to the
                    // BindableObject, so the owner and through it every other target take this
                    // target's value.
                    if (!_propertyChanged)
                    {
                        //Force reevaluate property
                        _bindableObject.SetValue(propertyEntry.DependencyProperty, GetValue(propertyEntry.DependencyProperty));
                    }
                }
            }

            /// <summary>
            /// Tells whether a set other than bindingSet still binds the same DependencyProperty.
            /// It checks both the reflected set and the attached set of every target in Targets.
            /// RemoveBindings uses the answer to keep a shared PropertyEntry while another binding
            /// still needs it.
            /// </summary>
            private bool ContainsPropertyInAnotherSet(PropertyBindingSet bindingSet, PropertyBinding binding)
            {
                DependencyProperty dp = binding.PropertyEntry.DependencyProperty;
                for (int j = _bindableObject.Targets.Count - 1; j > -1; j--)
                {
                    TargetBinding targetBinding = _bindableObject.Targets[j];
                    if (targetBinding._generatedBindings != bindingSet)
                    {
                        for (int i = targetBinding._generatedBindings.Count - 1; i > -1; i--)
                        {
                            if (targetBinding._generatedBindings[i].PropertyEntry.DependencyProperty == dp)
                            {
                                return true;
                            }
                        }
                    }
                    // The attached set is compared by reference with bindingSet, so a set is never
                    // counted against itself.
                    System.Collections.Generic.IEnumerable<PropertyBinding> bindings = targetBinding.Bindings;
                    if (bindings != null && bindings != bindingSet)
                    {
                        foreach (PropertyBinding b in bindings)
                        {
                            if (b.PropertyEntry.DependencyProperty == dp)
                            {
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
                return false;
            }

            /// <summary>
            /// Keeps the bindings in step with edits to the target's attached set. On Reset the
            /// set's current items are bound again, while unbinding the old items on a clear is
            /// left to HandleBindingCollectionClearing.
            /// </summary>
            private void HandleBindingCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
            {
                switch (e.Action)
                {
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                        AddBindings(e.NewItems);
                        break;
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                        RemoveBindings((PropertyBindingSet)sender, e.OldItems);
                        break;
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                        RemoveBindings((PropertyBindingSet)sender, e.OldItems);
                        AddBindings(e.NewItems);
                        break;
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                        AddBindings((PropertyBindingSet)sender);
                        break;
                }
            }

            /// <summary>
            /// Handles the set's Clearing event by unbinding every item the set still holds,
            /// dropping entries no other set uses.
            /// </summary>
            private void HandleBindingCollectionClearing(object sender, EventArgs e)
            {
                var bindingSet = (PropertyBindingSet)sender;
                RemoveBindings(bindingSet, bindingSet);
            }

            /// <inheritdoc/>
            protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
            {
                base.OnPropertyChanged(e);
                // Changes to BindingsProperty are bookkeeping, and the property in _ignoreProperty
                // is being cleared by RemoveBindings, so neither is forwarded; the reference check
                // also drops notifications whose old and new values are the same object.
                if (e.Property == BindingsProperty ||
                    (e.Property == _ignoreProperty || e.NewValue == e.OldValue))
                {
                    return;
                }
                // Any other change, whether it comes from the target through the two-way binding
                // or from the BindableObject, is copied to the owner under the same
                // DependencyProperty. The owner writes it back to all targets, and since the value
                // then no longer changes, the round trip ends.
                _propertyChanged = true;
                _ignoreProperty = null;
                object value = e.NewValue;
                _bindableObject.SetValue(e.Property, value);
            }

            /// <summary>
            /// Walks the bindings from the last and removes each entry from the owner's Properties
            /// unless ContainsPropertyInAnotherSet finds it elsewhere. It then clears this object's
            /// value for the entry, which also removes the two-way binding to the target.
            /// </summary>
            private void RemoveBindings(PropertyBindingSet bindingSet, System.Collections.IList propertyBindings)
            {
                for (int i = propertyBindings.Count - 1; i > -1; i--)
                {
                    var propertyBinding = (PropertyBinding)propertyBindings[i];
                    if (!ContainsPropertyInAnotherSet(bindingSet, propertyBinding))
                    {
                        _bindableObject._properties.Remove(propertyBinding.PropertyEntry);
                    }
                    // Stops OnPropertyChanged from copying the cleared default value to the
                    // BindableObject, so the other targets keep their current value.
                    _ignoreProperty = propertyBinding.PropertyEntry.DependencyProperty;
                    ClearValue(propertyBinding.PropertyEntry.DependencyProperty);
                    _ignoreProperty = null;
                }
            }

            internal void Unbind()
            {
                // Clearing BindingsProperty first runs OnBindingsChanged with a null new set,
                // which unsubscribes from the attached set and unbinds its items; the reflected
                // set is unbound next.
                ClearValue(BindingsProperty);
                RemoveBindings(_generatedBindings, _generatedBindings);
            }

            /// <summary>
            /// The target's attached PropertyBinding set as mirrored by the one-way binding; null
            /// when the target has none.
            /// </summary>
            System.Collections.Generic.IEnumerable<PropertyBinding> Bindings
            {
                get
                {
                    return (System.Collections.Generic.IEnumerable<PropertyBinding>)GetValue(BindingsProperty);
                }
            }

            /// <summary>
            /// Moves the event subscriptions from the old set to the new one, unbinding all of the
            /// old set's items and binding all of the new set's, so a replacement of the target's
            /// attached set is reflected in full.
            /// </summary>
            private static void OnBindingsChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
            {
                object oldValue = e.OldValue;
                object newValue = e.NewValue;
                if (oldValue == newValue)
                {
                    return;
                }
                var bindingSetSource = (TargetBinding)o;
                var oldSet = (PropertyBindingSet)oldValue;
                var newSet = (PropertyBindingSet)newValue;
                if (oldSet != null)
                {
                    oldSet.Clearing -= bindingSetSource.HandleBindingCollectionClearing;
                    oldSet.CollectionChanged -= bindingSetSource.HandleBindingCollectionChanged;
                    bindingSetSource.RemoveBindings(oldSet, oldSet);
                }
                if (newSet == null)
                {
                    return;
                }
                newSet.Clearing += bindingSetSource.HandleBindingCollectionClearing;
                newSet.CollectionChanged += bindingSetSource.HandleBindingCollectionChanged;
                bindingSetSource.AddBindings(newSet);
            }
        }
        #endregion

        /// <summary>
        /// Identifies the <see cref="Current"/> attached dependency property.
        /// </summary>
        public static readonly DependencyProperty CurrentProperty = DependencyProperty.RegisterAttached(
            "Current",
            typeof(BindableObject),
            typeof(BindableObject),
            new UIPropertyMetadata(OnCurrentChanged));

        /// <summary>
        /// Returns the bindable source of the given target object.
        /// </summary>
        /// <param name="obj">
        /// The target object.
        /// </param>
        /// <return>
        /// The bindable source of the target.
        /// </return>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="obj"/> is <see langword="null"/>.
        /// </exception>
        public static BindableObject GetCurrent(DependencyObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            // When no BindableObject is set, one is created and stored; storing it runs
            // OnCurrentChanged, which makes obj its Source and a target, so this getter never
            // returns null.
            var source = obj.GetValue(CurrentProperty) as BindableObject;
            if (source == null)
            {
                source = new BindableObject();
                obj.SetValue(CurrentProperty, source);
            }
            return source;
        }

        /// <summary>
        /// Sets the bindable source to a target object.
        /// </summary>
        /// <param name="obj">
        /// The target object.
        /// </param>
        /// <param name="bindableObject">
        /// The bindable source.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="obj"/> is <see langword="null"/>.
        /// </exception>
        public static void SetCurrent(DependencyObject obj, BindableObject bindableObject)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            obj.SetValue(CurrentProperty, bindableObject);
        }
        /// <summary>
        /// Requires that a BindableObject belong to at most one source object and that a bound
        /// source is not set back to null. It then registers the source as a target and moves the
        /// DocumentItem change handler.
        /// </summary>
        private static void OnCurrentChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            object oldValue = e.OldValue;
            object newValue = e.NewValue;
            if (oldValue == newValue)
            {
                return;
            }
            var oldBindableObject = (BindableObject)oldValue;
            var newBindableObject = (BindableObject)newValue;
            // When the old object belonged to o, a null value is refused, and otherwise the new
            // object takes over all of the old one's targets; Targets.Add skips targets it already
            // has.
            if (oldBindableObject != null && oldBindableObject.Source == o)
            {
                if (newBindableObject == null)
                {
                    // Restoring the old value runs this callback again with the roles swapped
                    // before the exception leaves.
                    o.SetValue(e.Property, e.OldValue);
                    throw new InvalidOperationException("Cannot set the Current property on the BindableObject because the property is already assigned.");
                }
                foreach (TargetBinding targetBinding in oldBindableObject.Targets)
                {
                    newBindableObject.Targets.Add(targetBinding.Target);
                }
            }
            else
            {
                if (newBindableObject == null)
                {
                    return;
                }
                // An object already bound to a different source cannot be shared, so the previous
                // value is put back and the assignment fails.
                if (newBindableObject.Source != null && newBindableObject.Source != o)
                {
                    o.SetValue(e.Property, e.OldValue);
                    throw new InvalidOperationException("Cannot set an Associated BindableObject.");
                }
            }
            // o becomes the Source and then a target of its own BindableObject, so its
            // TargetBinding reflects over o and binds its properties.
            newBindableObject.Source = o;
            newBindableObject.Targets.Add(o);
            // Only DocumentItem sources get a handler, and it is moved from the old BindableObject
            // to the new one.
            var doc = o as DocumentItem;
            if (doc == null)
            {
                return;
            }

            if (oldBindableObject != null)
            {
                oldBindableObject.PropertyChanged -= doc.HandleBindableObjectPropertyChanged;
            }
            newBindableObject.PropertyChanged += doc.HandleBindableObjectPropertyChanged;
        }
        
        
        
        /// <summary>
        /// Shared by all TargetBindings, which add and remove entries directly; callers see it only
        /// through Properties.
        /// </summary>
        private readonly PropertyCollection _properties;

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="BindableObject"/> class.
        /// </summary>
        public BindableObject()
        {
            // Each instance, including those that CreateInstanceCore makes for Clone, is
            // registered with NameService.
            NameService.AddNamedObject(this);
            _properties = new PropertyCollection(this);
            Targets = new TargetBindingCollection(this);
        }

        #endregion

        /// <inheritdoc/>
        public new BindableObject Clone()
        {
            // Freezable cloning copies dependency property values into an instance from
            // CreateInstanceCore. Targets, Properties and Source are not dependency properties, so
            // the clone starts with the empty collections its constructor made and no Source.
            return (BindableObject)base.Clone();
        }

        /// <inheritdoc/>
        protected override Freezable CreateInstanceCore()
        {
            return new BindableObject();
        }

        /// <inheritdoc/>
        protected override bool FreezeCore(bool isChecking)
        {
            // Freezing is always allowed, with no sub-objects to check.
            return true;
        }


        /// <inheritdoc/>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            object oldValue = e.OldValue;
            object newValue = e.NewValue;
            // The reference comparison skips notifications in which old and new are the same
            // object.
            if (oldValue == newValue)
            {
                return;
            }
            

            int i;
            // Every target receives the value, including the one the change came from; a
            // TargetBinding forwards it again only if its own value changes, which ends the round
            // trip.
            for (i = Targets.Count - 1; i > -1; i--)
            {
                Targets[i].SetValue(e.Property, newValue);
            }

            if (PropertyChanged != null)
            {
                // Listeners receive the property with its old and new value in a struct; a
                // DocumentItem source is subscribed here by OnCurrentChanged.
                PropertyChanged(this, new BindableObjectPropertyChangedEventArgs(e.Property, oldValue, newValue));
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether object property changes are ignored.
        /// </summary>
        [DefaultValue("false")]
        public bool IgnoreObjectPropertyChanged
        {
            get;
            set;
        }

        /// <summary>
        /// Gets a name that can be used to identify the element in the XML element.
        /// </summary>
        /// <value>
        /// A name that can be used to identify the element in the XML element. The default is an empty string.
        /// </value>
        [DesignerSerializationOptions(DesignerSerializationOptions.SerializeAsAttribute)]
        [Localizability(LocalizationCategory.NeverLocalize)]
        [MergableProperty(false)]
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the collection of <see cref="TargetBinding"/> objects.
        /// </summary>
        /// <value>
        /// The collection of <see cref="TargetBinding"/> objects.
        /// </value>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TargetBindingCollection Targets
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the collection of <see cref="PropertyEntry"/> objects attached to the object.
        /// </summary>
        /// <value>
        /// The collection of <see cref="PropertyEntry"/> objects attached to the object.
        /// </value>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ReadOnlyObservableCollection<PropertyEntry> Properties
        {
            get
            {
                // The internal collection is handed out as its read-only base type, so callers
                // cannot add or remove entries.
                return _properties;
            }
        }

        /// <summary>
        /// Gets the source object.
        /// </summary>
        /// <value>
        /// The source object.
        /// </value>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DependencyObject Source { get; private set; }

        /// <summary>
        /// Specifies the method to be called when a property value changes.
        /// </summary>
        public event BindableObjectPropertyChangedEventHandler PropertyChanged;
    }
}
