/*
 * Describes a property definition backed by a WPF attached DependencyProperty and keeps every
 * registered definition in a process-wide registry. An entry is built in one of three ways: by
 * setting its properties and then calling EndInit (the ISupportInitialize path XAML uses), by
 * calling Register, or by wrapping an existing DependencyProperty in FromProperty. EndInit and
 * FromProperty fill two static dictionaries, one keyed by a name/namespace string and one by
 * DependencyProperty, and FindByName and FromProperty read them back. Once IsInitialized is set,
 * the definition setters refuse changes, and equality follows the wrapped DependencyProperty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;
using Telranix.MediaExpert.Editor.Properties;

namespace Telranix.MediaExpert.Editor.PropertySystem
{
    public sealed class PropertyEntry : ISupportInitialize, IEquatable<PropertyEntry>
    {
        /// <summary>
        /// Every read and write of both registries in this class happens while holding the lock on
        /// PropertiesByNameNamespace, which therefore also guards this dictionary.
        /// </summary>
        private static readonly Dictionary<DependencyProperty, PropertyEntry> PropertiesByDependencyProperty;
        private static readonly Dictionary<string, PropertyEntry> PropertiesByNameNamespace;

        /// <summary>
        /// EndInit, Register and FromProperty assign these backing fields directly, which skips the
        /// IsInitialized check in the public setters.
        /// </summary>
        private Object _defaultValue;
        private String _name;
        private String _namespace;
        private Type _ownerType;
        private PropertyMetadata _propertyMetadata;
        private Type _propertyType;
        private Object _templateKey;

        static PropertyEntry()
        {
            PropertiesByDependencyProperty = new Dictionary<DependencyProperty, PropertyEntry>();
            PropertiesByNameNamespace = new Dictionary<string, PropertyEntry>();
        }

        /// <summary>
        /// Only rejects a second initialization and changes no state, so EndInit works whether or
        /// not this is called first.
        /// </summary>
        public void BeginInit()
        {
            if (IsInitialized)
                throw new InvalidOperationException(Resources.InvalidOperation_ObjectInitialized);
        }

        public void EndInit()
        {
            if (IsInitialized)
                throw new InvalidOperationException(Resources.InvalidOperation_ObjectInitialized);

            if (string.IsNullOrEmpty(PropertyName))
                throw new InvalidOperationException("The Name property must be set.");

            // Exactly one of OwnerType and Namespace must be supplied: having both set throws
            // here, and having neither set throws on the next check.
            if (OwnerType != null && !string.IsNullOrEmpty(Namespace))
                throw new InvalidOperationException("Cannot set both OwnerType and Namespace property.");

            if (string.IsNullOrEmpty(Namespace) && OwnerType == null)
                throw new InvalidOperationException("The Namespace of the OwnerType property must be set.");

            // At most one of the two is missing at this point. A namespace-only entry gets
            // PropertyEntry as its owner, which marks it declarative, and an owner-only entry
            // takes the owner's assembly-qualified name as its namespace.
            if (OwnerType == null)
                OwnerType = typeof (PropertyEntry);

            if (string.IsNullOrEmpty(Namespace))
                Namespace = OwnerType.AssemblyQualifiedName;

            // A default carried by explicit metadata replaces any DefaultValue assigned before
            // EndInit.
            if (_propertyMetadata != null)
                DefaultValue = _propertyMetadata.DefaultValue;

            string key = GetKey(PropertyName, Namespace);

            PropertyEntry existingPropertyEntry;

            lock (PropertiesByNameNamespace)
            {
                // Only the first entry for a key registers a DependencyProperty and is stored;
                // PropertyType is required only in this case.
                if (!PropertiesByNameNamespace.TryGetValue(key, out existingPropertyEntry))
                {
                    if (PropertyType == null)
                        throw new InvalidOperationException("The PropertyType must be set.");

                    if (DependencyProperty == null)
                        DependencyProperty = DependencyProperty.RegisterAttached(OwnerType == typeof (PropertyEntry) ? key : PropertyName,
                                                                                 PropertyType, OwnerType,
                                                                                 _propertyMetadata ??
                                                                                 (DefaultValue == null
                                                                                      ? new PropertyMetadata()
                                                                                      : new PropertyMetadata(DefaultValue)));

                    PropertiesByNameNamespace.Add(key, this);
                    PropertiesByDependencyProperty.Add(DependencyProperty, this);
                }
                else
                {
                    // A later entry with an already registered key drops its own settings,
                    // including any PropertyType or metadata it was given, and copies the stored
                    // entry's. It then compares equal to that entry through the shared
                    // DependencyProperty, but it is not added to either dictionary, so lookups
                    // keep returning the first instance.
                    _defaultValue = existingPropertyEntry._defaultValue;
                    _name = existingPropertyEntry._name;
                    _namespace = existingPropertyEntry._namespace;
                    _ownerType = existingPropertyEntry._ownerType;
                    _propertyMetadata = existingPropertyEntry._propertyMetadata;
                    _propertyType = existingPropertyEntry._propertyType;
                    _templateKey = existingPropertyEntry._templateKey;
                    DependencyProperty = existingPropertyEntry.DependencyProperty;

                    if (PropertyType == null)
                        PropertyType = existingPropertyEntry.PropertyType;

                    if (DependencyProperty == null)
                        DependencyProperty = existingPropertyEntry.DependencyProperty;
                }
            }

            // Only DisplayName gets a fallback; Description stays null unless set.
            if (DisplayName == null)
                DisplayName = PropertyName;

            IsInitialized = true;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as PropertyEntry);
        }

        public bool Equals(PropertyEntry other)
        {
            // Entries are equal when they wrap the same DependencyProperty, so two entries that
            // are not yet initialized, both with a null DependencyProperty, also compare equal.
            return other != null && other.DependencyProperty == DependencyProperty;
        }

        internal static PropertyEntry FindByName(string name, string ns)
        {
            // An empty string is rejected here too, with the same ArgumentNullException as null.
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");

            if (string.IsNullOrEmpty(ns))
                throw new ArgumentNullException("ns");

            var key = GetKey(name, ns);

            PropertyEntry propertyEntry;

            // Yields null when no entry has been registered under that name and namespace.
            lock (PropertiesByNameNamespace)
                PropertiesByNameNamespace.TryGetValue(key, out propertyEntry);

            return propertyEntry;
        }

        public static PropertyEntry FromProperty(DependencyProperty property)
        {
            // The public overload only looks up, returning null for an unregistered property, and
            // never creates an entry.
            return FromProperty(property, false);
        }

        internal static PropertyEntry FromProperty(DependencyProperty property,
                                                   bool createIfNotExists,
                                                   string displayName = null,
                                                   string description = null,
                                                   object templateKey = null)
        {
            if (property == null)
                throw new ArgumentNullException("property");

            PropertyEntry propertyEntry;

            lock (PropertiesByNameNamespace)
            {
                PropertiesByDependencyProperty.TryGetValue(property, out propertyEntry);

                if (propertyEntry == null)
                {
                    if (createIfNotExists)
                    {
                        // The wrapper is marked initialized at once without going through EndInit.
                        // Its namespace is the owner's assembly-qualified name, so
                        // FindByName(property.Name, property.OwnerType.AssemblyQualifiedName)
                        // finds it afterwards.
                        propertyEntry = new PropertyEntry
                                            {
                                                _defaultValue = property.DefaultMetadata.DefaultValue,
                                                _name = property.Name,
                                                _namespace = property.OwnerType.AssemblyQualifiedName,
                                                _ownerType = property.OwnerType,
                                                _propertyMetadata = property.DefaultMetadata,
                                                _propertyType = property.PropertyType,
                                                _templateKey = templateKey,
                                                DependencyProperty = property,
                                                Description = description,
                                                DisplayName = displayName ?? property.Name,
                                                IsInitialized = true
                                            };

                        string key = GetKey(propertyEntry.PropertyName, propertyEntry.Namespace);

                        PropertiesByNameNamespace.Add(key, propertyEntry);
                        PropertiesByDependencyProperty.Add(property, propertyEntry);
                    }
                }
            }

            return propertyEntry;
        }

        public override int GetHashCode()
        {
            // Matches Equals: entries wrapping the same DependencyProperty hash alike, and every
            // entry without one hashes to 0.
            return DependencyProperty != null ? DependencyProperty.GetHashCode() : 0;
        }

        private static string GetKey(string name, string ns)
        {
            // Example: name "Volume" and namespace "Audio" give ">Audio:Volume<". For declarative
            // entries this same string is also the registered DependencyProperty name.
            return '>' + ns + ':' + name + '<';
        }

        public static bool IsDeclarativeProperty(DependencyProperty property)
        {
            // True only for properties that EndInit registered from a namespace without an owner
            // type, since those are the only ones given PropertyEntry as owner.
            return property != null && property.OwnerType == typeof (PropertyEntry);
        }

        public static PropertyEntry Register(string name, Type propertyType, Type ownerType,
                                             PropertyMetadata metadata = null, object templateKey = null,
                                             string displayName = null, string description = null)
        {
            if (String.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");

            if (propertyType == null)
                throw new ArgumentNullException("propertyType");

            if (ownerType == null)
                throw new ArgumentNullException("ownerType");

            // Namespace is left null so that EndInit derives it from ownerType. If that name and
            // owner were already registered, the returned entry adopts the stored definition and
            // the metadata, template key and type passed here are dropped.
            var pi = new PropertyEntry
                         {
                             Description = description,
                             DisplayName = displayName,
                             _name = name,
                             _ownerType = ownerType,
                             _propertyMetadata = metadata,
                             _propertyType = propertyType,
                             _templateKey = templateKey,
                         };

            pi.EndInit();

            return pi;
        }

        /// <summary>
        /// These methods follow the ShouldSerialize&lt;Name&gt; convention used by designers and
        /// XAML writers: declarative entries write out their full definition, while entries bound
        /// to a real owner type write OwnerType instead.
        /// </summary>
        public bool ShouldSerializeDefaultValue()
        {
            return OwnerType == typeof (PropertyEntry);
        }

        public bool ShouldSerializeDisplayName()
        {
            return OwnerType == typeof (PropertyEntry);
        }

        public bool ShouldSerializeDescription()
        {
            return OwnerType == typeof (PropertyEntry);
        }

        public bool ShouldSerializeNamespace()
        {
            return OwnerType == typeof (PropertyEntry);
        }

        public bool ShouldSerializeOwnerType()
        {
            return OwnerType != typeof (PropertyEntry);
        }

        public bool ShouldSerializePropertyType()
        {
            return OwnerType == typeof (PropertyEntry);
        }

        public bool ShouldSerializeTemplateKey()
        {
            return OwnerType == typeof (PropertyEntry);
        }

        public static bool operator ==(PropertyEntry x, PropertyEntry y)
        {
            // True when both are null or are the same instance; a null left side against a
            // non-null right side gives false, and a null right side reaches Equals, which returns
            // false.
            return ReferenceEquals(x, y) || (!ReferenceEquals(x, null) && x.Equals(y));
        }

        public static bool operator !=(PropertyEntry x, PropertyEntry y)
        {
            return !(x == y);
        }

        public object DefaultValue
        {
            get { return _defaultValue; }
            set
            {
                // Each definition setter throws once EndInit or FromProperty has marked the entry
                // initialized.
                if (IsInitialized)
                    throw new InvalidOperationException(Resources.InvalidOperation_ObjectInitialized);

                _defaultValue = value;
            }
        }

        /// <summary>
        /// Stays null until EndInit or FromProperty assigns it, which is why equality and hashing
        /// treat null as a shared value.
        /// </summary>
        public DependencyProperty DependencyProperty { get; private set; }

        [DefaultValue(null)]
        public string Description { get; set; }

        [DefaultValue(null)]
        public string DisplayName { get; set; }

        public bool IsInitialized { get; private set; }

        public string Namespace
        {
            get { return _namespace; }
            set
            {
                if (IsInitialized)
                    throw new InvalidOperationException(Resources.InvalidOperation_ObjectInitialized);

                _namespace = value;
            }
        }

        public Type OwnerType
        {
            get { return _ownerType; }
            set
            {
                if (IsInitialized)
                    throw new InvalidOperationException(Resources.InvalidOperation_ObjectInitialized);

                _ownerType = value;
            }
        }

        public string PropertyName
        {
            get { return _name; }
            set
            {
                if (IsInitialized)
                    throw new InvalidOperationException(Resources.InvalidOperation_ObjectInitialized);

                _name = value;
            }
        }

        public Type PropertyType
        {
            get { return _propertyType; }
            set
            {
                if (IsInitialized)
                    throw new InvalidOperationException(Resources.InvalidOperation_ObjectInitialized);

                _propertyType = value;
            }
        }

        [DefaultValue(null)]
        public object TemplateKey
        {
            get { return _templateKey; }
            set
            {
                if (IsInitialized)
                    throw new InvalidOperationException(Resources.InvalidOperation_ObjectInitialized);

                _templateKey = value;
            }
        }
    }
}
