/*
 * Serves as a WPF resource key that picks a property template by a DependencyProperty, a property
 * type and a target type, any of which may be left null. The key is set up through its setters and
 * frozen by EndInit, after which the setters throw. Equality and hashing use all three values, so
 * equally configured keys find the same resource.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Markup;
using Telranix.MediaExpert.Editor.Properties;

namespace Telranix.MediaExpert.Editor.PropertySystem
{
    [TypeConverter(typeof (TemplateKeyConverter))]
    [MarkupExtensionReturnType(typeof (PropertyTemplateKey))]
    public sealed class PropertyTemplateKey : ResourceKey, IEquatable<PropertyTemplateKey>, ISupportInitialize
    {
        private DependencyProperty _property;
        private Type _propertyType;
        private Type _targetType;

        public PropertyTemplateKey()
        {
        }

        public PropertyTemplateKey(DependencyProperty property)
        {
            if (property == null)
                throw new ArgumentNullException("property");

            // The constructor does not mark the key initialized, so its values can still be
            // changed until EndInit.
            _property = property;
        }

        public void BeginInit()
        {
            if (IsInitialized)
                throw new InvalidOperationException(Resources.InvalidOperation_ObjectInitialized);
        }

        public void EndInit()
        {
            if (IsInitialized)
                throw new InvalidOperationException(Resources.InvalidOperation_ObjectInitialized);

            IsInitialized = true;
        }

        public bool Equals(PropertyTemplateKey key)
        {
            // All three values must match, and null matches only null. For example, a key with
            // Property set and TargetType null differs from a key with the same Property and a
            // TargetType set.
            return key != null && key._property == _property && key._targetType == _targetType && _propertyType == key._propertyType;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as PropertyTemplateKey);
        }

        public override int GetHashCode()
        {
            // Combines the three hashes with XOR, treating null as 0, so keys that are equal under
            // Equals always hash alike.
            int hashCode = _property == null ? 0 : _property.GetHashCode();
            hashCode ^= _propertyType == null ? 0 : _propertyType.GetHashCode();
            hashCode ^= _targetType == null ? 0 : _targetType.GetHashCode();
            return hashCode;
        }

        public override Assembly Assembly
        {
            // Reports the assembly that defines this class, whatever assembly Property or
            // TargetType come from.
            get { return typeof(PropertyTemplateKey).Assembly; }
        }

        public bool IsInitialized { get; private set; }

        public DependencyProperty Property
        {
            get { return _property; }
            set
            {
                // Every setter refuses changes after EndInit, because changing a key already
                // stored in a resource dictionary would change its hash.
                if (IsInitialized)
                    throw new InvalidOperationException(Resources.InvalidOperation_ObjectInitialized);

                _property = value;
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

        public Type TargetType
        {
            get { return _targetType; }
            set
            {
                if (IsInitialized)
                    throw new InvalidOperationException(Resources.InvalidOperation_ObjectInitialized);

                _targetType = value;
            }
        }
    }
}
