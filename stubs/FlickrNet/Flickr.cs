// Stand-in for the FlickrNet library (Flickr online photo service client), which no registry serves.
// Only the members that the parts call. It never signs in: every call that would reach the service
// fails with FlickrWebException ("not signed in").
using System;
using System.Collections.ObjectModel;
using System.IO;

namespace FlickrNet
{
    public enum AuthLevel { None, Read, Write, Delete }
    public enum ContentType { None, Photo, Screenshot, Other }
    public enum SafetyLevel { None, Safe, Moderate, Restricted }
    public enum HiddenFromSearch { None, Visible, Hidden }
    public enum DateGranularity { FullDate, YearMonthOnly, YearOnly }
    public enum LicenseType { AllRightsReserved }

    public class FlickrException : Exception
    {
        public FlickrException(string message) : base(message) { }
    }

    public class FlickrWebException : FlickrException
    {
        public FlickrWebException(string message) : base(message) { }
    }

    public class FoundUser
    {
        public string UserId { get; set; }
        public string UserName { get; set; }
    }

    public class Auth
    {
        public string Token { get; set; }
        public FoundUser User { get; set; }
    }

    public class Photoset
    {
        public string PhotosetId { get; set; }
        public string Title { get; set; }
    }

    public class Photo
    {
        public string PhotoId { get; set; }
        public string Title { get; set; }
        public string LargeUrl { get; set; }
        public string WebUrl { get; set; }
    }

    public class PhotoInfo : Photo
    {
        public string MediumUrl { get; set; }
        public string Description { get; set; }
        public LicenseType License { get; set; }
        public DateTime DateTaken { get; set; }
        public DateTime DateLastUpdated { get; set; }
    }

    public class ExifTag
    {
        public string Tag { get; set; }
        public string Raw { get; set; }
    }

    public class PhotoInfoTag
    {
        public string Raw { get; set; }
    }

    public class Size
    {
        public string Label { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }

    public class PhotosetCollection : Collection<Photoset> { }
    public abstract class PagedPhotoCollection : Collection<Photo>
    {
        public int Pages { get; set; }
        public int PerPage { get; set; }
    }

    public class PhotoCollection : PagedPhotoCollection { }
    public class PhotosetPhotoCollection : PagedPhotoCollection { }
    public class ExifTagCollection : Collection<ExifTag> { }
    public class SizeCollection : Collection<Size> { }

    public class Flickr
    {
        /// <summary>
        /// The stub ignores the key and secret, while the real client keeps them to sign its
        /// requests.
        /// </summary>
        public Flickr(string apiKey, string sharedSecret)
        {
        }

        /// <summary>
        /// The stub has no response cache, so setting this flag changes nothing here.
        /// </summary>
        public static bool CacheDisabled { get; set; }

        public string AuthToken { get; set; }

        private static FlickrWebException NotSignedIn()
        {
            return new FlickrWebException("Not signed in: this build has no Flickr service.");
        }

        /// <summary>
        /// Each service call throws FlickrWebException in this stub, whereas the real client sends
        /// the request to Flickr and returns the parsed answer.
        /// </summary>
        public string AuthGetFrob() { throw NotSignedIn(); }
        public Auth AuthGetToken(string frob) { throw NotSignedIn(); }
        public Auth AuthCheckToken(string token) { throw NotSignedIn(); }
        public string AuthCalcUrl(string frob, AuthLevel authLevel) { throw NotSignedIn(); }
        public PhotosetCollection PhotosetsGetList() { throw NotSignedIn(); }
        public PhotosetCollection PhotosetsGetList(string userId) { throw NotSignedIn(); }
        public PhotosetPhotoCollection PhotosetsGetPhotos(string photosetId) { throw NotSignedIn(); }
        public PhotosetPhotoCollection PhotosetsGetPhotos(string photosetId, int page, int perPage) { throw NotSignedIn(); }
        public void PhotosetsAddPhoto(string photosetId, string photoId) { throw NotSignedIn(); }
        public Photoset PhotosetsCreate(string title, string description, string primaryPhotoId) { throw NotSignedIn(); }
        public PhotoCollection PhotosGetNotInSet() { throw NotSignedIn(); }
        public PhotoCollection PhotosGetNotInSet(int page, int perPage) { throw NotSignedIn(); }
        public PhotoInfo PhotosGetInfo(string photoId) { throw NotSignedIn(); }
        public ExifTagCollection PhotosGetExif(string photoId) { throw NotSignedIn(); }
        public SizeCollection PhotosGetSizes(string photoId) { throw NotSignedIn(); }
        public Collection<PhotoInfoTag> TagsGetListPhoto(string photoId) { throw NotSignedIn(); }
        public void PhotosDelete(string photoId) { throw NotSignedIn(); }
        public void PhotosetsDelete(string photosetId) { throw NotSignedIn(); }
        public Person PeopleGetInfo(string userId) { throw NotSignedIn(); }
        public void PhotosSetMeta(string photoId, string title, string description) { throw NotSignedIn(); }
        public void PhotosSetDates(string photoId, DateTime dateTaken, DateGranularity granularity) { throw NotSignedIn(); }
        public void PhotosSetTags(string photoId, string[] tags) { throw NotSignedIn(); }
        public void PhotosTransformRotate(string photoId, int degrees) { throw NotSignedIn(); }

        public string UploadPicture(Stream stream, string fileName, string title, string description, string tags,
                                    bool isPublic, bool isFamily, bool isFriend, ContentType contentType,
                                    SafetyLevel safetyLevel, HiddenFromSearch hiddenFromSearch)
        {
            throw NotSignedIn();
        }

        public string ReplacePicture(Stream stream, string fileName, string photoId) { throw NotSignedIn(); }
    }

    public class Person
    {
        public bool IsPro { get; set; }
    }
}
