/*
 * Identifies a folder on a media source for folder grouping. Equality and hashing use the raw
 * Path, ignoring case, together with the MediaSource. CompareTo instead orders by the source's
 * online state, drive type and name, and only then by FriendlyPath.
 */
using System;
using Telranix.MediaExpert.Browser.Indexing;

namespace Telranix.MediaExpert.Browser.Organizing
{
    public struct FolderKey : IEquatable<FolderKey>, IComparable<FolderKey>
    {
        public FolderKey(MediaSource mediaSource, string path, string friendlyPath, bool haveFriendlyPath)
            : this()
        {
            if (mediaSource == null)
            {
                throw new ArgumentNullException("mediaSource");
            }
            FriendlyPath = friendlyPath;
            HaveFriendlyPath = haveFriendlyPath;
            MediaSource = mediaSource;
            Path = path;
        }

        public string FriendlyPath { get; set; }

        public bool HaveFriendlyPath { get; private set; }

        public MediaSource MediaSource { get; private set; }

        public string Path { get; set; }

        public bool Equals(FolderKey other)
        {
            // Keys match when their paths differ only in case and their MediaSource values compare
            // equal with ==. FriendlyPath and HaveFriendlyPath play no part.
            return StringComparer.OrdinalIgnoreCase.Equals(other.Path, this.Path) && other.MediaSource == this.MediaSource;
        }

        public int CompareTo(FolderKey other)
        {
            // Sort order: offline sources come before online ones, and online sources go by
            // smaller DriveType first. Next comes source Name, ignoring case, then keys with a
            // friendly path before keys without one. Last comes FriendlyPath, ignoring case, with
            // the MediaSource hash code breaking ties.
            int comparison;
            if (this.MediaSource.Source.IsOnline)
            {
                if (!other.MediaSource.Source.IsOnline)
                {
                    return 1;
                }
                if ((comparison = this.MediaSource.Source.DriveType - other.MediaSource.Source.DriveType) != 0)
                {
                    return comparison;
                }
            }
            else if (other.MediaSource.Source.IsOnline)
            {
                return -1;
            }

            if ((comparison = StringComparer.OrdinalIgnoreCase.Compare(this.MediaSource.Source.Name, other.MediaSource.Source.Name)) != 0)
            {
                return comparison;
            }

            if (!this.HaveFriendlyPath)
            {
                if (other.HaveFriendlyPath)
                {
                    return 1;
                }
            }
            else if (!other.HaveFriendlyPath)
            {
                return -1;
            }

            if ((comparison = StringComparer.OrdinalIgnoreCase.Compare(this.FriendlyPath, other.FriendlyPath)) == 0)
            {
                comparison = this.MediaSource.GetHashCode().CompareTo(other.MediaSource.GetHashCode());
            }
            return comparison;
        }

        public override int GetHashCode()
        {
            // Hashes Path with the same case-insensitive comparer Equals uses, so equal keys hash
            // alike. StringComparer.OrdinalIgnoreCase.GetHashCode throws on a null Path.
            return MediaSource.GetHashCode() ^ StringComparer.OrdinalIgnoreCase.GetHashCode(Path);
        }
    }
}
