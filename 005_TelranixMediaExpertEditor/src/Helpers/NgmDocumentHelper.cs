/*
 * Saves and loads documents as OPC packages: the object graph goes as XAML into a Document.xaml
 * part and a WMP-encoded thumbnail into Images\FullThumbnail.png. Serialize walks the graph with a
 * XamlObjectReader through WriteObject. WriteObject declares each namespace once, turns repeated
 * named instances into Reference nodes, drops types marked skippable and appends attached
 * properties through WriteAttachedProperties. Deserialize reads the part back and, instead of
 * building bitmap objects from XAML, decodes image parts under Images\ named by their node value.
 * Both directions use NgmXamlSchemaContext, which caches one XamlType per CLR type.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Markup.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xaml;
using System.Xml;

#endregion

namespace Telranix.MediaExpert.Editor.Helpers
{
    /// <summary>
    /// Schema context bound to one package; it substitutes custom XamlType subclasses for image
    /// sources and for a type the writer has to drop.
    /// </summary>
    public class NgmXamlSchemaContext : XamlSchemaContext
    {
        /// <summary>
        /// Each CLR type maps to a single XamlType instance, which WriteObject relies on when
        /// testing whether reader.Type is an NgmSkipeableXamlType.
        /// </summary>
        private readonly Dictionary<Type, XamlType> _dic;

		public NgmXamlSchemaContext(Package package)
        {
	        Package = package;
			_dic = new Dictionary<Type, XamlType>();
        }

        public override XamlType GetXamlType(Type type)
        {
            XamlType result;
            if (_dic.TryGetValue(type, out result))
                return result;

            // Checked in order: any ImageSource subclass, then the type called ImplicitInputBrush
            // (matched by name only), then the default lookup.
            if (type.IsSubclassOf(typeof(ImageSource)))
                result = new NgmImageSourceXamlType(type, this);
            else if (type.Name == "ImplicitInputBrush") // To remove in the saving of the resource in a different dict.
                result = new NgmSkipeableXamlType(type, this);
            else
                result = base.GetXamlType(type);

            // Stored after the miss so later lookups for the same type return this same instance.
            _dic.Add(type, result);
            return result;
        }

        public int ImageIndex { get; set; }

		public Package Package { get; private set; }
    }

    public static class NgmDocumentHelper
    {
		
        /// <summary>
        /// Copies a file from disk into a root-level part named after the file name alone,
        /// replacing any part of that name; directory components are dropped, so two files with the
        /// same name overwrite each other.
        /// </summary>
        public static void AddFile(this Package package, string fileToAdd)
        {
            string partPath = ".\\" + Path.GetFileName(fileToAdd);
            var uri = PackUriHelper.CreatePartUri(new Uri(partPath, UriKind.Relative));
            if (package.PartExists(uri)) // if file already exists, remove the file and overwrite it
            {
                package.DeletePart(uri);
            }
            // Part created with an empty content type and normal compression.
            var part = package.CreatePart(uri, "", CompressionOption.Normal);
            using (var fileStream = new FileStream(fileToAdd, FileMode.Open, FileAccess.Read))
            {
                if (part != null)
                {
                    using (var stream = part.GetStream())
                    {
                        fileStream.Position = 0;
                        fileStream.CopyStream(stream);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the stream's whole content into a part named nameOfStreamToAdd, replacing any
        /// existing part; the source is rewound to position 0, so it has to be seekable, and it is
        /// not disposed here.
        /// </summary>
        public static void AddStream(this Package package, Stream stream, string nameOfStreamToAdd)
        {
			string partPath = string.Format(".\\{0}", nameOfStreamToAdd);
            var uri = PackUriHelper.CreatePartUri(new Uri(partPath, UriKind.Relative));
            if (package.PartExists(uri)) // if file already exists, remove the file and overwrite it
            {
                package.DeletePart(uri);
            }

			// Maximum compression, unlike AddFile.
			var part = package.CreatePart(uri, "", CompressionOption.Maximum);
            if (part != null)
            {
                using (var packageStream = part.GetStream())
                {
                    stream.Position = 0;
                    stream.CopyStream(packageStream);
                }
            }
        }

        /// <summary>
        /// Rebuilds an object graph from a XAML part by copying nodes to a XamlObjectWriter.
        /// Objects deriving from BitmapSource are not constructed from XAML: their StartObject,
        /// members and EndObject are suppressed. Their Value is used as a file name under Images\,
        /// and that part is decoded and written as a finished BitmapSource value.
        /// </summary>
        public static object Deserialize(Package package, string partName)
        {
            Stream stream = package.GetStreamPart(partName);
            // Duplicate member assignments in the XAML are accepted rather than rejected.
            var settings = new XamlObjectWriterSettings { SkipDuplicatePropertyCheck = true };
            // CheckCharacters false lets characters outside the XML character range through,
            // matching the writer settings in Serialize.
            using (var customNameScope = new NameService())
            using (var reader = XmlReader.Create(stream, new XmlReaderSettings { CheckCharacters = false }))
            using (var xamlReader = new XamlXmlReader(reader, new NgmXamlSchemaContext(package)))
            using (var xamlWriter = new XamlObjectWriter(xamlReader.SchemaContext, settings))
            {
                // True while inside a BitmapSource object being replaced; every StartObject resets
                // it and EndObject clears it.
                bool bit = false;
                while (xamlReader.Read())
                {
                    var type = xamlReader.Type;
                    switch (xamlReader.NodeType)
                    {
                        case XamlNodeType.NamespaceDeclaration:
                            xamlWriter.WriteNode(xamlReader);
                            break;

                        case XamlNodeType.StartObject:
                            bit = false;
                            // The writer never sees the bitmap's StartObject, so the value written
                            // below lands on the enclosing member; a bitmap node whose value is
                            // img3.png becomes the decoded image of part Images\img3.png.
                            if (!type.UnderlyingType.IsSubclassOf(typeof (BitmapSource)))
                            {
                                xamlWriter.WriteNode(xamlReader);
                            }
                            else
                            {
                                bit = true;
                            }
                            break;

                        case XamlNodeType.GetObject:
                            xamlWriter.WriteNode(xamlReader);
                            break;

                        case XamlNodeType.EndObject:
                            if (!bit)
                            {
                                xamlWriter.WriteNode(xamlReader);
                            }
                            bit = false;
                            break;

                        case XamlNodeType.StartMember:
                            if (!bit)
                            {
                                xamlWriter.WriteNode(xamlReader);
                            }
                            break;

                        case XamlNodeType.Value:
                            if (bit)
                            {
                                using (var image = package.GetStreamPart(string.Format("Images\\{0}", xamlReader.Value)))
                                {
                                    // The part is copied into memory and rewound so the decoder
                                    // gets a seekable stream positioned at the start.
                                    var imgMemoryStream = new MemoryStream();
                                    image.CopyStream(imgMemoryStream);
                                    imgMemoryStream.Position = 0;
                                    BitmapSource bts = BitmapSourceHelper.DecodeImage(imgMemoryStream);
                                    xamlWriter.WriteValue(bts);
                                }
                            }
                            else
                            {
                                xamlWriter.WriteNode(xamlReader);
                            }
                            break;

                        case XamlNodeType.EndMember:
                            if (!bit)
                            {
                                xamlWriter.WriteNode(xamlReader);
                            }
                            break;
                    }
                }
                // Result is the root object once every node has been written.
                return xamlWriter.Result;
            }
        }

        /// <summary>
        /// Opens the named part; Package.GetPart throws if no such part exists. The caller owns and
        /// disposes the returned stream.
        /// </summary>
        public static Stream GetStreamPart(this Package package, string partName)
        {
            Uri uri = PackUriHelper.CreatePartUri(new Uri(partName, UriKind.Relative));
            PackagePart imageFilePart = package.GetPart(uri);
            Stream imageStream = imageFilePart.GetStream();
            return imageStream;
        }

        /// <summary>
        /// Opens the package read-only and deserializes it; any failure, such as a missing part or
        /// a bad XAML node, is rethrown as FileFormatException with the original as inner
        /// exception.
        /// </summary>
        public static Document Load(Stream stream)
        {
            try
            {
                using (Package package = Package.Open(stream, FileMode.Open, FileAccess.Read))
                {
                    return LoadInternal(package);
                }
            }
            catch (Exception exception)
            {
                throw new FileFormatException("Invalid file format.", exception);
            }
        }

		/// <summary>
		/// Decodes the first frame of the stored thumbnail with the same WMP codec SaveInternal
		/// uses to write it.
		/// </summary>
		public static BitmapSource LoadFullThumbnail(Package package)
		{
            if (package == null)
                throw new ArgumentNullException("package");

			// Load stream
			using (Stream imageStream = package.GetStreamPart(@"Images\FullThumbnail.png"))
			{
				// decode
				var wbd = new WmpBitmapDecoder(imageStream, BitmapCreateOptions.None, BitmapCacheOption.None);

				// and server a fozen WB.
				var wb = new WriteableBitmap(wbd.Frames[0]);
				// WriteableBitmap copies the decoded pixels while the part stream is still open,
				// so the result stays valid after disposal; freezing makes it usable from other
				// threads.
				wb.Freeze();

				return wb;
			}
		}

        public static Document LoadInternal(Package package)
        {
            // The root of Document.xaml has to deserialize to a Document, otherwise the cast
            // throws.
            return (Document) Deserialize(package, "Document.xaml");
        }

        /// <summary>
        /// Creates a new package over the stream; disposing the package at the end of the using
        /// writes all parts into the stream.
        /// </summary>
        public static void Save(Document document, Stream stream, BitmapSource bitmapSource = null)
        {
            using (Package package = Package.Open(stream, FileMode.Create))
            {
                SaveInternal(document, package, bitmapSource);
            }
        }

        /// <summary>
        /// Writes Document.xaml first, then the thumbnail; when no bitmap is supplied the document
        /// is rasterized at its own DPI.
        /// </summary>
        private static void SaveInternal(Document document, Package package, BitmapSource bitmapSource)
        {
            // Serialization of the Xaml
            Serialize(document, package, "Document.xaml");

            using (var thumb = new MemoryStream())
            {
                // We have to do this when the picturemode is full but the user didn't click on post processing page. The thumbnail will be black otherwise.
                if (bitmapSource == null)
                    bitmapSource = BitmapSourceHelper.Rasterize(document, null, document.DpiX, document.DpiY);

                // Compression of the thumbnail use to create a thumbnail Cache on Windows
                var bitmapEncoder = new WmpBitmapEncoder { QualityLevel = 50 };
                // Single-frame WMP encoding at quality level 50; LoadFullThumbnail reads it back
                // with the matching decoder.
                bitmapEncoder.Frames.Add(BitmapFrame.Create(bitmapSource));
                bitmapEncoder.Save(thumb);

                thumb.Position = 0;

                // Add thumbnail to the package
                package.AddStream(thumb, "Images\\FullThumbnail.png");
            }
        }

        /// <summary>
        /// Serializes obj as XAML into the part partName. The namespace and named-object caches
        /// live only for this call, so references resolve within one part.
        /// </summary>
        public static void Serialize(object obj, Package package, string partName)
        {
            var context = new NgmXamlSchemaContext(package);
            // Indented output without an XML declaration; character checking is off so values with
            // characters invalid in XML are still written.
            var settings = new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true, NewLineOnAttributes = false, CheckCharacters = false};
            var memoryStream = new MemoryStream();
            // The XML writer has to be disposed, flushing its buffer, before the memory stream is
            // rewound and copied into the package.
            using (var writer = XmlWriter.Create(memoryStream, settings))
            using (var xamlWriter = new XamlXmlWriter(writer, context))
            {
                var namespaceCache = new Dictionary<string, NamespaceDeclaration>();
                var objectCache = new Dictionary<object, string>();

                WriteObject(obj, xamlWriter, namespaceCache, objectCache);
            }

            memoryStream.Position = 0;
            package.AddStream(memoryStream, partName);
        }

        /// <summary>
        /// Writes attached properties of a DependencyObject as attachable members; BitmapSource
        /// instances and non-DependencyObjects are skipped. A property is written only when it has
        /// a DependencyProperty and is not marked DesignerSerializationVisibility.Hidden. Its owner
        /// also needs a public static Get&lt;Name&gt; method taking one DependencyObject-compatible
        /// parameter that is not marked Hidden either.
        /// </summary>
        private static void WriteAttachedProperties(object instance, System.Xaml.XamlWriter writer, Dictionary<string, NamespaceDeclaration> namespaceCache, Dictionary<object, string> objectCache)
        {
            var dependencyObject = instance as DependencyObject;

            if (dependencyObject == null || instance is BitmapSource)
                return;

            MarkupObject markupObject = MarkupWriter.GetMarkupObjectFor(dependencyObject);
            foreach (MarkupProperty markupProperty in markupObject.Properties)
            {
                if (markupProperty.IsAttached)
                {
                    DependencyProperty dp = markupProperty.DependencyProperty;
                    if (dp != null)
                    {
                        if (!markupProperty.Attributes.OfType<DesignerSerializationVisibilityAttribute>().Any((a) => a.Visibility == DesignerSerializationVisibility.Hidden))
                        {
                            string metName = "Get" + dp.Name;
                            IEnumerable<MethodInfo> m = dp.OwnerType.GetMethods(BindingFlags.Public | BindingFlags.Static)
                                .Where((mm) => mm.Name == metName)
                                .Select((mm) => new { mm, parameters = mm.GetParameters() })
                                .Where(a => a.parameters.Length == 1 && typeof (DependencyObject).IsAssignableFrom(a.parameters[0].ParameterType))
                                .Select((a) => a.mm);
                            MethodInfo getter = m.FirstOrDefault();

                            if (getter != null)
                            {
                                // Check that the getter is authorize to serialization
                                if (!getter.GetCustomAttributes(false).OfType<DesignerSerializationVisibilityAttribute>().Any((a) => a.Visibility == DesignerSerializationVisibility.Hidden))
                                {
                                    // The value is read straight from the dependency property, not
                                    // through the getter found above.
                                    object value = dependencyObject.GetValue(dp);
                                    var xamlMember = new XamlMember(dp.Name, writer.SchemaContext.GetXamlType(dp.OwnerType), true);
                                    writer.WriteStartMember(xamlMember);
                                    // Objects are written recursively with the shared caches so
                                    // names and namespaces stay consistent; strings and null are
                                    // written as plain values.
                                    if (value != null && !(value is string))
                                        WriteObject(value, writer, namespaceCache, objectCache);
                                    else
                                        writer.WriteValue(value);
                                    writer.WriteEndMember();
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies nodes from a XamlObjectReader over instance to writer. The stack holds the
        /// instance of each open object (null for markup extensions and GetObject nodes). EndObject
        /// uses it to know whose attached properties to append, and a Name value uses it to know
        /// which object it names.
        /// </summary>
        private static void WriteObject(object instance, System.Xaml.XamlWriter writer, Dictionary<string, NamespaceDeclaration> namespaceCache, Dictionary<object, string> objectCache)
        {
            using (var reader = new XamlObjectReader(instance, writer.SchemaContext))
            {
                var stack = new Stack<object>();
                var isName = false;
                var hasCurrentNode = false;
                // hasCurrentNode means a Skip already moved the reader onto a node not yet
                // handled, so that node is processed without another Read.
                while (hasCurrentNode || reader.Read())
                {
                    hasCurrentNode = false;
                    switch (reader.NodeType)
                    {
                        case XamlNodeType.NamespaceDeclaration:
                            NamespaceDeclaration ns;
                            // Namespaces are keyed by URI and declared once per serialization;
                            // later declarations of the same URI are dropped.
                            if (!namespaceCache.TryGetValue(reader.Namespace.Namespace, out ns))
                            {
                                ns = reader.Namespace;
                                namespaceCache.Add(reader.Namespace.Namespace, ns);
                                writer.WriteNamespace(ns);
                            }
                            break;

                        case XamlNodeType.StartObject:
                            string name;
                            // A skippable object is replaced by a null value for its member; Skip
                            // moves past its whole subtree.
                            if (reader.Type is NgmSkipeableXamlType)
                            {
                                reader.Skip();
                                writer.WriteValue(null);
                                hasCurrentNode = true;
                            }
                            else if (!reader.Type.IsMarkupExtension && objectCache.TryGetValue(reader.Instance, out name))
                            {
                                // Reached only for an instance named earlier: it is emitted as a
                                // Reference carrying that name instead of being serialized again.
                                Debug.Assert(objectCache.ContainsKey(reader.Instance));

                                // We have an object that has been serialized on the stream already,
                                // so let's reference it
                                var refType = writer.SchemaContext.GetXamlType(typeof (Reference));
                                writer.WriteStartObject(refType);
                                writer.WriteStartMember(refType.GetMember("Name"));
                                writer.WriteValue(name);
                                writer.WriteEndMember();

                                // We need to maintain our stack so that we can detect the
                                // end of the MarkupExtension
                                stack.Push(reader.Instance);

                                // In addition, we need to ignore all the attached properties
                                // since they've already been written out. So we'll just skip
                                // to the end.
                                reader.Skip();
                                writer.WriteEndObject();

                                // If the skipped object ended the stream, break leaves the switch
                                // and the next Read ends the loop.
                                if (reader.IsEof)
                                {
                                    break;
                                }

                                // With only this reference on the stack it sits at the outermost
                                // level, and a following EndMember is skipped as well.
                                if (reader.NodeType == XamlNodeType.EndMember && stack.Count == 1)
                                {
                                    reader.Skip();
                                }
                                stack.Pop();
                                hasCurrentNode = true;
                            }
                            else
                            {
                                // Markup extensions push null so no attached properties are
                                // written for them.
                                stack.Push(reader.Type.IsMarkupExtension ? null : reader.Instance);
                                writer.WriteNode(reader);
                            }
                            break;

                        case XamlNodeType.GetObject:
                            // GetObject has no instance of its own; null keeps pushes and pops
                            // balanced.
                            stack.Push(null);
                            writer.WriteNode(reader);
                            break;

                        case XamlNodeType.EndObject:
                            // Look for the attached properties we were unable to write out in the StartObject node
                            // and write them out as members on this object.
                            object last = stack.Pop();

                            // Attached properties are appended after the object's own members and
                            // before its EndObject is written.
                            WriteAttachedProperties(last, writer, namespaceCache, objectCache);

                            writer.WriteNode(reader);
                            break;

                        case XamlNodeType.StartMember:
                            // A non-directive member called Name marks the next Value as the open
                            // object's name.
                            if (!reader.Member.IsDirective && reader.Member.Name == "Name")
                                isName = true;
                            writer.WriteNode(reader);
                            break;

                        case XamlNodeType.Value:
                            if (isName)
                            {
                                object namedInstance = stack.Peek();
                                // Maps the open object to its name so later encounters of the same
                                // instance become references; Dictionary.Add throws if that
                                // instance was already recorded.
                                objectCache.Add(namedInstance, (string) reader.Value);
                                isName = false;
                            }
                            writer.WriteNode(reader);
                            break;

                        case XamlNodeType.EndMember:
                            // Cleared at every member end so the flag never applies to a later
                            // member's value.
                            isName = false;
                            writer.WriteNode(reader);
                            break;
                    }
                }
            }
        }
    }
}
