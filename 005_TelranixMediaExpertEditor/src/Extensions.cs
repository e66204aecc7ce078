/*
 * Static extension helpers for the editor. They cover one-call data binding, copying
 * BitmapMetadata with two different fallbacks for entries that fail to copy, NaN checks and unions
 * of rectangles, dynamic resource references, and picking the single match from a sequence. The
 * metadata copy paths share WriteRating and SafeAssign for the fallback that rebuilds only
 * selected properties.
 */
namespace Telranix.MediaExpert.Editor
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media.Imaging;

    public static class Extensions
    {
        /// <summary>
        /// ThreadStatic gives each thread its own instance. The field starts null on every thread,
        /// which is why SetResourceReference creates the instance lazily.
        /// </summary>
        [ThreadStatic]
        private static DynamicResourceExtension _resourceExtension;

        /// <summary>
        /// Builds a binding whose path is the source dependency property itself, applies it to
        /// target, and returns it. A null source or sourceProperty throws ArgumentNullException
        /// before anything is bound.
        /// </summary>
        public static Binding Bind(
            this DependencyObject target,
            DependencyProperty targetProperty,
            DependencyObject source,
            DependencyProperty sourceProperty,
            BindingMode mode = BindingMode.Default)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (sourceProperty == null)
            {
                throw new ArgumentNullException("sourceProperty");
            }

            var path = new PropertyPath(sourceProperty);
            var binding = new Binding
            {
                Mode = mode,
                Path = path,
                Source = source
            };
            BindingOperations.SetBinding(target, targetProperty, binding);
            return binding;
        }

        /// <summary>
        /// Same as the overload above, but with a string property path, so the source can be any
        /// object and the path can be nested.
        /// </summary>
        public static Binding Bind(
            this DependencyObject target,
            DependencyProperty targetProperty,
            object source,
            string path,
            BindingMode mode = BindingMode.Default)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }

            var binding = new Binding(path)
            {
                Mode = mode,
                Source = source
            };
            BindingOperations.SetBinding(target, targetProperty, binding);
            return binding;
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Workaround a known bug in windows metadata (Error when copying GetQuery(\"System.Image.Compression\") on BMP file.")]
        [SuppressMessage("Microsoft.Design", "CA1047:DoNotDeclareProtectedMembersInSealedTypes", Justification = "There is no protected member")]
        private static BitmapMetadata Clone(BitmapMetadata metadata)
        {
            var metadataClone = new BitmapMetadata(metadata.Format);
            foreach (string str in metadata)
            {
                var query = metadata.GetQuery(str);
                var metadata2 = query as BitmapMetadata;
                if (metadata2 != null)
                {
                    query = Clone(metadata2);
                }
                else
                {
                    var data = query as BitmapMetadataBlob;
                    if (data != null)
                    {
                        query = new BitmapMetadataBlob(data.GetBlobValue());
                    }
                }
                metadataClone.SetQuery(str, query);
            }
            return metadataClone;
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Workaround a known bug in windows metadata (Error when copying GetQuery(\"System.Image.Compression\") on BMP file.")]
        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "No need; not intended to be static.")]
        public static BitmapMetadata CloneCleanOnError(this BitmapMetadata metadata)
        {
            if (metadata == null)
            {
                return null;
            }
            var metadataClone = new BitmapMetadata(metadata.Format);

            try
            {
                foreach (string str in metadata)
                {
                    try
                    {
                        var query = metadata.GetQuery(str);
                        var metadata2 = query as BitmapMetadata;
                        if (metadata2 != null)
                        {
                            // Nested metadata is copied with the same lenient rules, so a bad
                            // entry deep inside drops only that entry.
                            query = CloneCleanOnError(metadata2);
                        }
                        else
                        {
                            var data = query as BitmapMetadataBlob;
                            if (data != null)
                            {
                                query = new BitmapMetadataBlob(data.GetBlobValue());
                            }
                        }
                        metadataClone.SetQuery(str, query);
                    }
                    catch
                    {
                        // continue
                    }
                }
            }
            catch
            {
                // continue
            }

            return metadataClone;
        }


        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Exception is a part of the method logic")]
        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "No need; not intended to be static.")]
        public static BitmapMetadata CloneRecreateOnError(this BitmapMetadata metadata)
        {
            if (metadata == null)
            {
                return null;
            }

            try
            {
                return Clone(metadata);
            }
            catch
            {
                var metadataClone = new BitmapMetadata(metadata.Format);
                SafeAssign(metadataClone, metadata, "System.ApplicationName");
                SafeAssign(metadataClone, metadata, "System.Author");
                SafeAssign(metadataClone, metadata, "System.Photo.CameraManufacturer");
                SafeAssign(metadataClone, metadata, "System.Photo.CameraModel");
                SafeAssign(metadataClone, metadata, "System.Comment");
                SafeAssign(metadataClone, metadata, "System.Copyright");
                SafeAssign(metadataClone, metadata, "System.Photo.DateTaken");
                SafeAssign(metadataClone, metadata, "System.Keywords");
                SafeAssign(metadataClone, metadata, "System.Title");
                SafeAssign(metadataClone, metadata, "System.Subject");
                WriteRating(metadataClone, metadata.Rating);
                return metadataClone;
            }
        }

        /// <summary>
        /// Only NaN counts as invalid. Rect.Empty, whose coordinates are infinities, passes this
        /// check.
        /// </summary>
        internal static bool IsRectValid(this Rect rect)
        {
            return (!double.IsNaN(rect.X) &&
                    !double.IsNaN(rect.Y) &&
                    !double.IsNaN(rect.Width) &&
                    !double.IsNaN(rect.Height));
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Workaround a known bug in windows metadata (Error when copying GetQuery(\"System.Image.Compression\") on BMP file.")]
        private static void SafeAssign(this BitmapMetadata destination, BitmapMetadata source, string query)
        {
            try
            {
                var q = source.GetQuery(query);
                if (q != null)
                {
                    destination.SetQuery(query, q);
                }
            }
            catch
            {
            }
        }

        public static void SetResourceReference(this DependencyObject o, DependencyProperty property, object resourceName)
        {
            if (o == null)
            {
                throw new ArgumentNullException("o");
            }

            if (property == null)
            {
                throw new ArgumentNullException("property");
            }

            if (resourceName == null)
            {
                throw new ArgumentNullException("resourceName");
            }

            if (_resourceExtension == null)
            {
                _resourceExtension = new DynamicResourceExtension();
            }

            // The extension is keyed to resourceName, its ProvideValue result is applied with
            // SetValue below, and the key is reset so the shared per-thread instance does not keep
            // the last key.
            _resourceExtension.ResourceKey = resourceName;
            var value = _resourceExtension.ProvideValue(null);
            _resourceExtension.ResourceKey = string.Empty;

            o.SetValue(property, value);
        }

        // Get one and only (if any) element of source or nothing if more than one element are in source
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "It is not called")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "Null is already validated")]
        [SuppressMessage("Microsoft.Performance", "CA1820:TestForEmptyStringsUsingStringLength", Justification = "Invalid message")]
        internal static T SingleOrNothing<T>(this IEnumerable<T> source)
        {
            var found = false;
            var itemFound = default(T);
            foreach (var item in source)
            {
                if (found)
                {
                    return default(T);
                }

                found = true;
                itemFound = item;
            }

            return itemFound;
        }

        // Get one and only (if any) element of source or nothing if more than one element are in source
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "Null is already validated")]
        [SuppressMessage("Microsoft.Performance", "CA1820:TestForEmptyStringsUsingStringLength", Justification = "Invalid message")]
        internal static T SingleOrNothing<T>(this IEnumerable<T> source, Predicate<T> predicate)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (predicate == null)
            {
                throw new ArgumentNullException("predicate");
            }

            var found = false;
            var itemFound = default(T);
            foreach (var item in source)
            {
                if (!predicate(item))
                {
                    continue;
                }
                if (found)
                {
                    return default(T);
                }

                found = true;
                itemFound = item;
            }

            return itemFound;
        }

        // Get one and only (if any) element of source or nothing if more than one element are in source
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "Null is already validated")]
        [SuppressMessage("Microsoft.Performance", "CA1820:TestForEmptyStringsUsingStringLength", Justification = "Invalid message")]
        internal static T SingleOrNothing<T>(this IList<T> source, Predicate<T> predicate)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            if (predicate == null)
            {
                throw new ArgumentNullException("predicate");
            }

            var found = false;
            var itemFound = default(T);
            for (var i = source.Count - 1; i > -1; i--)
            {
                var item = source[i];
                if (!predicate(item))
                {
                    continue;
                }
                if (found)
                {
                    return default(T);
                }

                found = true;
                itemFound = item;
            }

            return itemFound;
        }

        /// <summary>
        /// Bounding box of the two rectangles, where an empty operand returns the other one.
        /// Example: (0,0,10,10) with (5,5,10,10) gives x = 0, y = 0, right and bottom edges 15, so
        /// the result is (0,0,15,15).
        /// </summary>
        internal static Int32Rect Union(this Int32Rect source, Int32Rect rect)
        {
            if (source.IsEmpty)
            {
                return rect;
            }

            if (rect.IsEmpty)
            {
                return source;
            }

            var result = new Int32Rect();
            var x = Math.Min(source.X, rect.X);
            var y = Math.Min(source.Y, rect.Y);
            var x4 = Math.Max(source.X + source.Width, rect.X + rect.Width);
            // Width and height are clamped at 0, so they are never negative.
            result.Width = Math.Max(x4 - x, 0);
            var y4 = Math.Max(source.Y + source.Height, rect.Y + rect.Height);
            result.Height = Math.Max(y4 - y, 0);
            result.X = x;
            result.Y = y;
            return result;
        }

        /// <summary>
        /// When the target already has System.Rating, ratings 1 to 5 are written to it as 1, 25,
        /// 50, 75 and 99, and any other rating writes 0. The Rating property is set to the raw
        /// value in every case.
        /// </summary>
        private static void WriteRating(BitmapMetadata m, int rating)
        {
            if (m.ContainsQuery("System.Rating"))
            {
                ushort value = 0;
                switch (rating)
                {
                    case 1:
                        value = 1;
                        break;
                    case 2:
                        value = 25;
                        break;
                    case 3:
                        value = 50;
                        break;
                    case 4:
                        value = 75;
                        break;
                    case 5:
                        value = 99;
                        break;
                }
                m.SetQuery("System.Rating", value);
            }
            m.Rating = rating;
        }
    }
}
