/*
 * Keeps four separate URI-keyed Hashtables for data, strings, clipart and images, each reached
 * through its own Add, Check and Remove wrappers around one shared private helper. Each helper
 * locks the table it works on, so calls on the same table from different threads run one at a
 * time, while different tables never block each other. A table holds at most MAX_CACHE_SIZE
 * entries. When a table is full, adding first purges entries whose WeakReference target has been
 * collected, and otherwise drops the new item. Check returns the stored object unchanged, so a
 * caller that stored a WeakReference must dereference it itself.
 */
using System.Collections;
using System;

namespace Telranix.Core
{
    public static class Caching
    {
        private static Hashtable _dataCache = new Hashtable();
        private static Hashtable _clipartCache = new Hashtable();
        private static Hashtable _stringCache = new Hashtable();
        private static Hashtable _imageCache = new Hashtable();

        /// <summary>
        /// Limit shared by all four tables; AddToCache inserts only while the count differs from
        /// it, so no table grows past it.
        /// </summary>
        private static int MAX_CACHE_SIZE = 300;

        /// <summary>
        /// Inserts only when the key is absent, so adding an existing URI again keeps the first
        /// value; call the matching Remove first to replace it.
        /// </summary>
        private static void AddToCache(Uri uri, object obj, Hashtable table)
        {
            lock (table)
            {
                if (!table.Contains(uri))
                {
                    // Cleanup runs only once the cap is reached, and only values wrapped in a
                    // WeakReference whose Target is null are purged; plain objects stay until
                    // removed explicitly.
                    if (table.Count == MAX_CACHE_SIZE)
                    {
                        ArrayList toRemove = new ArrayList();
                        // remove all dead references
                        foreach (DictionaryEntry entry in table)
                        {
                            WeakReference weakRef = entry.Value as WeakReference;
                            if (weakRef != null)
                            {
                                if (weakRef.Target == null)
                                {
                                    toRemove.Add(entry.Key);
                                }
                            }
                        }

                        // Keys are gathered first and removed afterwards because a Hashtable
                        // cannot be changed while it is being enumerated.
                        foreach (object entry in toRemove)
                        {
                            table.Remove(entry);
                        }
                    }

                    // still bigger than max cache size, cant do anything about it
                    if (table.Count != MAX_CACHE_SIZE)
                    {
                        table[uri] = obj;
                    }

                }
            }
        }

        public static void AddToDataCache(Uri uri, object obj)
        {
            AddToCache(uri, obj, _dataCache);
        }

        public static void AddToStringCache(Uri uri, object obj)
        {
            AddToCache(uri, obj, _stringCache);
        }

        public static void AddToClipartCache(Uri uri, object obj)
        {
            AddToCache(uri, obj, _clipartCache);
        }

        public static void AddToImageCache(Uri uri, object obj)
        {
            AddToCache(uri, obj, _imageCache);
        }

        private static object CheckCache(Uri uri, Hashtable table)
        {
            object obj;
            lock (table)
            {
                // The Hashtable indexer returns null for a missing key, so null means a miss or a
                // stored null.
                obj = table[uri];
            }

            return obj;
        }

        public static object CheckDataCache(Uri uri)
        {
            return CheckCache(uri, _dataCache);
        }

        public static object CheckStringCache(Uri uri)
        {
            return CheckCache(uri, _stringCache);
        }

        public static object CheckClipartCache(Uri uri)
        {
            return CheckCache(uri, _clipartCache);
        }

        public static object CheckImageCache(Uri uri)
        {
            return CheckCache(uri, _imageCache);
        }

        private static void RemoveFromCache(Uri uri, Hashtable table)
        {
            lock (table)
            {
                if (table.Contains(uri))
                    table.Remove(uri);
            }
        }

        public static void RemoveFromDataCache(Uri uri)
        {
            RemoveFromCache(uri, _dataCache);
        }

        public static void RemoveFromStringCache(Uri uri)
        {
            RemoveFromCache(uri, _stringCache);
        }

        public static void RemoveFromClipartCache(Uri uri)
        {
            RemoveFromCache(uri, _clipartCache);
        }

        public static void RemoveFromImageCache(Uri uri)
        {
            RemoveFromCache(uri, _imageCache);
        }
    }
}
