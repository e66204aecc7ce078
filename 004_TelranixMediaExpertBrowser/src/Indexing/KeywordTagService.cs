/*
 * Keeps the keyword catalogue both in memory and in the Keyword database table, and tags or untags
 * media instances with those keywords. Each keyword lives in three places: an observable
 * collection for the UI, a map by id, and a case-insensitive map by word. The instance methods
 * that add or remove keywords update the table and all three, under one ReaderWriterLock. New ids
 * come from incrementing the largest id seen so far, which the initial load computes. The nested
 * reader and writer types turn a media item's keywords into a database blob of ids and back, and
 * turn image metadata words into keywords.
 */
namespace Telranix.MediaExpert.Browser.Indexing {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Data;
    using System.Data.Common;
    using System.Data.SqlServerCe;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Media.Imaging;
    using System.IO;
    using Telranix.MediaExpert.Browser;
    using Telranix.MediaExpert.Browser.Helpers;


    public sealed class KeywordTagService {


        #region Fields

        /// <summary>
        /// Cached instance, resolved lazily by Current from the application resources.
        /// </summary>
        private static KeywordTagService _current;

        /// <summary>
        /// Highest id handed out so far, pre-incremented for each new keyword: after loading ids 3
        /// and 8 the next keyword gets 9. It is only changed while the writer lock is held.
        /// </summary>
        private long _keywordId;

        private readonly KeywordTagCollection _keywords;
        private readonly Dictionary<long, KeywordTag> _keywordsById;
        /// <summary>
        /// OrdinalIgnoreCase makes "Beach" and "beach" the same keyword for lookups and for
        /// duplicate checks.
        /// </summary>
        private readonly Dictionary<string, KeywordTag> _keywordsByWord;
        /// <summary>
        /// Guards the two maps and _keywordId, and is also taken directly by the nested reader
        /// types.
        /// </summary>
        private readonly ReaderWriterLock _lock;

        #endregion





        #region Constructor

        public KeywordTagService() {
            _keywords = new KeywordTagCollection();
            _keywordsById = new Dictionary<long, KeywordTag>();
            _keywordsByWord = new Dictionary<string, KeywordTag>(StringComparer.OrdinalIgnoreCase);
            _lock = new ReaderWriterLock();

            // InitAsync sets the event only after it holds the writer lock, so any call made after
            // the constructor returns blocks on the lock until the table has been loaded.
            using(ManualResetEvent mre = new ManualResetEvent(false)) {
                ThreadPool.QueueUserWorkItem(o => InitAsync(mre));
                mre.WaitOne();
            }

            // The items arrive later, through a dispatcher callback queued by InitAsync.
            Keywords = new ReadOnlyObservableCollection<KeywordTag>(_keywords);
        }

        #endregion





        #region Properties

        public static KeywordTagService Current {
            // Looks up the resource key "KeywordTagService" on first access and caches it, so
            // Application.Current must exist and declare that resource.
            get { return _current ?? (_current = (KeywordTagService)Application.Current.FindResource("KeywordTagService")); }
        }

        public ReadOnlyObservableCollection<KeywordTag> Keywords { get; private set; }

        #endregion





        #region Public Methods

