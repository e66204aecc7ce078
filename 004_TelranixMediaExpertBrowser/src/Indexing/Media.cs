/*
 * Holds the indexed state of one media file: its id and owning source, location, size and pixel
 * dimensions, descriptive and camera metadata, rating, keyword and person tags, and internal data
 * used for the database, inspection, actions and thumbnails.
 */
namespace Telranix.MediaExpert.Browser.Indexing {
    using System;
    using Telranix.MediaExpert.Browser.Helpers;


    public sealed class Media {

        #region Internal Fields

        internal MediaActions Actions;
        internal DatabaseData DatabaseData;
        internal ElementInstance ElementInstance; 
        internal InspectData InspectData;
        internal bool IsRawFile;
        internal bool IsReadOnly;
        internal string[] Filepath;
        internal bool IsVisible;
        internal long FileSize;
        internal readonly long Id;
        internal readonly MediaSource MediaSource;
        internal int PixelHeight;
        internal int PixelWidth;
        internal ThumbnailData ThumbnailData;
        internal int UiLockState;
        internal string Uri;

        #endregion


        #region Public Fields

        public string ApplicationName;
        public string CameraManufacturer;
        public string CameraModel;
        public string Comment;
        public string Copyright;
        public string Filename;
        public KeywordTagData KeywordData;
        public PersonTagData PersonData;
        public int Rating;
        public SourceData SourceData;
        public string Subject;
        public string Title;

        #endregion

        #region Private Fields
        private DateTime _created;
        private DateTime _dateTaken;
        private DateTime _modified;

        #endregion





        #region Constructor

        /// <summary>
        /// All three dates start at the current local time until the real values are assigned.
        /// </summary>
        internal Media(long id, MediaSource mediaSource, string uri) {
            Id = id;
            Uri = uri;
            MediaSource = mediaSource;
            Created = Modified = DateTaken = DateTime.Now;
            ThumbnailData.LockInstance = new Object();
        }

        #endregion





        #region Factory

        public static Media CreateEmpty(string uri, MediaSource mediaSource, string filepath) {
            Media result = new Media(-1, mediaSource, uri);
            result.Filename = "D4D03FEB-A700-4e3a-9FE1-681111383F9F.jpg";
            result.Filepath = new string[] { filepath };
            result.SourceData.IsScanned = true;
            return result;
        }

        #endregion





        #region IToStringProvider

        public override string ToString() {
            // Joins the first folder in Filepath with Filename, so Filepath must hold at least one
            // entry.
            return FileHelper.CombineNoChecks(Filepath[0], Filename);
        }

        #endregion





        #region Public Properties (Non-Internal)

        public DateTime Created {
            get { return _created; }
            set { _created = value; }
        }

        public DateTime DateTaken {
            get { return _dateTaken; }
            set { _dateTaken = value; }
        }

        public DateTime Modified {
            get { return _modified; }
            set { _modified = value; }
        }
        #endregion
    }
}
