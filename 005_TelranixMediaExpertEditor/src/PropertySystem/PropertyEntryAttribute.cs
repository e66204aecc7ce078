// ReSharper disable CheckNamespace
namespace Telranix.MediaExpert.Editor.PropertySystem
// ReSharper restore CheckNamespace
{
    using System;

    /// <summary>
    /// Allowed on properties only, once per property, and not inherited by overriding properties in
    /// derived classes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public sealed class PropertyEntryAttribute : Attribute
    {
        /// <summary>
        /// The parameterless constructor sets nothing, so each key stays null unless it is named
        /// where the attribute is applied.
        /// </summary>
        public string DescriptionKey
        {
            get;
            set;
        }

        public string DisplayNameKey
        {
            get;
            set;
        }

        public string TemplateKey
        {
            get;
            set;
        }

        // ReSharper disable EmptyConstructor
        public PropertyEntryAttribute() { }
        // ReSharper restore EmptyConstructor
    }
}
