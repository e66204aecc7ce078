/*
 * Maps cache item ids to files inside AppEnvironment.CachePath and hands out read or write streams
 * for them. The static constructor wipes and recreates that folder once per process, before the
 * type is first used, so files from earlier runs are not reused. Entries are made on demand by the
 * stream methods with a fresh GUID file name, or registered for an existing file by name. Each
 * entry has a main path and an edit path, and the isNgp flag picks between them. GetFilePath and
 * GetLastModified answer from the map alone, while Exists also checks the disk.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;

namespace Telranix.MediaExpert.Browser.Caching
{
    public class CacheService
    {
        static CacheService()
        {
            Clear();
        }

        /// <summary>
        /// Creates a new instance of the <see cref="CacheService"/> class.
        /// </summary>
        public CacheService()
        {
            _cacheItems = new ConcurrentDictionary<string, CacheItem>();
        }

        /// <summary>
        /// Registers a file already in the cache folder without creating or checking it; an id that
        /// is already present keeps its old entry. Example: filename "a.png" gives CachePath\a.png
        /// and CachePath\a.png.tmp.ngm.
        /// </summary>
        public void AddCacheItemFromExistingFile(string cacheItemId, string filename)
        {
            if(_cacheItems.ContainsKey(cacheItemId))
                return;

           var cacheItem = new CacheItem()
                            {
                                LastModified = DateTime.Now,
                                FilePath = Path.Combine(AppEnvironment.CachePath, filename),
                                FilePathEdit = Path.Combine(AppEnvironment.CachePath, filename + ".tmp.ngm"),
                            };

            _cacheItems.Add(cacheItemId, cacheItem);
        }

        /// <summary>
        /// Deletes the folder recursively and recreates it. IOException and
        /// UnauthorizedAccessException are swallowed, so a failure leaves whatever state the delete
        /// reached. The stream methods recreate the folder later if it is missing.
        /// </summary>
        public static void Clear()
        {
            try
            {
                if(Directory.Exists(AppEnvironment.CachePath))
                {
                    Directory.Delete(AppEnvironment.CachePath, true);
                }

                CreateCacheFolderIfNotExists();
            }
            catch (IOException)
            {    
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        private static void CreateCacheFolderIfNotExists()
        {
            if (!Directory.Exists(AppEnvironment.CachePath))
            {
                Directory.CreateDirectory(AppEnvironment.CachePath);
            }
        }

        /// <summary>
        /// Names the file by a new GUID so entries never share a file. A null or empty extension
        /// becomes ".jpg", giving &lt;guid&gt;.jpg and &lt;guid&gt;.jpg.tmp.ngm, and an extension
        /// without its dot is appended as is. Add throws ArgumentException for an id that is
        /// already mapped, so callers look it up with GetCacheItem first.
        /// </summary>
        private CacheItem CreateCacheItem(string cacheItemId, string extension)
        {
            var guid = Guid.NewGuid();

            if (string.IsNullOrEmpty(extension))
            {
               extension = ".jpg";
            }

            var cacheItem = new CacheItem()
                            {
                                LastModified = DateTime.Now,
                                FilePath = Path.Combine(AppEnvironment.CachePath, guid + extension),
                                FilePathEdit = Path.Combine(AppEnvironment.CachePath, guid + extension + ".tmp.ngm"),
                            };

            _cacheItems.Add(cacheItemId, cacheItem);
            return cacheItem;
        }


        public void EnsureCahePath()
        {
            CreateCacheFolderIfNotExists();
        }

        /// <summary>
        /// True only when the id is mapped and its main file exists on disk; the edit file is not
        /// checked.
        /// </summary>
        public bool Exists(string cacheItemId)
        {
            CacheItem cacheItem;
            _cacheItems.TryGetValue(cacheItemId, out cacheItem);

            return cacheItem != null && File.Exists(cacheItem.FilePath);
        }

        private CacheItem GetCacheItem(string cacheItemId)
        {
            CacheItem cacheItem;
            _cacheItems.TryGetValue(cacheItemId, out cacheItem);
            return cacheItem;
        }

        /// <summary>
        /// Keys by ElementInstance.Id as a string, the same key used when a cancelled Job removes
        /// its element.
        /// </summary>
        public string GetFilePath(ElementInstance elementInstance)
        {
            return GetFilePath(elementInstance.Id.ToString());
        }

        public string GetFilePath(string cacheItemId)
        {
            var cacheItem = GetCacheItem(cacheItemId);
            if (cacheItem == null)
                return null;

            return cacheItem.FilePath;
        }

        public DateTime? GetLastModified(string cacheItemId)
        {
            var cacheItem = GetCacheItem(cacheItemId);
            if (cacheItem == null)
                return null;

            return cacheItem.LastModified;
        }

        /// <summary>
        /// An unknown id gets a new entry first; the file is then opened with FileMode.Open, so a
        /// file that was never written throws FileNotFoundException while the new entry stays
        /// registered. FileShare.Read lets other readers open the file at the same time.
        /// </summary>
        public MediaCacheStream GetReadStream(string cacheItemId, string extension, CancellationToken cancellationToken, bool isNgp = false)
        {
            var cacheItem = GetCacheItem(cacheItemId) ?? CreateCacheItem(cacheItemId, extension);
            var filepath = isNgp ? cacheItem.FilePathEdit: cacheItem.FilePath;

            CreateCacheFolderIfNotExists();
            return new MediaCacheStream(new FileStream(filepath, FileMode.Open, FileAccess.Read, FileShare.Read), cancellationToken);
        }

        /// <summary>
        /// FileMode.Create makes the file or truncates an existing one; the folder is recreated
        /// first in case Clear or an outside delete removed it.
        /// </summary>
        public MediaCacheStream GetWriteStream(string cacheItemId, string extension, CancellationToken cancellationToken, bool isNgp = false)
        {
            var cacheItem = GetCacheItem(cacheItemId) ?? CreateCacheItem(cacheItemId, extension);
            string filepath = isNgp ? cacheItem.FilePathEdit : cacheItem.FilePath;

            CreateCacheFolderIfNotExists();
            return new MediaCacheStream(new FileStream(filepath, FileMode.Create), cancellationToken);
        }

        public void Remove(ElementInstance elementInstance)
        {
            Remove(elementInstance.Id.ToString());
        }

        /// <summary>
        /// Drops the entry before deleting its main file, so the id is forgotten even if the delete
        /// fails; IO and access errors are swallowed, and only FilePath is deleted.
        /// </summary>
        public void Remove(string cacheItemId)
        {
            var cacheItem = GetCacheItem(cacheItemId);
            if (cacheItem != null)
            {
                try
                {
                    _cacheItems.Remove(cacheItemId);
                    File.Delete(cacheItem.FilePath);
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }

        /// <summary>
        /// Map held by each instance: two CacheService instances share the folder but not their
        /// entries.
        /// </summary>
        readonly IDictionary<string, CacheItem> _cacheItems;
    }
}
