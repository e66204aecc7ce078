/*
 * Paths and timestamp recorded for one cached media entry.
 */
using System;

namespace Telranix.MediaExpert.Browser.Caching
{
    public class CacheItem
    {
        public string FilePath { get; set; }
        public string FilePathEdit { get; set; }
        public DateTime LastModified { get; set; }
    }
}
