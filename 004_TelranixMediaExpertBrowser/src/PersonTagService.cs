/*
 * Keeps person tags in memory and in the PersonTag table of a SQL Server Compact database, and
 * changes the tags on media items. A ReaderWriterLock guards three views of the same people,
 * namely an observable collection exposed read-only as Persons and dictionaries by id and by
 * case-insensitive name, plus the id counter. AddPerson, RenamePerson, DeletePerson and
 * CleanUntaggedPersons hold the writer lock while they change the database and these views
 * together. Changes to a media item's tags go through that item's writeback object instead of
 * editing its array in place.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Data;
using System.Data.Common;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using Telranix.MediaExpert.Browser.Helpers;
using Telranix.MediaExpert.Browser.Indexing;

namespace Telranix.MediaExpert.Browser
{
    public sealed class PersonTagService
    {
        public const string PersonDisplayNameQuery = "/MPReg:PersonDisplayName";
        public const string PersonRectangleQuery = "/MPReg:Rectangle";
        public const string RegionInfoQuery = "/xmp/MP:RegionInfo";
        public const string RegionsQuery = "/MPRI:Regions";

        private static PersonTagService _current;
        public static PersonTagService Current
        {
            get
            {
                // The constructor stores itself in _current, so once any instance exists the
                // resource lookup is skipped and the most recently constructed instance is
                // returned.
                return _current ?? (_current = (PersonTagService)Application.Current.FindResource("PersonTagService"));
            }
        }

        private readonly PersonTagCollection _persons;
        /// <summary>
        /// The writer lock guards the collection, both dictionaries and _personId;
        /// PersonTagMetadataReader takes it through UpgradeToWriterLock.
        /// </summary>
        private readonly ReaderWriterLock _lock;
        private readonly Dictionary<long, PersonTag> _personsById;
        private readonly Dictionary<string, PersonTag> _personsByName;
        /// <summary>
        /// Highest id handed out so far; each new person gets ++_personId, so with stored ids 3 and
        /// 7 the next person gets 8.
        /// </summary>
        private long _personId;

        public PersonTagService()
        {
            _current = this;
            _personsById = new Dictionary<long, PersonTag>();
            // Name lookup ignores case, so "dad" and "Dad" count as the same person, and adding
            // the second one returns null.
            _personsByName = new Dictionary<string, PersonTag>(StringComparer.OrdinalIgnoreCase);
            _persons = new PersonTagCollection();
            _lock = new ReaderWriterLock();

            Persons = new ReadOnlyObservableCollection<PersonTag>(_persons);
        }

        public PersonTag AddPerson(string name)
        {
            // Returns null when the name already exists. The row is inserted before the in-memory
            // views change, so a database failure leaves them untouched, although the incremented
            // _personId is not handed out again.
            _lock.AcquireWriterLock(Timeout.Infinite);
            try
            {
                if (_personsByName.ContainsKey(name))
                {
                    return null;
                }

                var person = new PersonTag(++_personId, name);
                using (var connection = Database.CreateConnection())
                using (var inserter = new PersonInserter(connection))
                {
                    connection.Open();
                    inserter.Insert(person.Id, name);
                }

                _persons.Add(person);
                _personsById.Add(person.Id, person);
                _personsByName.Add(name, person);
                return person;
            }
            finally
            {
                _lock.ReleaseWriterLock();
            }
        }

        public int CleanUntaggedPersons()
        {
            _lock.AcquireWriterLock(Timeout.Infinite);
            try
            {
                // Starts with every known person and removes each one found in any media
                // instance's positions; whoever remains is tagged nowhere. If the set empties
                // during the scan, the method returns 0 and deletes nothing.
                var untaggedPersons = new HashSet<PersonTag>(_persons);
                foreach (Source src in MediaSourcesService.Current.Sources)
                {
                    MediaSource mediaSrc = src.MediaSource;
                    if (mediaSrc != null)
                    {
                        foreach (ElementInstance elementInstance in mediaSrc.Instances)
                        {
                            PersonTagPosition[] personPositions = elementInstance.Media.PersonData.PersonPositions;
                            if (personPositions != null)
                            {
                                for (int i = personPositions.Length - 1; i > -1; i--)
                                {
                                    if (untaggedPersons.Remove(personPositions[i].Person))
                                    {
                                        if (untaggedPersons.Count == 0)
                                        {
                                            return 0;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                using (var connection = Database.CreateConnection())
                using (var deleter = new PersonDeleter(connection))
                {
                    connection.Open();

                    foreach (PersonTag person in untaggedPersons)
                    {
                        deleter.Delete(person.Id);
                        // The private RemovePerson only updates the in-memory views, so the Delete
                        // call just above is what removes the stored row.
                        RemovePerson(person);
                    }
                }
                // Example: with persons A, B and C where only A is tagged, B and C are deleted and
                // 2 is returned.
                return untaggedPersons.Count;
            }
            finally
            {
                _lock.ReleaseWriterLock();
            }
        }

        internal DbReaderWriter CreateDbReaderWriter()
        {
            return new DbReaderWriter(this);
        }

        private static BitmapMetadata CreateMetadata(BitmapMetadata metadata, string query, string format)
        {
            // Creates an empty metadata block of the given container format, stores it under query
            // in the parent metadata, and returns the new block.
            var newMetadata = new BitmapMetadata(format);
            metadata.SetQuery(query, newMetadata);
            return newMetadata;
        }

        internal PersonTagMetadataReader CreateMetadataReader()
        {
            return new PersonTagMetadataReader(this);
        }

        /// <summary>
        /// Untags the person from every media instance of every source first, then deletes the
        /// database row and the in-memory entries, all under the writer lock.
        /// </summary>
        public void DeletePerson(PersonTag person)
        {
            _lock.AcquireWriterLock(Timeout.Infinite);
            try
            {
                foreach (Source src in MediaSourcesService.Current.Sources)
                {
                    MediaSource mediaSrc = src.MediaSource;
                    if (mediaSrc != null)
                    {
                        RemovePerson(person, mediaSrc.Instances);
                    }
                }

                using (var connection = Database.CreateConnection())
                using (var deleter = new PersonDeleter(connection))
                {
                    connection.Open();
                    deleter.Delete(person.Id);
                    RemovePerson(person);
                }
            }
            finally
            {
                _lock.ReleaseWriterLock();
            }
        }

        private void InitAsync(EventWaitHandle mre)
        {
            // The writer lock is taken before mre is set, so a thread that waits on mre and then
            // requests the lock only gets it after the dictionaries are fully loaded.
            _lock.AcquireWriterLock(Timeout.Infinite);
            try
            {
                mre.Set();

                var list = new List<PersonTag>();
                using (var connection = Database.CreateConnection())
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "SELECT [Id], [Name] FROM [PersonTag]";
                    connection.Open();

                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            long id = reader.GetInt64(0); 
                            string name = reader.GetString(1);
                            var person = new PersonTag(id, name);

                            _personsById.Add(id, person);
                            _personsByName.Add(name, person);
                            list.Add(person);

                            // _personId ends at the largest stored id; rows with ids 2, 9 and 5
                            // leave it at 9, so the next new person gets 10.
                            _personId = Math.Max(_personId, id);
                        }
                    }
                }

                // Runs later on the dispatcher thread, without the service lock. Notifications are
                // suppressed while the people are added, and one Reset replaces one event per
                // person.
                Action action = () =>
                    {
                        _persons.IsDelayed = true;
                        foreach (PersonTag person in list)
                        {
                            _persons.Add(person);
                        }
                        _persons.IsDelayed = false;
                        _persons.RaiseReset();
                    };

                Application.Current.Dispatcher.BeginInvoke(action);
            }
            finally
            {
                _lock.ReleaseWriterLock();
            }
        }

        public ReadOnlyObservableCollection<PersonTag> Persons
        {
            get;
            private set;
        }

        /// <summary>
        /// Updates only the in-memory views; callers hold the writer lock and delete the database
        /// row themselves.
        /// </summary>
        private void RemovePerson(PersonTag person)
        {
            // 1. Nettoie _persons
            _persons.Remove(person);
            _personsById.Remove(person.Id);
            _personsByName.Remove(person.Name);
        }

        /// <summary>
        /// Writes back the positions without the entry at i, or null when it was the only one. The
        /// scan stops at the first match, and an instance that doesn't carry the person gets no
        /// writeback.
        /// </summary>
        public static void RemovePerson(PersonTag person, ElementInstance elementInstance)
        {
            PersonTagPosition[] personPositions = elementInstance.Media.PersonData.PersonPositions;
            if (personPositions == null)
            {
                return;
            }

            for (int i = personPositions.Length - 1; i > -1; i--)
            {
                if (personPositions[i].Person == person)
                {
                    WritebackActionArgs wbArgs = elementInstance.CreateWriteback();
                    wbArgs.PersonPositions = personPositions.Length == 1 ? null :
                        Helper.RemoveAt(personPositions, i);
                    wbArgs.Complete();
                    return;
                }
            }
        }

        /// <summary>
        /// Static and takes no lock itself; DeletePerson calls it while holding the writer lock.
        /// </summary>
        public static void RemovePerson(PersonTag person, IEnumerable<ElementInstance> elementInstances)
        {
            foreach (ElementInstance elementInstance in elementInstances)
            {
                RemovePerson(person, elementInstance);
            }
        }

        /// <summary>
        /// A rename creates a new person with a fresh id instead of updating the row. The new
        /// person is inserted and registered, every media tag pointing at the old person is
        /// rewritten to the new one, and then the old row and entries are removed. Returns false
        /// and changes nothing when newName already exists, which includes a rename that only
        /// changes letter case.
        /// </summary>
        public bool RenamePerson(PersonTag person, string newName)
        {
            _lock.AcquireWriterLock(Timeout.Infinite);

            try
            {
                PersonTag existing;
                if (_personsByName.TryGetValue(newName, out existing))
                {
                    return false;
                }

                
                var newPerson = new PersonTag(++_personId, newName);
                using (var connection = Database.CreateConnection())
                using (var deleter = new PersonDeleter(connection))
                using (var inserter = new PersonInserter(connection))
                {
                    connection.Open();

                    inserter.Insert(newPerson.Id, newName);

                    _persons.Add(newPerson);
                    _personsById.Add(newPerson.Id, newPerson);
                    _personsByName.Add(newName, newPerson);

                    foreach (Source src in MediaSourcesService.Current.Sources)
                    {
                        MediaSource mediaSrc = src.MediaSource;
                        if (mediaSrc != null)
                        {
                            foreach (ElementInstance eltInstance in mediaSrc.Instances)
                            {
                                PersonTagPosition[] personPositions = eltInstance.Media.PersonData.PersonPositions;
                                if (personPositions != null)
                                {
                                    for (int i = personPositions.Length - 1; i > -1; i--)
                                    {
                                        if (personPositions[i].Person == person)
                                        {
                                            // The change is made on a copy, so the array the media
                                            // holds is not touched here. PersonTagPosition is a
                                            // struct, so assigning through the index changes the
                                            // copy's element and keeps its Rect. The break
                                            // replaces only the first match per instance.
                                            var newPersonPositions = new PersonTagPosition[personPositions.Length];
                                            Array.Copy(personPositions, newPersonPositions, personPositions.Length);
                                            newPersonPositions[i].Person = newPerson;

                                            WritebackActionArgs wbArgs = eltInstance.CreateWriteback();
                                            wbArgs.PersonPositions = newPersonPositions;
                                            wbArgs.Complete();
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    deleter.Delete(person.Id);
                    RemovePerson(person);
                }
            }
            finally
            {
                _lock.ReleaseWriterLock();
            }
            return true;
        }

        internal bool Rotate(Media media, int angle)
        {
            return false;
        }

        /// <summary>
        /// Does nothing if the person is already tagged on the instance; otherwise writes back the
        /// positions plus one new entry for the person with no rectangle.
        /// </summary>
        public static void Tag(PersonTag person, ElementInstance elementInstance)
        {
            PersonTagPosition[] personPositions = elementInstance.PersonPositions;
            if (personPositions != null)
            {
                for (int i = personPositions.Length - 1; i > -1; i--)
                {
                    if (personPositions[i].Person == person)
                    {
                        return;
                    }
                }
            }

            var personPosition = new PersonTagPosition(person, null);
            WritebackActionArgs wbArgs = elementInstance.CreateWriteback();
            wbArgs.PersonPositions = personPositions == null ? new[] { personPosition } :
                Helper.Add(personPositions, personPosition);
            wbArgs.Complete();
        }

        public static void Tag(PersonTag person, IEnumerable<ElementInstance> elementInstances)
        {
            foreach (ElementInstance elementInstance in elementInstances)
            {
                Tag(person, elementInstance);
            }
        }

        public void WriteMetadata(Media media, BitmapMetadata metadata)
        {
        }

        /// <summary>
        /// While IsDelayed is true, change notifications are dropped; RaiseReset then sends one
        /// Reset so listeners rebuild from the full contents, which InitAsync relies on for bulk
        /// loading.
        /// </summary>
        sealed class PersonTagCollection : ObservableCollection<PersonTag>
        {
            internal bool IsDelayed;

            protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
            {
                if (IsDelayed)
                {
                    return;
                }

                base.OnCollectionChanged(e);
            }

            internal void RaiseReset()
            {
                var e = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
                base.OnCollectionChanged(e);
            }
        }

        /// <summary>
        /// Prepares one parameterized DELETE on the caller's connection and reuses it, setting only
        /// the id on each call; disposing it disposes the command but not the connection.
        /// </summary>
        sealed class PersonDeleter : IDisposable
        {
            private readonly SqlCeCommand _command;
            private readonly SqlCeParameter _idParam;

            internal PersonDeleter(SqlCeConnection connection)
            {
                _command = connection.CreateCommand();
                _command.CommandText = "DELETE FROM [PersonTag] WHERE [id] = @id";
                _idParam = _command.Parameters.Add("id", SqlDbType.BigInt);
            }

            internal void Delete(long id)
            {
                _idParam.Value = id;
                _command.ExecuteNonQuery();
            }

            public void Dispose()
            {
                _command.Dispose();
            }
        }

        /// <summary>
        /// Same reuse pattern for INSERT, with the name sent as NVarChar of size 255.
        /// </summary>
        sealed class PersonInserter : IDisposable
        {
            private readonly SqlCeCommand _command;
            private readonly SqlCeParameter _idParam;
            private readonly SqlCeParameter _nameParam;

            internal PersonInserter(SqlCeConnection connection)
            {
                _command = connection.CreateCommand();
                _command.CommandText = "INSERT INTO PersonTag (id, name) VALUES (@id, @name)";
                _idParam = _command.Parameters.Add("id", SqlDbType.BigInt);
                _nameParam = _command.Parameters.Add("name", SqlDbType.NVarChar, 255);
            }

            public void Dispose()
            {
                _command.Dispose();
            }

            internal void Insert(long id, string name)
            {
                _idParam.Value = id;
                _nameParam.Value = name;
                _command.ExecuteNonQuery();
            }
        }
        
        /// <summary>
        /// Write always stores DBNull in the updater's person-data column.
        /// </summary>
        internal sealed class DbReaderWriter
        {
            private readonly byte[] _buffer;
            private readonly BinaryReader _reader;
            private readonly PersonTagService _service;
            private readonly MemoryStream _stream;
            private readonly BinaryWriter _writer;

            internal DbReaderWriter(PersonTagService service)
            {
                _buffer = new byte[4000];
                _service = service;
                _stream = new MemoryStream();
                _reader = new BinaryReader(_stream);
                _writer = new BinaryWriter(_stream);
            }

            internal void Read(Media media, SqlCeDataReader reader)
            {
            }

            internal void Write(Media media, MediaDbUpdater mediaUpdater)
            {
                mediaUpdater.PersonData.Value = DBNull.Value;
            }
        }

        /// <summary>
        /// Opens its own connection and inserter for its whole lifetime, so Dispose must be called
        /// to release them. Names not yet known become new persons in the database and in the
        /// service's dictionaries, and are collected in _newPersons rather than added to the
        /// observable collection.
        /// </summary>
        internal sealed class PersonTagMetadataReader : IDisposable
        {
            private readonly SqlCeConnection _connection;
            private List<PersonTag> _newPersons;
            private readonly PersonInserter _personInserter;
            private readonly PersonTagService _service;
            /// <summary>
            /// Gets a value once the lock has been upgraded, so each reader upgrades at most once.
            /// </summary>
            private LockCookie? _writeLockCookie;

            internal PersonTagMetadataReader(PersonTagService service)
            {
                _connection = Database.CreateConnection();
                _connection.Open();

                _personInserter = new PersonInserter(_connection);
                _service = service;
            }

            private PersonTag CreateOrGetPerson(string name)
            {
                PersonTag person;

                if (!_service._personsByName.TryGetValue(name, out person))
                {
                    if (!_writeLockCookie.HasValue)
                    {
                        // The first lookup runs without the writer lock. Right after upgrading,
                        // the lookup is repeated because another thread may have added the same
                        // name while the upgrade was waiting.
                        _writeLockCookie = _service._lock.UpgradeToWriterLock(Timeout.Infinite);

                        if (_service._personsByName.TryGetValue(name, out person))
                        {
                            return person;
                        }
                    }

                    var service = _service;
                    person = new PersonTag(++service._personId, name);
                    _personInserter.Insert(person.Id, name);

                    // Mets-le dans les dictionnaires
                    _service._personsById.Add(person.Id, person);
                    _service._personsByName.Add(person.Name, person);

                    // Mets-le dans _newPersons
                    if (_newPersons == null)
                        _newPersons = new List<PersonTag>();
                    _newPersons.Add(person);
                }
                return person;
            }

            public void Dispose()
            {
                _personInserter.Dispose();
                _connection.Dispose();
            }

            internal void ReadMeadata(Media media, BitmapMetadata metadata)
            {
            }
        }
    }
}
