/*
 * Extension and helper methods for the Google Data Photos client. They pull user, album and photo
 * ids out of '/'-split feed URIs by finding a marker segment, and fetch one photo entry by
 * querying its album's photo feed and matching the feed URI without its query string. They also
 * derive a file name and a local capture time from an entry. GetEntry(uri) relies on the two URI
 * parsers for its query.
 */
using System;
using System.Linq;
using Google.GData.Client;
using Google.GData.Photos;
using Telranix.MediaExpert.Browser.Helpers;

namespace Telranix.MediaExpert.Browser.Indexing
{
    internal static class PicasaHelper
    {
        #region Methods

        /// <summary>
        /// Returns the segment right after an "albumid" segment, or empty when there is none; if
        /// the marker occurs more than once, the last occurrence wins.
        /// </summary>
        internal static string GetAlbumId(string[] splitUri)
        {
            var id = string.Empty;
            for (var i = 0; i < splitUri.Count(); i++)
            {
                if (splitUri[i] == "albumid")
                {
                    id = splitUri[i + 1];
                }
            }
            return id;
        }

        /// <summary>
        /// Timestamp holds milliseconds since the Unix epoch; the epoch value has unspecified kind,
        /// which ToLocalTime treats as UTC, so 1000 yields one second past the epoch shown in local
        /// time.
        /// </summary>
        public static DateTime GetDateTaken(this PhotoAccessor accessor)
        {
            var epoch = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            return epoch.AddMilliseconds(accessor.Timestamp).ToLocalTime();
        }

        internal static PicasaEntry GetEntry(this PicasaService picasa, string uri)
        {
            var components = uri.Split('/');
            var albumId = GetAlbumId(components);
            var userId = GetUserId(components);

            var query = new PhotoQuery(PicasaQuery.CreatePicasaUri(userId, albumId));

            var feed = picasa.Query(query);
            PicasaEntry entry = null;
            // Keeps the last entry whose feed URI, cut at '?', equals uri exactly; null when
            // nothing matches.
            foreach (var fromFeed in feed.Entries.Where(entry2 => entry2.FeedUri.Split('?')[0] == uri))
            {
                entry = (PicasaEntry)fromFeed;
            }
            return entry;
        }

        internal static PicasaEntry GetEntry(this PicasaService picasa, string userId, string albumId, string uri)
        {
            var query = new PhotoQuery(PicasaQuery.CreatePicasaUri(userId, albumId));

            var feed = picasa.Query(query);
            PicasaEntry entry = null;
            foreach (var fromFeed in feed.Entries.Where(entry2 => entry2.FeedUri.Split('?')[0] == uri))
            {
                entry = (PicasaEntry)fromFeed;
            }
            return entry;
        }

        /// <summary>
        /// A title unusable as a path is replaced by the entry id plus the title's extension, so a
        /// file can still be named.
        /// </summary>
        internal static String GetFilename(this PicasaEntry photo)
        {
            var str = photo.Title.Text;
            if (FileHelper.HasInvalidPathChars(str))
            {
                str = photo.Id + FileHelper.GetExtensionNoChecks(str);
            }
            return str;
        }

        internal static string GetPhotoId(string[] splitUri)
        {
            var id = string.Empty;

            for (var i = 0; i < splitUri.Count(); i++)
            {
                if (splitUri[i] == "photoid")
                {
                    id = splitUri[i + 1];
                }
            }
            return id;
        }

        /// <summary>
        /// Resolves the account's user id from the segment after "user" in the user feed URI,
        /// falling back to the credential user name.
        /// </summary>
        internal static string GetUserId(this PicasaService service)
        {
            var username = service.Credentials.Username;
            var userQuery = new PicasaQuery(PicasaQuery.CreatePicasaUri(username));
            var userFeed = service.Query(userQuery);
            var userUri = userFeed.Feed.Split('/');
            var userId = username;
            for (var i = 0; i < userUri.Count(); i++)
            {
                if (userUri[i] == "user")
                {
                    userId = userUri[i + 1];
                }
            }
            return userId;
        }

        /// <summary>
        /// Takes the segment just before "albumid", which in the feed URIs parsed here is the user
        /// id.
        /// </summary>
        internal static string GetUserId(string[] splitUri)
        {
            var id = string.Empty;
            for (var i = 0; i < splitUri.Count(); i++)
            {
                if (splitUri[i] == "albumid")
                {
                    id = splitUri[i - 1];
                }
            }
            return id;
        }

        #endregion
    }
}
