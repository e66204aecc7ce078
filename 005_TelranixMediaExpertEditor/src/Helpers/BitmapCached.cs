/*
 * Keeps a bitmap mainly on disk and only weakly in memory. The constructor freezes the bitmap,
 * writes it to a new temp file and holds it through a weak reference. Bitmap hands back the live
 * object while it survives. Once it has been collected, Bitmap reloads it from the file under a
 * lock, freezes it and reattaches it. If the file has gone, the instance marks itself disposed and
 * returns null from then on. The finalizer deletes the temp file. A type converter describes an
 * instance as a constructor call that takes the current bitmap.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Media.Imaging;

namespace Telranix.MediaExpert.Editor.Helpers
{
    [TypeConverter(typeof(BitmapCachedTypeConverter))]
    public sealed class BitmapCached
    {
        #region Private Members

        private readonly string _filename;
        private bool _isDisposed;
        private readonly WeakReference _weakBitmap;
        #endregion

        #region Constructor / Destructor

        public BitmapCached(BitmapSource bitmap)
        {
            // GetTempFileName creates an empty file, which the save below then fills.
            _filename = Path.GetTempFileName();
            // The size is captured up front, so Height and Width stay available after the bitmap
            // is collected or the file is lost.
            Height = bitmap.Height;
            Width = bitmap.Width;

            // The caller's own bitmap is frozen, so the caller can no longer modify it after
            // handing it over.
            bitmap.Freeze();
            BitmapSourceHelper.SaveBitmapSourceToFile(bitmap, _filename);
            _weakBitmap = new WeakReference(bitmap);
        }

        ~BitmapCached()
        {
            DisposeInternal();
        }

        #endregion

        #region Public Methods

        public BitmapSource Bitmap
        {
            get
            {
                if (_isDisposed) return null;

                WeakReference target;

                // This fast path returns the cached bitmap without taking the lock while it is
                // still alive.
                var strongReference = (BitmapSource)_weakBitmap.Target;
                if (strongReference != null) return strongReference;

                // The weak reference itself serves as the lock. The target is checked again inside
                // the lock because another thread may have reloaded it meanwhile.
                Monitor.Enter(target = _weakBitmap);
                try
                {
                    strongReference = (BitmapSource)_weakBitmap.Target;
                    if (strongReference != null)
                    {
                        return strongReference;
                    }
                    try
                    {
                        MemoryStream memoryStream;
                        using (var fileStream = new FileStream(_filename, FileMode.Open, FileAccess.Read))
                        {
                            // The file is copied into memory so that it can be closed at once.
                            // With BitmapCacheOption.None the decoder may read from its stream
                            // later, so the memory stream is deliberately left open.
                            memoryStream = StreamHelper.ToMemoryStream(fileStream);
                        }
                        var bitmapDecoder = BitmapDecoder.Create(memoryStream, BitmapCreateOptions.None, BitmapCacheOption.None);
                        // Only the first frame is used, which matches the single frame the
                        // constructor saved.
                        strongReference = BitmapFrame.Create(bitmapDecoder.Frames[0], null, null, null);
                        strongReference.Freeze();
                    }
                    catch (FileNotFoundException)
                    {
                        Dispose();
                        return null;
                    }
                    // The reloaded bitmap is reattached, so later reads take the fast path until
                    // it is collected again.
                    _weakBitmap.Target = strongReference;
                }
                finally
                {
                    Monitor.Exit(target);
                }
                return strongReference;
            }
        }

        public double Height { get; private set; }

        public double Width { get; private set; }

        #endregion

        /// <summary>
        /// This is reached only from Bitmap when the file is missing. Setting _isDisposed makes
        /// every later read return null at once.
        /// </summary>
        private void Dispose()
        {
            if (_isDisposed) return;
            _isDisposed = true;

            DisposeInternal();

            // The temp file is already handled, so the finalizer is skipped.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs from both the finalizer and Dispose. IO and access errors are swallowed so that a
        /// locked or protected temp file cannot throw, least of all on the finalizer thread.
        /// </summary>
        private void DisposeInternal()
        {
            if (_filename == null) return;
            try
            {
                File.Delete(_filename);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }

        }
    }

    /// <summary>
    /// Lets serializers express a BitmapCached as a call to its BitmapSource constructor. The
    /// argument is the current Bitmap, which may trigger a reload from disk.
    /// </summary>
    internal sealed class BitmapCachedTypeConverter : TypeConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(InstanceDescriptor) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor))
            {
                var constructor = typeof(BitmapCached).GetConstructor(new[] { typeof(BitmapSource) });
                var bitmapCached = (BitmapCached)value;
                return new InstanceDescriptor(constructor, new object[] { bitmapCached.Bitmap });
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
