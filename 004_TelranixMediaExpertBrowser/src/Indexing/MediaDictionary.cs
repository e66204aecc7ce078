using System;
using System.Collections.Generic;
using System.Threading;

namespace Telranix.MediaExpert.Browser.Indexing
{
    /// <summary>
    /// Media indexed by Uri, compared ordinal and case-insensitive, so Uris differing only in case
    /// share one entry.
    /// </summary>
    public sealed class MediaDictionary : Dictionary<String, Media>
    {
        private readonly MediaSource _mediaSource;

        public MediaDictionary(MediaSource mediaSource)
            : base(StringComparer.OrdinalIgnoreCase)
        {
            _mediaSource = mediaSource;
        }

        // add or replace the given media to the dictionary; if an already existing
        // media with the same Uri exists in the dictionary,
        // mark it as deleted, and enqueue it so that it'll be removed from the database
        public void AddReplace(Media media)
        {
            Media replacedMedia;
            // Re-adding the same instance is a plain overwrite; only a different instance under
            // that Uri is flagged deleted and queued for removal.
            if (TryGetValue(media.Uri, out replacedMedia) && ReferenceEquals(replacedMedia, media) == false)
            {
                Remove(media.Uri);
                replacedMedia.SourceData.IsDeleted = true;
                replacedMedia.SourceData.IsScanned = true;
                _mediaSource.InspectorQueue.Enqueue(replacedMedia);
            }

            this[media.Uri] = media;
            media.SourceData.IsScanned = true;
        }

        /// <summary>
        /// Methods ending in Lock hold the monitor on this dictionary; the unlocked versions expect
        /// the caller to hold it already.
        /// </summary>
        public void AddReplaceLock(Media media)
        {
            var isLocked = false;

            try
            {
                // The ref flag records whether the lock was really taken, so finally releases only
                // a lock that is held.
                Monitor.Enter(this, ref isLocked);
                AddReplace(media);
            }
            finally
            {
                if (isLocked)
                    Monitor.Exit(this);
            }
        }


        /// <summary>
        /// Flags the media deleted and scanned even when the dictionary holds a different instance
        /// under its Uri and so keeps that entry.
        /// </summary>
        public void Delete(Media media)
        {
            Remove(media);
            media.SourceData.IsDeleted = true;
            media.SourceData.IsScanned = true;
        }

        public void DeleteLock(Media media)
        {
            var isLocked = false;

            try
            {
                Monitor.Enter(this, ref isLocked);
                Delete(media);
            }
            finally
            {
                if (isLocked)
                    Monitor.Exit(this);
            }
        }


        // remove the entry from the dictionary only if it refers to the given media
        public void Remove(Media media)
        {
            Media reference;
            // Guards against dropping a newer instance that replaced this one under the same Uri.
            if (TryGetValue(media.Uri, out reference) && ReferenceEquals(reference, media))
                Remove(media.Uri);
        }

        /// <summary>
        /// Clears scanned on every entry so that a later scan can set it again on each item it
        /// finds.
        /// </summary>
        public void ResetIsScanFlagLock()
        {
            var isLocked = false;

            try
            {
                Monitor.Enter(this, ref isLocked);
                foreach (var media in Values)
                {
                    media.SourceData.IsScanned = false;
                }
            }
            finally
            {
                if (isLocked)
                    Monitor.Exit(this);
            }
        }
    }
}
