/*
 * Inspects, loads and edits photos stored on Flickr for the indexing pipeline; the owning source
 * creates one instance per processor. OnProcessMedia takes a connection snapshot from the owning
 * FlickrMediaSource, resolves the media's Uri to a photo id and fetches its PhotoInfo. It then
 * hands over to the base class's delete/rename and inspect steps. The other overrides use the
 * _photoId and _photoInfo fields set there, and a finally block clears them once processing ends.
 * Metadata comes from the photo info, EXIF tags, the size list and the tag list. Each edit
 * (rename, rotate, save, writeback) calls the API and then re-reads PhotoInfo, so later steps see
 * the service's state.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Media.Imaging;
using Telranix.MediaExpert.Browser.Helpers;
using FlickrNet;

namespace Telranix.MediaExpert.Browser.Indexing
{
internal sealed class FlickrMediaInspector : MediaInspector
{
private Flickr _flickrApi;

private FlickrMediaSource _flickrMediaSource;

private string _photoId;

private PhotoInfo _photoInfo;

private FoundUser _user;

/// <summary>
/// Scans from the end, so when a tag repeats, the last match wins. Matching is case-insensitive,
/// and a null collection or no match gives an empty string.
/// </summary>
private static string GetExifData(ExifTagCollection collection, string key)
{
if (collection == null)
{
return string.Empty;
}
for (int i = collection.Count - 1; i > -1; i--)
{
if (StringComparer.OrdinalIgnoreCase.Equals(collection[i].Tag, key))
{
return collection[i].Raw;
}
}
return string.Empty;
}

protected override DateTime GetTimeStamp()
{
// Uses the later of the taken and last-updated dates, each shifted by seven hours, tagged as UTC
// and converted to local time.
return new DateTime(Math.Max(this._photoInfo.DateTaken.AddHours(7.0).Ticks, this._photoInfo.DateLastUpdated.AddHours(7.0).Ticks), DateTimeKind.Utc).ToLocalTime();
}

protected override void OnDelete()
{
this._flickrApi.PhotosDelete(this._photoId);
}

public override void OnInitialize()
{
base.OnInitialize();
// The cast means this inspector only works with a FlickrMediaSource; any other source throws
// InvalidCastException here.
this._flickrMediaSource = (FlickrMediaSource)this.MediaSource;
}

protected override void OnInspectMetadata()
{
ExifTagCollection photoExif = this._flickrApi.PhotosGetExif(this._photoId);
base.Media.ApplicationName = FlickrMediaInspector.GetExifData(photoExif, "Software");
base.Media.CameraManufacturer = FlickrMediaInspector.GetExifData(photoExif, "Make");
base.Media.CameraModel = FlickrMediaInspector.GetExifData(photoExif, "Model");
base.Media.Comment = this._photoInfo.Description;
base.Media.Copyright = this._photoInfo.License.ToString();
base.Media.DateTaken = (base.Media.Created = new DateTime(this._photoInfo.DateTaken.AddHours(7.0).Ticks, DateTimeKind.Utc).ToLocalTime());
base.Media.Filename = FlickrHelper.GetFilename(this._photoInfo);
base.Media.Modified = new DateTime(this._photoInfo.DateLastUpdated.AddHours(7.0).Ticks, DateTimeKind.Utc).ToLocalTime();
base.Media.Title = this._photoInfo.Title;
this.ReadFileSize();
this.ReadImageSize();
this.ReadKeywords();
// If the medium-size image can't be loaded, the method returns before marking metadata and person
// recognition as done.
BitmapSource bitmapSource = BitmapSourceHelper.GetBitmapSource(this._photoInfo.MediumUrl);
if (bitmapSource == null)
{
return;
}
base.MediaSource.ThumbnailDatabase.SaveThumbnail(base.Media, bitmapSource);
base.Media.InspectData.MetadataDone = (base.Media.InspectData.PersonRecognitionDone = true);
}

protected override void OnLoad()
{
BaseOnlineMediaSource.DownloadToStream(this._photoInfo.LargeUrl, base.LoadActionArgs.InputStream);
}

protected override void OnProcessMedia()
{
// The connection is read again for each media, so a change of sign-in or context is picked up on
// the next item.
FlickrMediaSource.Connection connection = this._flickrMediaSource.GetConnection();
this._flickrApi = connection.Api;
this._user = connection.User;
if (!connection.IsReady)
{
return;
}
try
{
// A media without a Uri skips the lookup and goes straight to inspection with no photo info.
if (!string.IsNullOrEmpty(base.Media.Uri))
{
this._photoId = FlickrHelper.GetPhotoId(base.Media.Uri);
this._photoInfo = this._flickrApi.PhotosGetInfo(this._photoId);
// No info for the id is treated as the photo being gone from the service, so the local media is
// removed.
if (this._photoInfo == null)
{
base.MediaSource.Medias.DeleteLock(base.Media);
return;
}
if (!this.DoDeleteAndRename())
{
return;
}
}
this.DoInspect();
}
finally
{
this._photoId = null;
this._photoInfo = null;
}
}

protected override void OnRename()
{
if (this._photoInfo == null)
{
return;
}
string newFilename = FileHelper.ChangeExtensionNoChecks(base.RenameActionArgs.NewName, null);
// Only the title changes; the existing description is sent back unchanged.
this._flickrApi.PhotosSetMeta(this._photoId, newFilename, this._photoInfo.Description);
this._photoInfo = this._flickrApi.PhotosGetInfo(this._photoId);
}

protected override bool OnRotate()
{
int angle = base.RotateActionArgs.Angle;
// A negative angle gets 360 added before the call, e.g. -90 becomes 270.
if (angle < 0)
{
angle += 360;
}
this._flickrApi.PhotosTransformRotate(this._photoId, angle);
this._photoInfo = this._flickrApi.PhotosGetInfo(this._photoId);
return true;
}

protected override MediaInspector.SaveResult OnSave()
{
string filename = Path.GetFileName(base.Media.Filename);
// The photoset name is the first folder path with the user name removed and leading backslashes
// trimmed, e.g. "alice\Holidays" becomes "Holidays".
string photosetName = base.Media.Filepath[0].Replace(this._user.UserName, "").TrimStart(new[]
{
'\\'

});
string photosetId = null;
if (base.SaveActionArgs.IsSaveAs)
{
// Save-as uploads a new photo and adopts its web URL as the media's Uri.
this._photoId = this._flickrApi.UploadPicture(base.SaveActionArgs.OutputStream, filename, "", "", "", true, false, false, ContentType.Photo, SafetyLevel.Safe, HiddenFromSearch.Visible);
this._photoInfo = this._flickrApi.PhotosGetInfo(this._photoId);
base.Media.Uri = this._photoInfo.WebUrl;
// Title matching here is exact and case-sensitive; the first matching photoset receives the photo.
foreach (Photoset photoset in this._flickrApi.PhotosetsGetList(this._user.UserId))
{
if (!(photoset.Title != photosetName))
{
photosetId = photoset.Title;
this._flickrApi.PhotosetsAddPhoto(photoset.PhotosetId, this._photoId);
break;
}
}
// With no match and a non-empty name, a new photoset is created around the uploaded photo, using
// the name as both title and description.
if (photosetId == null && !string.IsNullOrEmpty(photosetName))
{
this._flickrApi.PhotosetsCreate(photosetName, photosetName, this._photoId);
photosetId = photosetName;
}
// The folder path becomes the user name alone, or the user name plus a backslash plus the photoset
// title.
base.Media.Filepath = new[]
{
string.IsNullOrEmpty(photosetId) ? this._user.UserName : (this._user.UserName + '\\' + photosetId)
};
}
else
{
// Overwrite replaces the image of the photo whose id is taken from the media's Uri.
this._flickrApi.ReplacePicture(base.SaveActionArgs.OutputStream, filename, FlickrHelper.GetPhotoId(base.Media.Uri));
this._photoInfo = this._flickrApi.PhotosGetInfo(this._photoId);
}
return MediaInspector.SaveResult.Completed;
}

protected override bool OnWriteback()
{
this._flickrApi.PhotosSetDates(this._photoId, base.Media.DateTaken, DateGranularity.FullDate);
this._flickrApi.PhotosSetMeta(this._photoId, base.Media.Title ?? string.Empty, base.Media.Comment ?? string.Empty);
// A null keyword list sends an empty tag set, and null entries are skipped.
this._flickrApi.PhotosSetTags(this._photoId, (from k in base.Media.KeywordData.Keywords ?? new KeywordTag[0]
where k != null
select k.Word).ToArray());
this._photoInfo = this._flickrApi.PhotosGetInfo(this._photoId);
return true;
}

internal void ReadFileSize()
{
string sizeUrl = this._photoInfo.LargeUrl;
WebRequest webRequest = WebRequest.Create(sizeUrl);
// A HEAD request fetches only headers, so the size comes from ContentLength without downloading
// the image.
webRequest.Method = "HEAD";
using (WebResponse webResponse = webRequest.GetResponse())
{
base.Media.FileSize = (webResponse == null ? 0L : webResponse.ContentLength);
}
}

private void ReadImageSize()
{
// The size labelled "Large" (compared without regard to case) is preferred.
SizeCollection photoSizeCollection = this._flickrApi.PhotosGetSizes(this._photoId);
foreach (Size size in photoSizeCollection)
{
if ("Large".Equals(size.Label, StringComparison.OrdinalIgnoreCase))
{
base.Media.PixelWidth = size.Width;
base.Media.PixelHeight = size.Height;
return;
}
}
// Without a Large entry, the last size in the collection determines the stored dimensions. An empty collection
// gives a new Size().
Size size2 = photoSizeCollection.LastOrDefault<Size>() ?? new Size();
base.Media.PixelWidth = size2.Width;
base.Media.PixelHeight = size2.Height;
}

private void ReadKeywords()
{
string[] array = (from infoTag in this._flickrApi.TagsGetListPhoto(this._photoId)
select infoTag.Raw).ToArray<string>();
// No tags leaves Keywords null rather than an empty list.
base.Media.KeywordData.Keywords = ((array.Length == 0) ? null : base.KeywordTagService.GetOrCreateKeywords(array));
}
}
}
