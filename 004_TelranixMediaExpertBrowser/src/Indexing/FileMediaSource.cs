/*
 * Indexes the media files under one drive root. Starting builds a directory validator from
 * ExcludePaths and scans the existing, de-duplicated priority folders with a FileScanner. When
 * that scan finishes, a FileMonitor is created over the same folders. The monitor is stored under
 * a lock only if the source is still started and has no monitor, so a stop that races the scan's
 * end leaves nothing running. Folder operations use paths joined to Root.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using CancellationToken = Telranix.MediaExpert.Browser.Caching.CancellationToken;

namespace Telranix.MediaExpert.Browser.Indexing
{
    /// <summary>
    /// The media files of one drive: the priority folders are scanned, then watched for changes.
    /// </summary>
    public sealed class FileMediaSource : MediaSource
    {
        private FileScanner _scanner;
        private FileMonitor _monitor;

        public FileMediaSource(string root, Source source, IBitmapSourceDecoder decoder)
            : base(source, CreateInspectors(decoder))
        {
            Root = root;
            Decoder = decoder;
            PriorityList = new ReadOnlyCollection<string>(new string[0]);
            // Presence is worked out once, from whether the root directory exists.
            IsPresent = !string.IsNullOrEmpty(root) && Directory.Exists(root);
        }

        private static MediaInspector[] CreateInspectors(IBitmapSourceDecoder decoder)
        {
            var inspectors = new MediaInspector[Environment.ProcessorCount];
            for (int i = 0; i < inspectors.Length; i++)
                inspectors[i] = new FileMediaInspector(decoder);
            return inspectors;
        }

        public string Root { get; private set; }

        public IBitmapSourceDecoder Decoder { get; private set; }

        public DirectorySet ExcludePaths { get; set; }

        public ReadOnlyCollection<string> PriorityList { get; set; }

        public override bool CanCreateFolder { get { return true; } }
        public override bool CanDelete { get { return true; } }
        public override bool CanDeleteFolder { get { return true; } }
        public override bool CanLocate { get { return true; } }
        public override bool CanRename { get { return true; } }
        public override bool CanRotate { get { return true; } }
        public override bool CanSaveOverwrite { get { return true; } }

        /// <summary>
        /// Uri and the Medias key are the full path without its drive root ("C:\"); Filepath holds
        /// the folder.
        /// </summary>
        internal Media CreateNewMedia(string fullPath)
        {
            // Substring(3) removes the drive root: "C:\Photos\a.jpg" gives the Uri "Photos\a.jpg",
            // the Filepath "C:\Photos" and the Filename "a.jpg". A path shorter than three
            // characters throws.
            return new Media(Database.GetNextMediaId(), this, fullPath.Substring(3))
            {
                Filepath = new[] { Path.GetDirectoryName(fullPath) },
                Filename = Path.GetFileName(fullPath)
            };
        }

        protected override void OnStarted()
        {
            base.OnStarted();
            // A missing root or a null Extensions leaves the source started but with no scanner.
            if (!IsPresent || Extensions == null) return;
            // A null ExcludePaths counts as an empty set.
            var validator = new DirectoriesValidator(ExcludePaths ?? new DirectorySet());
            // Missing folders are dropped and duplicates are removed ignoring case, so "D:\Pics"
            // and "d:\pics" are scanned once. ToArray fixes the list that the completion lambda
            // uses later.
            var folders = PriorityList.Where(Directory.Exists).Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
            _scanner = new FileScanner(this, validator, Extensions, folders.Select(f => new DirectoryInfo(f)), () =>
            {
                var included = new DirectorySet();
                foreach (var folder in folders) included.Add(folder, true);
                var monitor = new FileMonitor(this, validator, included, Extensions);
                // This lock pairs with the one in OnStopped, so installing the monitor and
                // clearing it cannot interleave.
                lock (this)
                {
                    // Setting the local to null marks the monitor as kept. Otherwise it is
                    // disposed below, outside the lock.
                    if (IsStarted && _monitor == null) { _monitor = monitor; monitor = null; }
                }
                if (monitor != null) monitor.Dispose();
            });
        }

        protected override void OnStopped()
        {
            base.OnStopped();
            // The scanner is disposed outside the lock, and only the monitor is cleared inside it.
            if (_scanner != null) { _scanner.Dispose(); _scanner = null; }
            lock (this)
            {
                if (_monitor != null) { _monitor.Dispose(); _monitor = null; }
            }
        }

        protected override void OnLocateMedia(ElementInstance instance)
        {
            // The /select switch opens Explorer with the file selected, using the first Filepath
            // entry.
            Process.Start("explorer.exe", "/select,\"" + Path.Combine(instance.Media.Filepath[0], instance.Media.Filename) + "\"");
        }

        protected override void OnCreateFolder(string folderpath, CancellationToken cancellationToken)
        {
            Directory.CreateDirectory(Path.Combine(Root, folderpath));
        }

        protected override void OnDeleteFolder(string folderpath, CancellationToken cancellationToken)
        {
            // The delete is recursive, so the folder's contents are removed too.
            Directory.Delete(Path.Combine(Root, folderpath), true);
        }

        protected override Media OnSaveAs(string filename)
        {
            // A saved file is registered the same way as a scanned one, so the full path must
            // include its drive root.
            return CreateNewMedia(filename);
        }
    }
}
