using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Telranix.MediaExpert.Editor.FileTypes
{
    /// <summary>
    /// The file types the editor knows, by extension (with its leading dot, any case).
    /// </summary>
    public sealed class FileTypesService
    {
        private static FileTypesService _current;
        private readonly Dictionary<string, FileType> _fileTypes = new Dictionary<string, FileType>(StringComparer.OrdinalIgnoreCase);

        public FileTypesService()
        {
            Add(new JpegFileType(), ".jpg", ".jpeg", ".jpe", ".jfif");
            Add(new PngFileType(), ".png");
            Add(new TiffFileType(), ".tif", ".tiff");
            Add(new WmpFileType(), ".wdp", ".hdp", ".jxr");
            Add(new FileType(), ".bmp", ".gif", ".ico");
            Add(new CanonFileType(), ".cr2", ".crw");
            Add(new NikonFileType(), ".nef");
            Add(new NikonFileTypeNrw(), ".nrw");
            Add(new PentaxFileType(), ".pef");
            Add(new SonyFileType(), ".arw", ".srf", ".sr2");
        }

        public static FileTypesService Current
        {
            get { return _current ?? (_current = new FileTypesService()); }
        }

        public Dictionary<string, FileType> FileTypesDictionary
        {
            get { return _fileTypes; }
        }

        /// <summary>
        /// Registers a file type under the extensions, replacing any type they named before.
        /// </summary>
        public void Add(FileType fileType, params string[] extensions)
        {
            foreach (var extension in extensions)
                _fileTypes[extension] = fileType;
        }

        /// <summary>
        /// The type for the extension, or null when none is registered.
        /// </summary>
        public FileType GetFileType(string extension)
        {
            FileType fileType;
            return extension != null && _fileTypes.TryGetValue(extension, out fileType) ? fileType : null;
        }

        public FileType GetFileType(Type type)
        {
            return _fileTypes.Values.FirstOrDefault(t => t.GetType() == type);
        }

        public FileType GetFileTypeFromFilename(string filename)
        {
            return string.IsNullOrEmpty(filename) ? null : GetFileType(Path.GetExtension(filename));
        }
    }
}
