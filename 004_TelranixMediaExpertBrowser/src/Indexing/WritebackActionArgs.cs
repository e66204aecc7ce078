/*
 * Collects metadata values to write back to a Media, then applies them to it in one step.
 */
using System;

namespace Telranix.MediaExpert.Browser.Indexing
{
    public sealed class WritebackActionArgs
    {
        private readonly Media _media;
        public string ApplicationName;
        public string CameraManufacturer;
        public string CameraModel;
        public string Comment;
        public string Copyright;

        private DateTime _dateTaken;

        public KeywordTag[] Keywords;
        public PersonTagPosition[] PersonPositions;
        public int Rating;
        public string Subject;
        public string Title;

        /// <summary>
        /// Internal, so only code in this assembly creates it, bound to a single media.
        /// </summary>
        internal WritebackActionArgs(Media media)
        {
            _media = media;
        }

        public DateTime DateTaken
        {
            get { return _dateTaken; }
            set { _dateTaken = value; }
        }

        /// <summary>
        /// Copies every field unconditionally, so any field left unset overwrites the media with
        /// null, zero or a default DateTime.
        /// </summary>
        public void Complete()
        {
            _media.ApplicationName = ApplicationName;
            _media.CameraManufacturer = CameraManufacturer;
            _media.CameraModel = CameraModel;
            _media.Comment = Comment;
            _media.Copyright = Copyright;
            _media.DateTaken = _dateTaken;
            _media.KeywordData.Keywords = Keywords;
            _media.PersonData.PersonPositions = PersonPositions;
            _media.Rating = Rating;
            _media.Subject = Subject;
            _media.Title = Title;
            // The args are attached to the media before the update and enqueue, so the pending
            // writeback is in place when those run.
            _media.Actions.Writeback = this;

            _media.MediaSource.UpdateMedia(_media);
            _media.MediaSource.InspectorQueue.Enqueue(_media);
        }
    }
}