        /// <summary>
        /// Returns null when the word already exists under any casing. Otherwise it creates the row
        /// and adds the keyword to the collection on the calling thread.
        /// </summary>
        public KeywordTag AddKeyword(string word) {
            _lock.AcquireWriterLock(-1);
            try {
                if(_keywordsByWord.ContainsKey(word)) {
                    //Keyword already exists.
                    return null;
                }

                
                // The id is consumed even if the insert below throws, but then nothing is added to
                // the maps.
                KeywordTag keyword = new KeywordTag(++_keywordId, word);

                using(SqlCeConnection connection = Database.CreateConnection())
                using(KeywordInserter inserter = new KeywordInserter(connection)) {
                    connection.Open();
                    inserter.Insert(keyword.Id, word);
                }

                // The row is written first, so the in-memory structures only gain keywords that
                // were persisted.
                _keywords.Add(keyword);
                _keywordsById.Add(keyword.Id, keyword);
                _keywordsByWord.Add(word, keyword);
                return keyword;

            } finally {
                _lock.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// Deletes every keyword that no media instance in any source references, and returns how
        /// many were deleted. With keywords A, B, C, D, E where only A, B and C are tagged, D and E
        /// are deleted and 2 is returned.
        /// </summary>
        public int CleanUntaggedKeywords() {
            _lock.AcquireWriterLock(-1);
            try {
                HashSet<KeywordTag> keywords = new HashSet<KeywordTag>(_keywords);
                foreach(Source source in MediaSourcesService.Current.Sources) {
                    MediaSource mediaSource = source.MediaSource;
                    if(mediaSource == null) continue;
                    foreach(ElementInstance item in mediaSource.Instances) {
                        KeywordTag[] itemKeywords = item.Media.KeywordData.Keywords;
                        if(itemKeywords == null) continue;

                        for(int i = itemKeywords.Length - 1; i > -1; i--) {
                            // Once every catalogue keyword has been seen on some item, nothing can
                            // be untagged, so the scan stops and returns 0.
                            if(keywords.Remove(itemKeywords[i]) && keywords.Count == 0) { //All keywords are tagged to something!
                                return 0;
                            }
                        }
                    }
                }

                //Keywords in Hashset now only exists if they are not tagged to anything.

                using(SqlCeConnection connection = Database.CreateConnection())
                using(KeywordDeleter deleter = new KeywordDeleter(connection)) {
                    connection.Open();

                    // RemoveKeyword changes the service's structures but not this set, so the
                    // set's Count below still equals the number deleted.
                    foreach(KeywordTag keyword in keywords) {
                        deleter.Delete(keyword.Id);
                        RemoveKeyword(keyword);
                    }
                }

                return keywords.Count;

            } finally {
                _lock.ReleaseWriterLock();
            }
        }

        internal KeywordTagMetadataReader CreateMetadataReader() {
            return new KeywordTagMetadataReader(this);
        }

        internal DbReaderWriter CreateDbReaderWriter() {
            return new DbReaderWriter(this);
        }

        /// <summary>
        /// Untags the keyword from every loaded instance through writebacks first, then deletes its
        /// row and removes it from memory.
        /// </summary>
        public void DeleteKeyword(KeywordTag keyword) {
            _lock.AcquireWriterLock(-1);
            try {
                foreach(Source source in MediaSourcesService.Current.Sources) {
                    MediaSource mediaSource = source.MediaSource;
                    if(mediaSource != null)
                        RemoveKeyword(keyword, mediaSource.Instances);
                }

                using(SqlCeConnection connection = Database.CreateConnection())
                using(KeywordDeleter deleter = new KeywordDeleter(connection)) {
                    connection.Open();
                    deleter.Delete(keyword.Id);
                    RemoveKeyword(keyword);
                }


            } finally {
                _lock.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// Returns null for a null or empty argument. Unknown words are skipped, so the list can be
        /// shorter than words and its indexes need not match them.
        /// </summary>
        public List<KeywordTag> FindKeywords(params string[] words) {
            if(words == null || words.Length == 0) return null;

            _lock.AcquireReaderLock(-1);
            try {
                List<KeywordTag> keywords = new List<KeywordTag>(words.Length);
                for(int i = 0; i < words.Length; i++) {
                    KeywordTag keyword;
                    if(_keywordsByWord.TryGetValue(words[i], out keyword))
                        keywords.Add(keyword);
                }

                return keywords;

            } finally {
                _lock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// The result is aligned by index with words, and missing words are created on one shared
        /// connection. The maps are updated at once, so a word repeated in the input, such as "sun"
        /// and "Sun", yields the same instance twice and only one row.
        /// </summary>
        public KeywordTag[] GetOrCreateKeywords(params string[] words) {
            if(words == null || words.Length == 0) return null;

            _lock.AcquireWriterLock(-1);
            KeywordTag[] keywords;
            try {
                List<KeywordTag> newKeywords = new List<KeywordTag>();
                keywords = new KeywordTag[words.Length];
                using(SqlCeConnection connection = Database.CreateConnection())
                using(KeywordInserter inserter = new KeywordInserter(connection)) {
                    connection.Open();

                    for(int i = 0; i < keywords.Length; i++) {
                        KeywordTag keyword;
                        if(!_keywordsByWord.TryGetValue(words[i], out keyword)) {
                            keyword = new KeywordTag(++_keywordId, words[i]);
                            inserter.Insert(keyword.Id, keyword.Word);
                            newKeywords.Add(keyword);
                            _keywordsById.Add(keyword.Id, keyword);
                            _keywordsByWord.Add(keyword.Word, keyword);
                        }
                        keywords[i] = keyword;
                    }
                }

                // The maps change inside the lock, but when the caller is off the UI thread the
                // collection update is queued and may run after the lock is released.
                if(newKeywords.Count != 0) {
                    Action action = () => {
                        foreach(KeywordTag keyword in newKeywords)
                            _keywords.Add(keyword);
                    };

                    if(Application.Current.Dispatcher.CheckAccess())
                        action();
                    else
                        //Dispatcher only if not dispatcher thread, since this most likely is called in a background thread
                        Application.Current.Dispatcher.BeginInvoke(action);
                }


            } finally {
                _lock.ReleaseWriterLock();
            }
            return keywords;
        }

        #endregion





        #region Init

        /// <summary>
        /// Loads every row of the Keyword table into the maps while holding the writer lock, then
        /// hands the list to the UI thread.
        /// </summary>
        private void InitAsync(EventWaitHandle resetEvent) {
            _lock.AcquireWriterLock(-1);
            try {
                resetEvent.Set();
                List<KeywordTag> keywords = new List<KeywordTag>();
                using(SqlCeConnection connection = Database.CreateConnection())
                using(SqlCeCommand command = connection.CreateCommand()) {
                    command.CommandText = "SELECT [id], [word] FROM Keyword";
                    connection.Open();

                    using(SqlCeDataReader reader = command.ExecuteReader()) 
                        while(reader.Read()) {
                            KeywordTag keyword = new KeywordTag(reader.GetInt64(0), reader.GetString(1));
                            _keywordsById.Add(keyword.Id, keyword);
                            _keywordsByWord.Add(keyword.Word, keyword);
                            keywords.Add(keyword);
                            // Keeps _keywordId at the largest stored id, so new ids continue after
                            // it.
                            _keywordId = Math.Max(_keywordId, keyword.Id);
                        }
                }

                // With an empty table, _keywordId stays 0 and the first new keyword gets id 1.
                if(keywords.Count == 0) return;

                // IsDelayed suppresses the per-item Add notifications, so the UI receives one
                // Reset instead of one event per keyword.
                Action action = () => {
                    _keywords.IsDelayed = true;
                    foreach(KeywordTag keyword in keywords)
                        _keywords.Add(keyword);
                    _keywords.IsDelayed = false;
                    _keywords.RaiseReset();
                };


                // Queued asynchronously, so Keywords can briefly be empty while the maps are
                // already full.
                Application.Current.Dispatcher.BeginInvoke(action);

            } finally {
                _lock.ReleaseWriterLock();
            }
        }

        #endregion





        #region Remove

        /// <summary>
        /// Removes the keyword from memory only; callers delete the database row themselves.
        /// </summary>
        private void RemoveKeyword(KeywordTag keyword) {
            _keywords.Remove(keyword);
            _keywordsById.Remove(keyword.Id);
            _keywordsByWord.Remove(keyword.Word);
        }

        /// <summary>
        /// Scans from the end and removes only the first match it meets. When that match was the
        /// only entry, the writeback gets null rather than an empty array.
        /// </summary>
        public static void RemoveKeyword(KeywordTag keyword, ElementInstance elementInstance) {
            KeywordTag[] keywords = elementInstance.Media.KeywordData.Keywords;
            if(keywords == null) return;

            for(int i = keywords.Length - 1; i > -1; i--) {
                if(keywords[i] == keyword) {
                    WritebackActionArgs writebackArgs = elementInstance.CreateWriteback();
                    writebackArgs.Keywords = keywords.Length == 1 ? null : Helper.RemoveAt(keywords, i);
                    writebackArgs.Complete();
                    return;
                }
            }
        }

        public static void RemoveKeyword(KeywordTag keyword, IEnumerable<ElementInstance> elementInstances) {
            // Iterates a copied list, so the loop does not enumerate the source sequence while
            // writebacks run.
            List<ElementInstance> instances = elementInstances.ToList();
            foreach(ElementInstance instance in instances) {
                RemoveKeyword(keyword, instance);
            }
        }

        #endregion





        #region Rename

        /// <summary>
        /// Renames by replacement: a keyword with a fresh id is created, swapped into every
        /// instance, and the old row is deleted. It returns false when newWord matches any existing
        /// word case-insensitively, including the keyword itself, so renaming "cat" to "Cat"
        /// returns false.
        /// </summary>
        public bool RenameKeyword(KeywordTag keyword, string newWord) {
            _lock.AcquireWriterLock(-1);
            try {
                KeywordTag updatedKeyword;
                if(_keywordsByWord.TryGetValue(newWord, out updatedKeyword)) {
                    //Keyword already exists! Unable to rename.
                    return false;
                }

                updatedKeyword = new KeywordTag(++_keywordId, newWord);

                using(SqlCeConnection connection = Database.CreateConnection())
                using(KeywordDeleter deleter = new KeywordDeleter(connection))
                using(KeywordInserter inserter = new KeywordInserter(connection)) {
                    connection.Open();
                    inserter.Insert(updatedKeyword.Id, newWord);

                    _keywords.Add(updatedKeyword);
                    _keywordsById.Add(updatedKeyword.Id, updatedKeyword);
                    _keywordsByWord.Add(newWord, updatedKeyword);

                    foreach(Source source in MediaSourcesService.Current.Sources) {
                        MediaSource mediaSource = source.MediaSource;
                        if(mediaSource == null) continue;
                        for(int i = 0; i < mediaSource.Instances.Count; i++) {
                            ElementInstance instance = mediaSource.Instances[i];
                            KeywordTag[] instanceKeywords = instance.Media.KeywordData.Keywords;
                            if(instanceKeywords == null) continue;
                        
                            for(int j = instanceKeywords.Length - 1; j > -1; j--) {
                                if(instanceKeywords[j] == keyword) {
                                    // Overwrites the slot in the instance's current array, then
                                    // copies that array so the writeback receives its own array.
                                    instanceKeywords[j] = updatedKeyword;
                                    KeywordTag[] tag = new KeywordTag[instanceKeywords.Length];
                                    Array.Copy(instanceKeywords, tag, instanceKeywords.Length);
                                    WritebackActionArgs writebackArgs = instance.CreateWriteback();
                                    writebackArgs.Keywords = tag;
                                    writebackArgs.Complete();
                                    // Only one occurrence per instance is replaced, the last one
                                    // in the array.
                                    break;
                                }
                            }
                        }
                    }

                    // The old row is deleted only after every instance has been pointed at the new
                    // keyword.
                    deleter.Delete(keyword.Id);
                    RemoveKeyword(keyword);
                }

            } finally {
                _lock.ReleaseWriterLock();
            }
            return true;
        }

        #endregion





        #region Tag

        /// <summary>
        /// Does nothing if Array.IndexOf finds the keyword in the instance's keywords. Otherwise it
        /// writes back an array with the keyword added, or a one-element array when there were
        /// none.
        /// </summary>
        public static void Tag(KeywordTag keywordTag, ElementInstance elementInstance) {
            KeywordTag[] keywords = elementInstance.Keywords;
            if(keywords != null && Array.IndexOf(keywords, keywordTag) != -1)
                return; //Already tagged.

            WritebackActionArgs writebackArgs = elementInstance.CreateWriteback();
            writebackArgs.Keywords = keywords == null ? new[] { keywordTag } : Helper.Add(keywords, keywordTag);
            writebackArgs.Complete();
        }

        /// <summary>
        /// Tags each instance in turn, without copying the sequence first.
        /// </summary>
        public static void Tag(KeywordTag keywordTag, IEnumerable<ElementInstance> elementInstances) {
            foreach(ElementInstance elementInstance in elementInstances)
                Tag(keywordTag, elementInstance);
        }

        #endregion





        #region Write Metadata

        /// <summary>
        /// Null or empty keywords remove the System.Keywords entry entirely instead of writing an
        /// empty list.
        /// </summary>
        public void WriteMetadata(Media media, BitmapMetadata metadata) {
            KeywordTag[] keywords = media.KeywordData.Keywords;
            if(keywords == null || keywords.Length == 0) {
                metadata.RemoveQuery("System.Keywords");
            } else {
                // Null slots are skipped; they come from stored ids that no longer exist in the
                // catalogue.
                metadata.SetQuery("System.Keywords", keywords.Where(k => k != null).Select(k => k.Word).ToArray());
            }
        }

        #endregion





        #region Nested Types

        /// <summary>
        /// Wraps one parameterized DELETE command that is reused for each call. The connection must
        /// be opened before Delete is called, and Dispose releases the command but not the
        /// connection.
        /// </summary>
        private sealed class KeywordDeleter : IDisposable {
            private readonly SqlCeCommand _command;
            private readonly SqlCeParameter _idParam;
            internal KeywordDeleter(SqlCeConnection connection) {
                _command = connection.CreateCommand();
                _command.CommandText = "DELETE FROM [Keyword] WHERE [id] = @id";
                _idParam = _command.Parameters.Add("id", SqlDbType.BigInt);
            }

            internal void Delete(long id) {
                _idParam.Value = id;
                _command.ExecuteNonQuery();
            }

            public void Dispose() {
                _command.Dispose();
            }
        }

        /// <summary>
        /// Wraps one parameterized INSERT reused for each call, with the word parameter sized to
        /// 4000 characters. As with the deleter, the caller opens and owns the connection.
        /// </summary>
        private sealed class KeywordInserter : IDisposable {
            private readonly SqlCeCommand _command;
            private readonly SqlCeParameter _idParam;
            private readonly SqlCeParameter _wordParam;

            internal KeywordInserter(SqlCeConnection connection) {
                _command = connection.CreateCommand();
                _command.CommandText = "INSERT INTO Keyword ([id], [word]) VALUES (@id, @word)";
                _idParam = _command.Parameters.Add("id", SqlDbType.BigInt);
                _wordParam = _command.Parameters.Add("word", SqlDbType.NVarChar, 4000);

            }

            public void Dispose() {
                _command.Dispose();
            }

            internal void Insert(long id, string word) {
                _idParam.Value = id;
                _wordParam.Value = word;
                _command.ExecuteNonQuery();
            }
        }


        /// <summary>
        /// While IsDelayed is true, change notifications are dropped, so after bulk edits
        /// RaiseReset must be called for views to refresh.
        /// </summary>
        private sealed class KeywordTagCollection : ObservableCollection<KeywordTag> {
            internal bool IsDelayed;

            protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e) {
                if(!IsDelayed) base.OnCollectionChanged(e);
            }

            internal void RaiseReset() {
                base.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }



        /// <summary>
        /// Converts a media item's keywords to and from a blob of an Int32 count followed by one
        /// Int64 id per slot. Two keywords with ids 7 and 9 take 4 + 16 = 20 bytes. One buffer and
        /// stream are reused across calls, so calls on one instance must not overlap.
        /// </summary>
        internal sealed class DbReaderWriter {
            private readonly KeywordTagService _service;
            private readonly MemoryStream _stream;
            private readonly BinaryReader _reader;
            private readonly BinaryWriter _writer;
            private readonly byte[] _buffer;

            internal DbReaderWriter(KeywordTagService service) {
                _buffer = new byte[4000];
                _service = service;
                _stream = new MemoryStream();
                _reader = new BinaryReader(_stream);
                _writer = new BinaryWriter(_stream);
            }

            internal void Read(Media media, SqlCeDataReader reader) {
                // Column 15 of the media row holds the keyword blob; a DB null leaves the media's
                // keywords untouched.
                if(reader.IsDBNull(15)) return;
                // The 4000-byte buffer holds the count plus up to 499 ids, since 4 + 8 × 499 =
                // 3996.
                long bytesRead = reader.GetBytes(15, 0, _buffer, 0, _buffer.Length);
                _stream.Write(_buffer, 0, (int)bytesRead);
                _stream.Position = 0;

                int numberOfKeywords = _reader.ReadInt32();
                KeywordTag[] keywords = new KeywordTag[numberOfKeywords];

                _service._lock.AcquireReaderLock(-1);
                try {
                    for(int i = 0; i < keywords.Length; i++) {
                        long id = _reader.ReadInt64(); 
                        // Id 0 marks a null slot written by Write. Both zero and ids missing from
                        // the catalogue leave that slot null.
                        if(id > 0)
                            _service._keywordsById.TryGetValue(id, out keywords[i]);
                        //Keywords will be null if an id could not be found - removed from database.
                    }

                } finally {
                    _service._lock.ReleaseReaderLock();
                }

                // Empties the stream so the next call starts writing at offset 0.
                _stream.Position = 0;
                _stream.SetLength(0);

                media.KeywordData.Keywords = keywords;
            }

            internal void Write(Media media, MediaDbUpdater updater) {
                // Already-serialized bytes are reused as they stand, without re-encoding.
                byte[] buffer = media.KeywordData.DatabaseData;
                if(buffer != null) {
                    updater.KeywordData.Value = buffer;
                    return;
                }


                KeywordTag[] keywords = media.KeywordData.Keywords;
                if(keywords == null || keywords.Length == 0) {
                    updater.KeywordData.Value = DBNull.Value;
                    return;
                }


                _writer.Write(keywords.Length);
                for(int i = 0; i < keywords.Length; i++) {
                    _writer.Write(keywords[i] == null ? 0L : keywords[i].Id);
                }
                _writer.Flush();
                // Caches the bytes on the media item, so later calls reuse them while they remain
                // set.
                updater.KeywordData.Value = media.KeywordData.DatabaseData = _stream.ToArray();
                _stream.SetLength(0);
            }
        }

        /// <summary>
        /// Turns the keyword strings of image metadata into catalogue keywords, creating and
        /// persisting any that are new. It holds one open connection from construction until
        /// Dispose.
        /// </summary>
        internal sealed class KeywordTagMetadataReader : IDisposable {
            private readonly SqlCeConnection _connection;
            private readonly KeywordInserter _keywordInserter;
            private List<KeywordTag> _newKeywords;
            private readonly KeywordTagService _service;
            private LockCookie? _writeLockCookie;

            internal KeywordTagMetadataReader(KeywordTagService service) {
                _connection = Database.CreateConnection();
                _connection.Open();

                _keywordInserter = new KeywordInserter(_connection);
                _service = service;
            }

            /// <summary>
            /// Case-insensitive search limited to slots at or after startIndex, ignoring null
            /// slots.
            /// </summary>
            private static bool Contains(KeywordTag[] keywords, string keyword, int startIndex) {
                for(int i = startIndex; i < keywords.Length; i++) {
                    if(keywords[i] != null && StringComparer.OrdinalIgnoreCase.Equals(keywords[i].Word, keyword))
                        return true;
                }

                return false;
            }

            /// <summary>
            /// Called while the reader lock is held. On the first unknown word it upgrades to the
            /// writer lock and keeps it for the rest of the current ReadMeadata call.
            /// </summary>
            private KeywordTag CreateOrGetKeyword(string name) {
                KeywordTag keyword;
                if(!_service._keywordsByWord.TryGetValue(name, out keyword)) {
                    if(!_writeLockCookie.HasValue) { 
                        _writeLockCookie = _service._lock.UpgradeToWriterLock(-1);
                        //Double check.
                        if(_service._keywordsByWord.TryGetValue(name, out keyword))
                            return keyword;
                    }
                    keyword = new KeywordTag(++_service._keywordId, name);
                    _keywordInserter.Insert(keyword.Id, name);
                    _service._keywordsById.Add(keyword.Id, keyword);
                    _service._keywordsByWord.Add(keyword.Word, keyword);
                    if(_newKeywords == null)
                        _newKeywords = new List<KeywordTag>();
                    _newKeywords.Add(keyword);
                }

                return keyword;
            }

            public void Dispose() {
                _keywordInserter.Dispose();
                _connection.Dispose();
            }

            /// <summary>
            /// Fills media.KeywordData.Keywords from the metadata; it is set to null when there are
            /// no usable words.
            /// </summary>
            internal void ReadMeadata(Media media, BitmapMetadata metadata) {
                ReadOnlyCollection<string> metadataKeywords = metadata.Keywords;
                if(metadataKeywords == null || metadataKeywords.Count == 0) {
                    media.KeywordData.Keywords = null;
                    return;
                }

                
                int count = 0;
                KeywordTag[] result = new KeywordTag[metadataKeywords.Count];

                _service._lock.AcquireReaderLock(-1);
                try {
                    // Walks backwards, so among case-insensitive duplicates the later entry is
                    // kept. For ["a", " A", "b"], "b" and "A" (trimmed) are kept, "a" is skipped,
                    // count becomes 1, and the result is [A, b].
                    for(int i = result.Length - 1; i > -1; i--) {
                        string word = metadataKeywords[i];
                        if (string.IsNullOrEmpty(word)) {
                            count++;
                            continue;
                        }

                        word = word.Trim();
                        if(word.Length == 0 || Contains(result, word, i + 1)) {
                            count++;
                            continue;
                        }

                        result[i] = CreateOrGetKeyword(word);
                    }


                } finally {
                    // Returns from writer to reader mode before the reader lock is released, so
                    // the writer lock is never held past this call.
                    if(_writeLockCookie != null) {
                        LockCookie cookie = _writeLockCookie.Value;
                        _service._lock.DowngradeFromWriterLock(ref cookie);
                        _writeLockCookie = null;
                    }
                    _service._lock.ReleaseReaderLock();
                }

                // Removes the null slots left by skipped entries; if every entry was skipped, the
                // result is null.
                if(count > 0) {
                    if(result.Length - count > 0) {
                        KeywordTag[] fixedResult = new KeywordTag[result.Length - count];
                        int j = 0;
                        for(int i = 0; i < result.Length; i++) {
                            if(result[i] != null)
                                fixedResult[j++] = result[i];
                        }

                        result = fixedResult;
                    } else {
                        result = null;
                    }
                }

                media.KeywordData.Keywords = result;

                // New keywords are already in the maps. Only the UI collection is updated later,
                // through the dispatcher.
                if(_newKeywords != null) {
                    List<KeywordTag> newKeywords = _newKeywords;
                    _newKeywords = null;

                    Action action = () => {
                        foreach(var keyword in newKeywords) {
                            _service._keywords.Add(keyword);
                        }
                    };

                    Application.Current.Dispatcher.BeginInvoke(action);
                }
            }
        }

        #endregion





    }



}
