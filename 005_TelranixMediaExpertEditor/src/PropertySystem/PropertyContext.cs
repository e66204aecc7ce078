/*
 * Keeps one set of shared property values, stored as dependency properties on the context itself,
 * in step with any number of bound BindableObjects. Binding an object registers it, copies values
 * in the direction given by PropertyValueSource, subscribes to its value and property-list
 * changes, and records for each DependencyProperty a BoundProperty listing every object that
 * exposes it. A value set on the context is pushed to those objects in OnPropertyChanged, and a
 * value changed on an object comes back through SetValue, so one change fans out to all objects
 * sharing the property. For each bound property, and for each bound object whose type has a
 * template, a PropertyView built from a DataTemplate in the application resources is kept in
 * Views. Unbinding undoes the registrations, and the static and Update helpers use a
 * bind-then-unbind pair to copy values once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;

namespace Telranix.MediaExpert.Editor.PropertySystem
{
    public sealed class PropertyContext : DependencyObject
    {
        /// <summary>
        /// Registration record for one bound BindableObject; PropertyView holds its group view, or
        /// stays null when no template exists for the source's type.
        /// </summary>
        public sealed class BoundObject
        {
            internal BoundObject(BindableObject bindableObject)
            {
                BindableObject = bindableObject;
            }

            public BindableObject BindableObject { get; private set; }

            public PropertyView PropertyView { get; internal set; }


        }

        /// <summary>
        /// Exposed as read-only to callers, while the context edits it through the internal Add and
        /// Remove, which change the wrapped list directly.
        /// </summary>
        private sealed class BoundObjectCollection : ReadOnlyObservableCollection<BoundObject>
        {
            internal BoundObjectCollection() : base(new ObservableCollection<BoundObject>())
            {
            }

            internal void Add(BoundObject boundObject)
            {
                Items.Add(boundObject);
            }

            internal bool Remove(BoundObject boundObject)
            {
                return Items.Remove(boundObject);
            }
        }

        /// <summary>
        /// One entry per DependencyProperty across all bound objects; BoundObjects lists every
        /// bound object that currently exposes the property, and the entry is dropped when that
        /// list becomes empty.
        /// </summary>
        public sealed class BoundProperty
        {
            internal BoundProperty(PropertyEntry propertyEntry)
            {
                BoundObjects = new BoundObjectCollection();
                PropertyEntry = propertyEntry;
            }

            /// <summary>
            /// True as soon as one bound object has a DecoratorBase source.
            /// </summary>
            public bool IsEffectProperty()
            {
                for (var i = BoundObjects.Count - 1; i > -1; --i)
                {
                    var bindableObject = BoundObjects[i].BindableObject;
                    if ((bindableObject != null) &&
                        (bindableObject.Source is DecoratorBase))
                    {
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// True when one of the objects sharing this property also has a group view of its own.
            /// </summary>
            public bool IsPropertyInGroupedView()
            {
                for (var i = BoundObjects.Count - 1; i > -1; --i)
                {
                    if (BoundObjects[i].PropertyView != null)
                    {
                        return true;
                    }
                }
                return false;
            }

            public ReadOnlyObservableCollection<BoundObject> BoundObjects { get; private set; }

            public PropertyEntry PropertyEntry { get; private set; }

            public PropertyView PropertyView { get; internal set; }
        }

        /// <summary>
        /// View over a whole bound object; the value is the object's source, stored once when the
        /// view is created.
        /// </summary>
        public sealed class GroupPropertyView<T> : PropertyView
        {
            internal override void SetValue(object newValue)
            {
                Value = (T) newValue;
            }

            public T Value { get; private set; }
        }

        /// <summary>
        /// View over one shared property: SetValue is ignored because Value reads and writes the
        /// context's dependency property directly, so setting Value flows through OnPropertyChanged
        /// to every bound object.
        /// </summary>
        public sealed class SinglePropertyView<T> : PropertyView
        {
            internal override void SetValue(object newValue)
            {
            }

            public T Value
            {
                get { return (T) PropertyContext.GetValue(Property.DependencyProperty); }
                set { PropertyContext.SetValue(Property.DependencyProperty, value); }
            }
        }


        private readonly ObservableCollection<BoundObject> _boundObjects;
        private readonly ObservableCollection<BoundProperty> _boundProperties;
        /// <summary>
        /// While true, OnPropertyChanged does not push values back to objects whose own
        /// IgnoreObjectPropertyChanged is set; it is raised temporarily and restored in finally
        /// blocks so nested calls leave the outer state intact.
        /// </summary>
        private bool _ignoreObjectPropertyChanged;
        private readonly ObservableCollection<PropertyView> _views;
        /// <summary>
        /// Pool that hands out collection-view handles over _views.
        /// </summary>
        private ListCollectionViewPool _viewsCollectionViewPool;

        public PropertyContext()
        {
            _boundObjects = new ObservableCollection<BoundObject>();
            _boundProperties = new ObservableCollection<BoundProperty>();
            _views = new ObservableCollection<PropertyView>();
            _viewsCollectionViewPool = new ListCollectionViewPool();
            // Callers see read-only wrappers; only the context changes the underlying lists.
            BoundObjects = new ReadOnlyObservableCollection<BoundObject>(_boundObjects);
            BoundProperties = new ReadOnlyObservableCollection<BoundProperty>(_boundProperties);
            Views = new ReadOnlyObservableCollection<PropertyView>(_views);
        }

        /// <summary>
        /// For each entry, finds or creates the BoundProperty and adds the object to it. A new
        /// property gets its view created; for an existing one its view is removed and re-added,
        /// which moves it to the end of Views. Example: binding a second object that shares
        /// property P leaves one BoundProperty for P with two objects, and P's view moves last.
        /// </summary>
        private void AddBoundProperties(BoundObject boundObject, IList list)
        {
            for (var i = list.Count - 1; i > -1; --i)
            {
                var propertyEntry = (PropertyEntry) list[i];
                var index = IndexOfProperty(propertyEntry.DependencyProperty);
                BoundProperty boundProperty;
                if (index == -1)
                {
                    boundProperty = new BoundProperty(propertyEntry);
                    _boundProperties.Add(boundProperty);
                }
                else
                {
                    boundProperty = _boundProperties[index];
                }
                ((BoundObjectCollection) boundProperty.BoundObjects).Add(boundObject);
                if (index == -1)
                {
                    AddViewForBoundProperty(boundProperty);
                }
                else if (boundProperty.PropertyView != null)
                {
                    _views.Remove(boundProperty.PropertyView);
                    _views.Add(boundProperty.PropertyView);
                }
            }
        }

        /// <summary>
        /// Looks for a DataTemplate keyed by the source's runtime type in the current Application's
        /// resources; without one the object gets no group view. The view type
        /// GroupPropertyView&lt;source type&gt; is built by reflection.
        /// </summary>
        private void AddViewForBoundObject(BoundObject boundObject)
        {
            var boundType = boundObject.BindableObject.Source.GetType();
            var key = new PropertyTemplateKey {TargetType = boundType};

            var template = Application.Current.TryFindResource(key) as DataTemplate;
            if (template == null) return;

            var viewType = typeof (GroupPropertyView<>).MakeGenericType(boundType);
            var view = CreatePropertyView(viewType, template);
            view.BindableObject = boundObject.BindableObject;
            view.SetValue(boundObject.BindableObject.Source);
            boundObject.PropertyView = view;
            _views.Add(view);
        }

        /// <summary>
        /// Template lookup falls back in three steps: the entry's own TemplateKey, then a key for
        /// the DependencyProperty, then a key for the property type alone with Property cleared. If
        /// all three miss, the property has no view and its PropertyView stays null.
        /// </summary>
        private void AddViewForBoundProperty(BoundProperty boundProperty)
        {
            var entry = boundProperty.PropertyEntry;
            var propType = entry.PropertyType;

            var key = entry.TemplateKey;
            var template = key == null ? null : Application.Current.TryFindResource(key) as DataTemplate;
            if (template == null)
            {
                var dataKey = new PropertyTemplateKey(entry.DependencyProperty);
                template = Application.Current.TryFindResource(dataKey) as DataTemplate;
                if (template == null)
                {
                    dataKey.Property = null;
                    dataKey.PropertyType = propType;
                    template = Application.Current.TryFindResource(dataKey) as DataTemplate;
                    if (template == null)
                    {
                        return;
                    }
                }
            }
            var viewType = typeof (SinglePropertyView<>).MakeGenericType(propType);
            var propView = CreatePropertyView(viewType, template);
            propView.Property = entry;
            boundProperty.PropertyView = propView;
            propView.BoundProperty = boundProperty;
            _views.Add(propView);
        }

        /// <summary>
        /// Binds the specified element to this <see cref="PropertySystem.PropertyContext"/> instance.
        /// </summary>
        /// <param name="bindableObject">The <see cref="PropertySystem.BindableObject"/> to bind.</param>
        /// <param name="source">Defines how properties are instantiated/initialized.</param>
        /// <exception cref="ArgumentNullException"><paramref name="bindableObject"/> is <see langword="null"/>.</exception>
        public void BindElement(BindableObject bindableObject, PropertyValueSource source)
        {
            if (bindableObject == null)
            {
                throw new ArgumentNullException("bindableObject");
            }
            // Binding the same object twice is a no-op.
            if (ContainsBindableObject(bindableObject))
            {
                return;
            }
            var boundObject = new BoundObject(bindableObject);
            _boundObjects.Add(boundObject);
            AddViewForBoundObject(boundObject);

            // Values copied here may trigger OnPropertyChanged, which must honor the new object's
            // ignore flag too.
            var oldIgnoreFlag = _ignoreObjectPropertyChanged;
            _ignoreObjectPropertyChanged |= bindableObject.IgnoreObjectPropertyChanged;
            try
            {
                var properties = bindableObject.Properties;
                for (var i = properties.Count - 1; i > -1; --i)
                {
                    var dependencyProperty = properties[i].DependencyProperty;
                    // Context pushes the context's values into the object; any other source pulls
                    // the object's values into the context.
                    if (source == PropertyValueSource.Context)
                    {
                        bindableObject.SetValue(dependencyProperty, GetValue(dependencyProperty));
                    }
                    else
                    {
                        SetValue(dependencyProperty, bindableObject.GetValue(dependencyProperty));
                    }
                }
            }
            finally
            {
                _ignoreObjectPropertyChanged = oldIgnoreFlag;
            }
            // Subscriptions and BoundProperty entries are added only after the values have been
            // copied, so the copy loop above pushes values only to objects bound earlier, not back
            // into this one.
            bindableObject.PropertyChanged += HandleBindableObjectPropertyChanged;
            AddBoundProperties(boundObject, bindableObject.Properties);
            ((INotifyCollectionChanged) bindableObject.Properties).CollectionChanged += HandlePropertiesCollectionChanged;
        }

        /// <summary>
        /// Binds the specified element to this <see cref="PropertySystem.PropertyContext"/> instance.
        /// </summary>
        /// <param name="obj">The <see cref="System.Windows.DependencyObject"/> that has a current <see cref="PropertySystem.BindableObject"/>.</param>
        /// <param name="source">Defines how properties are instantiated/initialized.</param>
        /// <exception cref="ArgumentNullException"><paramref name="obj"/> is <see langword="null"/>.</exception>
        public void BindElement(DependencyObject obj, PropertyValueSource source)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            // A null result is rejected by the overload called next with ArgumentNullException.
            var bindableObject = BindableObject.GetCurrent(obj);
            BindElement(bindableObject, source);
        }

        /// <summary>
        /// Used for a Reset of an object's property list, before its current properties are added
        /// again.
        /// </summary>
        private void ClearBoundProperties(BoundObject boundObject)
        {
            for (var i = _boundProperties.Count - 1; i > -1; --i)
            {
                // Removes the object from every property and drops any property left with no
                // objects, together with its view in Views.
                if (((BoundObjectCollection) _boundProperties[i].BoundObjects).Remove(boundObject) && _boundProperties[i].BoundObjects.Count == 0)
                {
                    _views.Remove(_boundProperties[i].PropertyView);
                    _boundProperties.RemoveAt(i);
                }
            }
        }

        private bool ContainsBindableObject(BindableObject bindableObject)
        {
            return _boundObjects.Any(item => item.BindableObject == bindableObject);
        }

        /// <summary>
        /// The type must be a PropertyView subclass with a parameterless constructor, since it is
        /// created through Activator.
        /// </summary>
        private PropertyView CreatePropertyView(Type type, DataTemplate template)
        {
            var view = (PropertyView) Activator.CreateInstance(type);
            view.PropertyContext = this;
            view.Template = template;
            return view;
        }

        public ListCollectionViewHandle GetViewsCollectionViewHandle()
        {
            return _viewsCollectionViewPool.GetNewHandle(_views);
        }

        /// <summary>
        /// Copies the changed value from the object into the context, which then spreads it to the
        /// other bound objects.
        /// </summary>
        private void HandleBindableObjectPropertyChanged(BindableObject bindableObject,
                                                         BindableObjectPropertyChangedEventArgs e)
        {
            var oldIgnoreFlag = _ignoreObjectPropertyChanged;
            _ignoreObjectPropertyChanged |= bindableObject.IgnoreObjectPropertyChanged;
            try
            {
                SetValue(e.Property, e.NewValue);
            }
            finally
            {
                _ignoreObjectPropertyChanged = oldIgnoreFlag;
            }
        }

        /// <summary>
        /// Keeps BoundProperties in step with a bound object's property list: Replace is a remove
        /// followed by an add, Reset rebuilds from the full current list, and other actions change
        /// nothing.
        /// </summary>
        private void HandlePropertiesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var bindableObject = ((BindableObject.PropertyCollection) sender).BindableObject;
            var index = IndexOfBoundObject(bindableObject);
            var boundObject = _boundObjects[index];
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    AddBoundProperties(boundObject, e.NewItems);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    RemoveBoundProperties(boundObject, e.OldItems);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    RemoveBoundProperties(boundObject, e.OldItems);
                    AddBoundProperties(boundObject, e.NewItems);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    ClearBoundProperties(boundObject);
                    AddBoundProperties(boundObject, bindableObject.Properties);
                    break;
            }
        }

        /// <summary>
        /// Both lookups compare by reference and return -1 when nothing matches.
        /// </summary>
        private int IndexOfBoundObject(BindableObject bindableObject)
        {
            for (var i = _boundObjects.Count - 1; i > -1; --i)
            {
                if (_boundObjects[i].BindableObject == bindableObject)
                {
                    return i;
                }
            }
            return -1;
        }

        private int IndexOfProperty(DependencyProperty property)
        {
            for (var i = _boundProperties.Count - 1; i > -1; --i)
            {
                if (_boundProperties[i].PropertyEntry.DependencyProperty == property)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns early when old and new values are the same reference. Otherwise every bound
        /// object exposing the changed property receives the value, except that an object is
        /// skipped when both the context's ignore flag and the object's own flag are set. Every
        /// view showing that property is then told to refresh its Value.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            var newValue = e.NewValue;
            if (newValue == e.OldValue) return;

            for (var i = _boundProperties.Count - 1; i > -1; --i)
            {
                var boundProperty = _boundProperties[i];
                if (boundProperty.PropertyEntry.DependencyProperty != e.Property) continue;
                var boundObjects = boundProperty.BoundObjects;
                for (var j = boundObjects.Count - 1; j > -1; --j)
                {
                    var boundObject = boundObjects[j];
                    if (!_ignoreObjectPropertyChanged || !boundObject.BindableObject.IgnoreObjectPropertyChanged)
                    {
                        boundObject.BindableObject.SetValue(e.Property, newValue);
                    }
                }
            }
            for (var i = _views.Count - 1; i > -1; --i)
            {
                var propertyView = _views[i];
                if ((propertyView.Property != null) &&
                    (propertyView.Property.DependencyProperty == e.Property))
                {
                    propertyView.RaiseValuePropertyChanged();
                }
            }
        }

        /// <summary>
        /// Detaches the object from each listed property that is tracked and actually holds it. If
        /// other objects still share the property, its view moves to the end of Views; if none
        /// remain, the property and its view are dropped.
        /// </summary>
        private void RemoveBoundProperties(BoundObject boundObject, IList list)
        {
            for (var i = list.Count - 1; i > -1; --i)
            {
                var index = IndexOfProperty(((PropertyEntry) list[i]).DependencyProperty);
                if (index == -1) continue;
                var boundProperty = _boundProperties[index];
                if (!((BoundObjectCollection) boundProperty.BoundObjects).Remove(boundObject)) continue;
                if (boundProperty.BoundObjects.Count != 0)
                {
                    if (boundProperty.PropertyView == null) continue;
                    _views.Remove(boundProperty.PropertyView);
                    _views.Add(boundProperty.PropertyView);
                    continue;
                }
                _boundProperties.RemoveAt(index);
                if (boundProperty.PropertyView == null) continue;
                _views.Remove(boundProperty.PropertyView);
            }
        }

        /// <summary>
        /// Unbinds the specified element from this <see cref="PropertySystem.PropertyContext"/> instance.
        /// </summary>
        /// <param name="bindableObject">The <see cref="PropertySystem.BindableObject"/> to unbind.</param>
        /// <exception cref="ArgumentNullException"><paramref name="bindableObject"/> is <see langword="null"/>.</exception>
        public void UnbindElement(BindableObject bindableObject)
        {
            if (bindableObject == null)
            {
                throw new ArgumentNullException("bindableObject");
            }
            var index = IndexOfBoundObject(bindableObject);
            if (index == -1)
            {
                return;
            }
            var boundObject = _boundObjects[index];
            _boundObjects.RemoveAt(index);
            bindableObject.PropertyChanged -= HandleBindableObjectPropertyChanged;
            ((INotifyCollectionChanged) bindableObject.Properties).CollectionChanged -= HandlePropertiesCollectionChanged;
            RemoveBoundProperties(boundObject, bindableObject.Properties);
            if (boundObject.PropertyView != null)
            {
                _views.Remove(boundObject.PropertyView);
            }
        }

        /// <summary>
        /// Unbinds the specified element from this <see cref="PropertySystem.PropertyContext"/> instance.
        /// </summary>
        /// <param name="obj">The <see cref="System.Windows.DependencyObject"/> that has a current <see cref="PropertySystem.BindableObject"/>.</param>
        /// <exception cref="ArgumentNullException"><paramref name="obj"/> is <see langword="null"/>.</exception>
        public void UnbindElement(DependencyObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            // Reads the attached value directly, and does nothing when the object has none.
            var bindableObject = obj.GetValue(BindableObject.CurrentProperty) as BindableObject;
            if (bindableObject != null)
            {
                UnbindElement(bindableObject);
            }
        }

        /// <summary>
        /// Copies the property values from the bindable object to all of the bindable objects contained by this property context.
        /// </summary>
        /// <param name="obj">The <see cref="System.Windows.DependencyObject"/> that has a current <see cref="PropertySystem.BindableObject"/>.</param>
        /// <param name="source">Defines how properties are instantiated/initialized.</param>
        public void UpdateProperties(DependencyObject obj, PropertyValueSource source)
        {
            if (obj != null)
            {
                UpdateProperties(BindableObject.GetCurrent(obj), source);
            }
        }

        /// <summary>
        /// Copies the property values from the bindable object to all of the bindable objects contained by this property context.
        /// </summary>
        /// <param name="bindableObject">The <see cref="PropertySystem.BindableObject"/> to copy from.</param>
        /// <param name="source">Defines how properties are instantiated/initialized.</param>
        public void UpdateProperties(BindableObject bindableObject, PropertyValueSource source)
        {
            if ((bindableObject == null) || ContainsBindableObject(bindableObject))
            {
                return;
            }
            BindElement(bindableObject, source);
            UnbindElement(bindableObject);
        }

        /// <summary>
        /// Resets all of the properties belonging to an element to their default values.
        /// </summary>
        /// <param name="obj">The <see cref="System.Windows.DependencyObject"/> that has a current <see cref="PropertySystem.BindableObject"/>.</param>
        public static void UpdatePropertiesToDefault(DependencyObject obj)
        {
            if (obj != null)
            {
                UpdatePropertiesToDefault(BindableObject.GetCurrent(obj));
            }
        }

        /// <summary>
        /// Resets all of the properties of a <see cref="PropertySystem.BindableObject"/> to their default values.
        /// </summary>
        /// <param name="bindableObject">The <see cref="PropertySystem.BindableObject"/> to update.</param>
        public static void UpdatePropertiesToDefault(BindableObject bindableObject)
        {
            if (bindableObject == null)
            {
                return;
            }
            var context = new PropertyContext();
            context.BindElement(bindableObject, PropertyValueSource.Context);
            context.UnbindElement(bindableObject);
        }

        public ReadOnlyObservableCollection<BoundObject> BoundObjects { get; private set; }

        public ReadOnlyObservableCollection<BoundProperty> BoundProperties { get; private set; }

        /// <summary>
        /// Gets a collection of <see cref="PropertySystem.PropertyView"/> instances for every property that is currently
        /// bound to this <see cref="PropertySystem.PropertyContext"/> instance.
        /// </summary>
        public ReadOnlyObservableCollection<PropertyView> Views { get; private set; }
    }
}
