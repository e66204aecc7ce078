/*
 * Provides custom System.Xaml type descriptions and a value serializer. NgmXamlType finds attached
 * properties by reflection and caches them on first lookup. NgmImageSourceXamlType reports its
 * type as constructible, unknown and public, and routes value serialization to
 * NgmImageSourceSerializer. That serializer writes each bitmap as a PNG part into the package held
 * by the schema context and puts only the file name into the markup. NgmSkipeableXamlType reports
 * itself the same way but exposes no members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Markup;
using System.ComponentModel;
using System.Windows;
using System.Reflection;
using System.Xaml;
using System.Xaml.Schema;
using System.IO.Packaging;
using System.IO;
using System.Windows.Media.Imaging;

namespace Telranix.MediaExpert.Editor.Helpers
{
    /// <summary>
    /// Exposes attached properties that follow the DependencyProperty-field plus static Get/Set
    /// convention.
    /// </summary>
    class NgmXamlType : XamlType
    {
        private Dictionary<string, XamlMember> _attachableMembers;

        public NgmXamlType(Type type, XamlSchemaContext context)
            : base(type, context)
        {
        }

        /// <summary>
        /// The cache is built once, on first lookup. For example, a public static
        /// DependencyProperty field "OpacityProperty" loses its 8-character "Property" suffix to
        /// become "Opacity", and it needs a public static GetOpacity method to be included.
        /// </summary>
        private void EnsureAttachableMembers()
        {
            if (_attachableMembers != null)
            {
                return;
            }

            _attachableMembers = new Dictionary<string, XamlMember>();

            FieldInfo[] fields = UnderlyingType.GetFields(BindingFlags.Public | BindingFlags.Static);
            for (int i = fields.Length - 1; i > -1; i--)
            {
                FieldInfo field = fields[i];
                if (field.FieldType != typeof(DependencyProperty))
                {
                    continue;
                }

                string name = field.Name;
                if (!name.EndsWith("Property"))
                {
                    continue;
                }

                name = name.Remove(name.Length - 8);
                MethodInfo getMethod = this.UnderlyingType.GetMethod("Get" + name, BindingFlags.Public | BindingFlags.Static);
                if (getMethod == null)
                {
                    continue;
                }

                // Getters marked with Hidden serialization visibility are left out, so those
                // attached properties are not listed.
                if (getMethod.GetCustomAttributes(true).OfType<DesignerSerializationVisibilityAttribute>().Any(a => a.Visibility == DesignerSerializationVisibility.Hidden))
                {
                    continue;
                }

                // The setter may be absent, in which case the member is created with a null
                // setter.
                MethodInfo setMethod = this.UnderlyingType.GetMethod("Set" + name, BindingFlags.Public | BindingFlags.Static);
                XamlMember attachableMember = new XamlMember(name, getMethod, setMethod, this.SchemaContext);
                _attachableMembers.Add(name, attachableMember);
            }
        }

        protected override XamlMember LookupAttachableMember(string name)
        {
            this.EnsureAttachableMembers();

            XamlMember result;
            // TryGetValue leaves result null for unknown names, so a missing attached member
            // returns null.
            this._attachableMembers.TryGetValue(name, out result);
            return result;
        }

        protected override IEnumerable<XamlMember> LookupAllAttachableMembers()
        {
            this.EnsureAttachableMembers();
            return this._attachableMembers.Values;
        }
    }

    class NgmImageSourceXamlType : XamlType
    {
        /// <summary>
        /// Reports constructible, unknown and public regardless of the underlying type. Value
        /// serialization is handled by NgmImageSourceSerializer, with string as the target type.
        /// </summary>
        public NgmImageSourceXamlType(Type underlyingType, XamlSchemaContext schemaContext) : base(underlyingType, schemaContext) { }
        protected override bool LookupIsConstructible() { return true; }
        protected override bool LookupIsUnknown() { return true; }
        protected override bool LookupIsPublic() { return true; }

        protected override XamlValueConverter<System.Windows.Markup.ValueSerializer> LookupValueSerializer()
        {
            return new XamlValueConverter<System.Windows.Markup.ValueSerializer>(typeof(NgmImageSourceSerializer), SchemaContext.GetXamlType(typeof(string)));
        }
    }

    sealed class NgmSkipeableXamlType : XamlType
    {
        internal NgmSkipeableXamlType(Type underlyingType, XamlSchemaContext schemaContext) : base(underlyingType, schemaContext) { }

        /// <summary>
        /// Returns null for members, attachable members and content wrappers, so the type adds no
        /// members or content wrappers of its own to the schema.
        /// </summary>
        protected override IEnumerable<XamlMember> LookupAllMembers()
        {
            return null;
        }

        protected override IEnumerable<XamlMember> LookupAllAttachableMembers()
        {
            return null;
        }

        protected override IList<XamlType> LookupContentWrappers()
        {
            return null;
        }

        protected override bool LookupIsConstructible()
        {
            return true;
        }

        protected override bool LookupIsUnknown()
        {
            return true;
        }

        protected override bool LookupIsPublic()
        {
            return true;
        }
    }

    /// <summary>
    /// Reports that it can convert in both directions for any value; writing converts a
    /// BitmapSource into a package part name.
    /// </summary>
    public class NgmImageSourceSerializer : ValueSerializer
    {
        public override bool CanConvertFromString(string value, IValueSerializerContext context)
        {
            return true;
        }

        public override bool CanConvertToString(object value, IValueSerializerContext context)
        {
            return true;
        }

        /// <summary>
        /// Needs a context that is an IXamlSchemaContextProvider whose schema context is an
        /// NgmXamlSchemaContext; the direct casts throw otherwise. It returns null when no package
        /// is attached.
        /// </summary>
        public override string ConvertToString(object value, IValueSerializerContext context){
            IXamlSchemaContextProvider provider = (IXamlSchemaContextProvider)context;
            NgmXamlSchemaContext sc = (NgmXamlSchemaContext)provider.SchemaContext;
            if (sc == null) return null;

            Package package = sc.Package;
            if (package == null) return null;

            // The index is incremented before naming, so with ImageIndex 0 the first image becomes
            // "ImageID1.png", stored under Images\ImageID1.png.
            sc.ImageIndex += 1;

            BitmapSource bs = (BitmapSource)value;

            MemoryStream stream = new MemoryStream();
            BitmapSourceHelper.SerializePng(bs, stream);

            string fileName = string.Format("ImageID{0}.{1}", sc.ImageIndex, "png");

            // Rewinds after writing the PNG so AddStream reads the stream from its start.
            stream.Position = 0;
            NgmDocumentHelper.AddStream(package, stream, string.Format("Images\\{0}", fileName));
            // Only the bare file name, without the Images folder, is written into the markup.
            return fileName;
        }
    }
}
