using System;
using System.IO;
using System.Reflection;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telranix.MediaExpert.Editor.Helpers;

namespace Telranix.MediaExpert.Editor.FileTypes
{
    /// <summary>
    /// An image format: loads through the WIC decoders, and saves through OnSave where a subclass
    /// writes one. Save options live in SaveSettings.
    /// </summary>
    public class FileType
    {
        private FileTypeSaveSettings _saveSettings;

        public FileType()
        {
            SupportsLoading = true;
            SupportsMetadata = true;
            SupportsThumbnail = true;
            // A type can save when it (or a base below FileType) writes its own OnSave.
            var onSave = GetType().GetMethod("OnSave", BindingFlags.Instance | BindingFlags.NonPublic);
            SupportsSaving = onSave != null && onSave.DeclaringType != typeof(FileType);
        }

        public bool SupportsLoading { get; protected set; }

        public bool SupportsSaving { get; protected set; }

        public bool SupportsMetadata { get; protected set; }

        public bool SupportsThumbnail { get; protected set; }

        /// <summary>
        /// The brush drawn for files of this type while no thumbnail is loaded.
        /// </summary>
        public Brush Thumbnail { get; set; }

        public FileTypeSaveSettings SaveSettings
        {
            get { return _saveSettings; }
            set
            {
                var oldValue = _saveSettings;
                _saveSettings = value;
                OnSaveSettingsChanged(oldValue, value);
            }
        }

        public static BitmapDecoder CreateDecoder(Stream stream)
        {
            return BitmapDecoder.Create(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
        }

        public FileTypeArgs Load(string filename)
        {
            using (var stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return Load(stream);
            }
        }

        public FileTypeArgs Load(Stream stream)
        {
            if (!SupportsLoading)
                throw new NotSupportedException();
            return OnLoad(stream);
        }

        public FileTypeThumbnailMetadataResult LoadThumbnailMetadata(Stream stream, bool usePreviewIfAvailable)
        {
            return OnLoadThumbnailMetadata(stream, usePreviewIfAvailable);
        }

        /// <summary>
        /// Writes the bitmap with the current SaveSettings.
        /// </summary>
        public void Save(Stream stream, BitmapSource bitmapSource, BitmapMetadata bitmapMetadata = null)
        {
            if (!SupportsSaving)
                throw new NotSupportedException();
            OnSave(new FileTypeArgs(bitmapSource, bitmapMetadata), stream, SaveSettings);
        }

        /// <summary>
        /// Rewrites the image in the stream turned by the angle, keeping its metadata.
        /// </summary>
        public void Rotate(double angle, Stream stream)
        {
            var args = Load(stream);
            var rotated = new TransformedBitmap(args.BitmapSource, new RotateTransform(angle));
            stream.Position = 0;
            stream.SetLength(0);
            Save(stream, rotated, args.BitmapMetadata);
        }

        protected virtual FileTypeArgs OnLoad(Stream stream)
        {
            var frame = CreateDecoder(stream).Frames[0];
            return new FileTypeArgs(frame.RotateAndFlipFromInternalExifMetadata(), frame.Metadata as BitmapMetadata);
        }

        protected virtual FileTypeThumbnailMetadataResult OnLoadThumbnailMetadata(Stream stream, bool usePreviewIfAvailable)
        {
            var frame = CreateDecoder(stream).Frames[0];
            BitmapSource thumbnail = usePreviewIfAvailable ? frame.Thumbnail : null;
            var isPreviewOnly = thumbnail != null;
            if (thumbnail == null)
                thumbnail = frame.CreateThumbnail(new System.Windows.Size(256, 256));
            return new FileTypeThumbnailMetadataResult(thumbnail, frame.Metadata as BitmapMetadata, frame.PixelWidth, frame.PixelHeight, isPreviewOnly);
        }

        protected virtual void OnSave(FileTypeArgs args, Stream stream, FileTypeSaveSettings saveSettings)
        {
            throw new NotSupportedException();
        }

        protected virtual void OnSaveSettingsChanged(FileTypeSaveSettings oldValue, FileTypeSaveSettings newValue)
        {
        }

        /// <summary>
        /// Passes the thumbnail through the encoder, so it comes back in a pixel format the encoder
        /// can store.
        /// </summary>
        protected static BitmapSource FormatThumbnail(BitmapEncoder encoder, BitmapSource thumbnail)
        {
            if (thumbnail == null)
                return null;
            using (var stream = new MemoryStream())
            {
                encoder.Frames.Add(BitmapFrame.Create(thumbnail));
                encoder.Save(stream);
                stream.Position = 0;
                return CreateDecoder(stream).Frames[0];
            }
        }
    }
}
