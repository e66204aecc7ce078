// Stand-in for the Google GData client libraries (Google.GData.Client, .Extensions, .Photos: the Picasa
// Web Albums service), which no registry serves. Only the members that the parts call. It never signs
// in: no authentication token is issued, and every call that would reach the service fails with
// GDataRequestException ("not signed in").
using System;
using System.Collections.Generic;
using System.IO;

namespace Google.GData.Client
{
    public class LoggedException : Exception
    {
        public LoggedException(string message) : base(message) { }
    }

    public class GDataRequestException : LoggedException
    {
        public GDataRequestException(string message) : base(message) { }

        internal static GDataRequestException NotSignedIn()
        {
            return new GDataRequestException("Not signed in: this build has no Picasa service.");
        }
    }

    public class InvalidCredentialsException : LoggedException { public InvalidCredentialsException(string message) : base(message) { } }
    public class NotVerifiedException : LoggedException { public NotVerifiedException(string message) : base(message) { } }
    public class AccountDeletedException : LoggedException { public AccountDeletedException(string message) : base(message) { } }
    public class AccountDisabledException : LoggedException { public AccountDisabledException(string message) : base(message) { } }
    public class CaptchaRequiredException : LoggedException { public CaptchaRequiredException(string message) : base(message) { } }

    public class GDataCredentials
    {
        public GDataCredentials(string username, string password)
        {
            Username = username;
            Password = password;
        }

        public string Username { get; set; }
        public string Password { get; set; }
    }

    public class AtomUri
    {
        public AtomUri(Uri uri)
        {
            Content = uri == null ? null : uri.ToString();
        }

        public string Content { get; set; }

        public override string ToString()
        {
            return Content;
        }
    }

    public class AtomId
    {
        public AtomUri Uri { get; set; }
    }

    public enum AtomTextConstructElementType { Title, Subtitle, Summary, Rights }

    public class AtomTextConstruct
    {
        public AtomTextConstruct(AtomTextConstructElementType type) : this(type, null) { }

        public AtomTextConstruct(AtomTextConstructElementType type, string text)
        {
            Type = type;
            Text = text;
        }

        public AtomTextConstructElementType Type { get; private set; }
        public string Text { get; set; }
    }

    public class AtomPerson
    {
        public string Name { get; set; }
    }

    public class MediaFileSource
    {
        public MediaFileSource(Stream data, string fileName, string contentType)
        {
            Data = data;
            Name = fileName;
            ContentType = contentType;
        }

        public Stream Data { get; private set; }
        public string Name { get; private set; }
        public string ContentType { get; private set; }
    }

    public class AtomEntry
    {
        public AtomEntry()
        {
            Title = new AtomTextConstruct(AtomTextConstructElementType.Title);
            Summary = new AtomTextConstruct(AtomTextConstructElementType.Summary);
            Rights = new AtomTextConstruct(AtomTextConstructElementType.Rights);
            Authors = new List<AtomPerson>();
            Id = new AtomId();
        }

        public AtomTextConstruct Title { get; set; }
        public AtomTextConstruct Summary { get; set; }
        public AtomTextConstruct Rights { get; set; }
        public List<AtomPerson> Authors { get; private set; }
        public AtomId Id { get; set; }
        public string FeedUri { get; set; }
        public AtomUri EditUri { get; set; }
        public AtomUri MediaUri { get; set; }
        public MediaFileSource MediaSource { get; set; }
        public DateTime Published { get; set; }
        public DateTime Updated { get; set; }

        /// <summary>
        /// Update and Delete throw here, whereas the real entry sends the change through its
        /// service.
        /// </summary>
        public AtomEntry Update() { throw GDataRequestException.NotSignedIn(); }
        public void Delete() { throw GDataRequestException.NotSignedIn(); }
    }

    public class FeedQuery
    {
        public FeedQuery(string baseUri)
        {
            Uri = baseUri;
        }

        public string Uri { get; private set; }
    }

    public class AsyncOperationCompletedEventArgs : EventArgs
    {
        public Exception Error { get; set; }
        public bool Cancelled { get; set; }
        public object UserState { get; set; }
        public AtomEntry Entry { get; set; }
    }

    public class AsyncOperationProgressEventArgs : EventArgs
    {
        public int ProgressPercentage { get; set; }
        public object UserState { get; set; }
    }
}

namespace Google.GData.Extensions
{
    using Google.GData.Extensions.Exif;

    public class ExifCollection
    {
        public ExifMake Make { get; set; }
        public ExifModel Model { get; set; }
    }
}

namespace Google.GData.Extensions.MediaRss
{
    public class MediaThumbnail
    {
        public string Url { get; set; }
    }

    public class MediaContent
    {
        public string Url { get; set; }
    }

    public class MediaKeywords
    {
        public string Value { get; set; }
    }

    public class MediaGroup
    {
        public MediaGroup()
        {
            Thumbnails = new List<MediaThumbnail>();
            Keywords = new MediaKeywords();
        }

        public List<MediaThumbnail> Thumbnails { get; private set; }
        public MediaContent Content { get; set; }
        public MediaKeywords Keywords { get; set; }
    }
}

