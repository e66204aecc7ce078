/*
 * Copies a WPF BitmapMetadata into an object whose properties can all be set. Strings and the
 * rating are taken over as they are, the date string is parsed into a DateTime, and the keyword
 * list is copied into a new ObservableCollection.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;

namespace Telranix.MediaExpert.Editor
{
    /// <summary>
    /// The metadata of the picture a document was opened from, kept with the document (and saved
    /// in .ngm files).
    /// </summary>
    public sealed class DocumentMetadata
    {
        public string ApplicationName { get; set; }

        public string CameraManufacturer { get; set; }

        public string CameraModel { get; set; }

        public string Comment { get; set; }

        public string Copyright { get; set; }

        public DateTime DateTaken { get; set; }

        /// <summary>
        /// Null when the picture's metadata has no keywords. Otherwise it is a separate collection
        /// filled from the source list.
        /// </summary>
        public ObservableCollection<string> Keywords { get; set; }

        public int Rating { get; set; }

        public string Subject { get; set; }

        public string Title { get; set; }

        public static DocumentMetadata Create(BitmapMetadata metadata)
        {
            DateTime dateTaken;
            // The TryParse result is not checked: a missing or unparsable date leaves dateTaken at
            // default(DateTime), which is DateTime.MinValue.
            DateTime.TryParse(metadata.DateTaken, out dateTaken);
            return new DocumentMetadata
            {
                ApplicationName = metadata.ApplicationName,
                CameraManufacturer = metadata.CameraManufacturer,
                CameraModel = metadata.CameraModel,
                Comment = metadata.Comment,
                Copyright = metadata.Copyright,
                DateTaken = dateTaken,
                Keywords = metadata.Keywords == null ? null : new ObservableCollection<string>(metadata.Keywords),
                Rating = metadata.Rating,
                Subject = metadata.Subject,
                Title = metadata.Title
            };
        }
    }
}
