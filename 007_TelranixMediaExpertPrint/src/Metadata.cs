/*
 * Holds a plain copy of selected photo metadata taken from a WPF BitmapMetadata.
 * FromBitmapMetadata copies the supported fields in one object initializer and parses the
 * date-taken text through ConvertDate. It returns null both for null input and when reading any
 * field throws.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Media.Imaging;

namespace Telranix.MediaExpert.Print
{
    public class Metadata
    {
        public string ApplicationName { get; set; }
        public ReadOnlyCollection<string> Authors { get; set; }
        public string CameraManufacturer { get; set; }
        public string CameraModel { get; set; }
        public string Comment { get; set; }
        public string Copyright { get; set; }
        public DateTime? DateTaken { get; set; }
        public DateTime? DateTakenUtc { get; set; }
        public ReadOnlyCollection<string> Keywords { get; set; }
        public int Rating { get; set; }
        public string Subject { get; set; }
        public string Title { get; set; }
        public string OriginalFileName { get; set; }

        /// <summary>
        /// Tries the current culture first, then the invariant culture. Null, empty or unparseable
        /// text yields null instead of throwing.
        /// </summary>
        private static DateTime? ConvertDate(string date)
        {
            if (string.IsNullOrEmpty(date))
                return null;
            DateTime dt;
            if (!DateTime.TryParse(date, CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out dt))
            {
                if (!DateTime.TryParse(date, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out dt))
                    return null;
            }
            return dt;
        }

        public static Metadata FromBitmapMetadata(BitmapMetadata b)
        {
            if (b == null)
                return null;

            // BitmapMetadata getters can throw for image formats that lack a property, so any
            // failure here discards the whole result rather than part of it.
            try
            {
                Metadata md = new Metadata()
                {
                    ApplicationName = b.ApplicationName,
                    Authors = b.Author,
                    CameraManufacturer = b.CameraManufacturer,
                    CameraModel = b.CameraModel,
                    Comment = b.Comment,
                    Copyright = b.Copyright,
                    DateTaken = ConvertDate(b.DateTaken),
                    Keywords = b.Keywords,
                    Rating = b.Rating,
                    Subject = b.Subject,
                    Title = b.Title
                };

                return md;
            }
            catch
            {
                return null;
            }
        }
    }
}
