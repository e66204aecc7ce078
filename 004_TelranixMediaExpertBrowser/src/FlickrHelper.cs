/*
 * Extension methods that turn Flickr photo data into local file names and pull a photo id out of a
 * URL path.
 */
using System;
using System.IO;
using Telranix.MediaExpert.Browser.Helpers;
using FlickrNet;

namespace Telranix.MediaExpert.Browser
{
    internal static class FlickrHelper
    {
        #region Methods

        #region Overloads

        /// <summary>
        /// The extension comes from LargeUrl and the base name from Title. When
        /// FileHelper.HasInvalidPathChars rejects the result, PhotoId is used instead. The
        /// PhotoInfo overload below does the same.
        /// </summary>
        internal static string GetFilename(this Photo photo)
        {
            string ext = Path.GetExtension(photo.LargeUrl);
            string filename = photo.Title + ext;

            // Check if filename has illegal chars
            if (FileHelper.HasInvalidPathChars(filename))
            {
                filename = photo.PhotoId + ext;
            }

            return filename;
        }

        internal static string GetFilename(this PhotoInfo photo)
        {
            string ext = Path.GetExtension(photo.LargeUrl);
            string filename = photo.Title + ext;

            // Check if filename has illegal chars
            if (FileHelper.HasInvalidPathChars(filename))
            {
                filename = photo.PhotoId + ext;
            }

            return filename;
        }

        /// <summary>
        /// Returns the next-to-last '/' segment: for "a/b/123/" it is "123", and for "a/b/c" it is
        /// "b". A string with no '/' throws IndexOutOfRangeException.
        /// </summary>
        internal static string GetPhotoId(this string uri)
        {
            string[] paths = uri.Split(new[] {'/'});
            return paths[paths.Length - 2];
        }

        #endregion

        #endregion
    }
}
