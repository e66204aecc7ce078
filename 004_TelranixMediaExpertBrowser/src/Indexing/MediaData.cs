using System;
using System.Windows.Media.Imaging;

namespace Telranix.MediaExpert.Browser.Indexing
{
    /// <summary>
    /// Ordinals of the columns in MediaDbReaderWriter.Select, in the order the SELECT lists them.
    /// </summary>
    internal enum MediaDbColumn
    {
        ApplicationName, CameraManufacturer, CameraModel, Comment, Copyright, DateTaken, FileCreateTime,
        FileModifiedTime, Filename, Filepath, FileSize, HasThumbnail, Id, InspectMetadataDone, InspectTimestamp,
        KeywordData, PersonData, PersonRecognitionDone, PixelHeight, PixelWidth, Rating, SourceId, Subject, Title,
        Writeback, Uri
    }

    /// <summary>
    /// Where a Media stands against the MediaElement table.
    /// </summary>
    internal enum MediaDbState
    {
        New,
        Inserted,
        Deleted
    }

    internal struct DatabaseData
    {
        internal MediaDbState State;
    }

    internal struct ThumbnailData
    {
        internal BitmapSource Bitmap;
        internal bool HasThumbnail;
        internal object LockInstance;
        internal int Refreshed;
    }

    public struct SourceData
    {
        public bool IsDeleted;
        public bool IsScanned;
    }
}

namespace Telranix.MediaExpert.Browser
{
    /// <summary>
    /// Source.DriveType values of the online accounts; the other values are System.IO.DriveType.
    /// </summary>
    public enum SourceType
    {
        OnlineFacebook = 8,
        OnlineFlickr = 9,
        OnlinePicasa = 10
    }

    /// <summary>
    /// Source.DriveType values (System.IO.DriveType) as integers.
    /// </summary>
    public static class DriveTypes
    {
        public const int Removable = (int)System.IO.DriveType.Removable;
        public const int Fixed = (int)System.IO.DriveType.Fixed;
        public const int Network = (int)System.IO.DriveType.Network;
    }
}