namespace Google.GData.Extensions.Exif
{
    public class ExifMake
    {
        public ExifMake(string value) { Value = value; }
        public string Value { get; set; }
    }

    public class ExifModel
    {
        public ExifModel(string value) { Value = value; }
        public string Value { get; set; }
    }
}

namespace Google.GData.Photos
{
    using Google.GData.Client;
    using Google.GData.Extensions;
    using Google.GData.Extensions.MediaRss;

    public class PicasaEntry : AtomEntry
    {
        /// <summary>
        /// No feed ever fills an entry in this stub. GetPhotoExtensionValue gives only what
        /// SetPhotoExtensionValue stored, and gives null for any other name.
        /// </summary>
        private readonly Dictionary<string, string> _extensions = new Dictionary<string, string>();

        public PicasaEntry()
        {
            Exif = new ExifCollection();
            Media = new MediaGroup();
        }

        public ExifCollection Exif { get; private set; }
        public MediaGroup Media { get; private set; }

        public string GetPhotoExtensionValue(string extension)
        {
            string value;
            return _extensions.TryGetValue(extension, out value) ? value : null;
        }

        public void SetPhotoExtensionValue(string extension, string newValue)
        {
            _extensions[extension] = newValue;
        }
    }

    public class PhotoEntry : PicasaEntry { }
    public class AlbumEntry : PicasaEntry { }

    public class AlbumAccessor
    {
        private readonly PicasaEntry _entry;

        public AlbumAccessor(PicasaEntry entry)
        {
            _entry = entry;
        }

        public string Access { get { return _entry.GetPhotoExtensionValue("access"); } }
    }

    public class PhotoAccessor
    {
        private readonly PicasaEntry _entry;

        public PhotoAccessor(PicasaEntry entry)
        {
            _entry = entry;
        }

        private ulong Number(string extension)
        {
            ulong value;
            return ulong.TryParse(_entry.GetPhotoExtensionValue(extension), out value) ? value : 0;
        }

        public string AlbumId { get { return _entry.GetPhotoExtensionValue("albumid"); } }
        public ulong Timestamp { get { return Number("timestamp"); } }
        public long Size { get { return (long)Number("size"); } }
        public int Width { get { return (int)Number("width"); } }
        public int Height { get { return (int)Number("height"); } }
    }

    public class PicasaFeed
    {
        public PicasaFeed()
        {
            Entries = new List<AtomEntry>();
        }

        public string Feed { get; set; }
        public List<AtomEntry> Entries { get; private set; }
    }

    public class PicasaQuery : FeedQuery
    {
        public PicasaQuery(string queryUri) : base(queryUri) { }

        public static string CreatePicasaUri(string userId)
        {
            return "https://picasaweb.google.com/data/feed/api/user/" + System.Uri.EscapeDataString(userId ?? "default");
        }

        public static string CreatePicasaUri(string userId, string albumId)
        {
            return CreatePicasaUri(userId) + "/albumid/" + System.Uri.EscapeDataString(albumId ?? string.Empty);
        }
    }

    public class AlbumQuery : PicasaQuery { public AlbumQuery(string queryUri) : base(queryUri) { } }
    public class PhotoQuery : PicasaQuery { public PhotoQuery(string queryUri) : base(queryUri) { } }

    public class PicasaService
    {
        public PicasaService(string applicationName)
        {
            ApplicationName = applicationName;
        }

        public string ApplicationName { get; private set; }
        public GDataCredentials Credentials { get; set; }

        public event EventHandler<AsyncOperationCompletedEventArgs> AsyncOperationCompleted;
        public event EventHandler<AsyncOperationProgressEventArgs> AsyncOperationProgress;

        public void setUserCredentials(string username, string password)
        {
            Credentials = new GDataCredentials(username, password);
        }

        /// <summary>No token is issued: the caller stays signed out.</summary>
        public string QueryAuthenticationToken()
        {
            return null;
        }

        public void SetAuthenticationToken(string token) { throw GDataRequestException.NotSignedIn(); }
        /// <summary>
        /// Query, Insert, Update and their async forms throw at once in this stub, whereas the real
        /// service sends the request. So AsyncOperationCompleted and AsyncOperationProgress are
        /// never raised here, and InsertAsync and UpdateAsync fail in the caller's own call rather
        /// than through the completed event.
        /// </summary>
        public PicasaFeed Query(FeedQuery query) { throw GDataRequestException.NotSignedIn(); }
        public TEntry Insert<TEntry>(Uri feedUri, TEntry entry) where TEntry : AtomEntry { throw GDataRequestException.NotSignedIn(); }
        public TEntry Update<TEntry>(TEntry entry) where TEntry : AtomEntry { throw GDataRequestException.NotSignedIn(); }
        public void InsertAsync(Uri feedUri, AtomEntry entry, object userData) { throw GDataRequestException.NotSignedIn(); }
        public void UpdateAsync(AtomEntry entry, object userData) { throw GDataRequestException.NotSignedIn(); }

        /// <summary>Nothing runs asynchronously, so there is nothing to cancel.</summary>
        public void CancelAsync(object userData)
        {
        }
    }
}
