/*
 * Reads whole entries from zip archives through SharpZipLib. The static GetBytes opens and closes
 * the archive on each call. The instance form keeps one archive stream open in a shared instance,
 * created by Initialize or on the first GetInstance call, until CloseZip. The static constructor
 * looks for a default data archive beside the entry executable and its subfolders.
 */
using System;
using System.IO;


using System.Reflection;


using ICSharpCode.SharpZipLib.Zip;


namespace Telranix.Core.Helpers
{
    public class ZipHelper
    {
        #region Loading:

        private static readonly string s_dataPath;

        private FileStream _zipFileStream;
        private ZipFile _zipFile;

        public static byte[] GetBytes(string zipFilePath, string fileInZipPath)
        {
            using (var zipFileStream = new FileStream(zipFilePath, FileMode.Open, FileAccess.Read))
            {
                using (var zipFile = new ZipFile(zipFileStream))
                {
                    ZipEntry zipEntry = zipFile.GetEntry(fileInZipPath);
                    if (zipEntry == null)
                    {
                        throw new ArgumentException(fileInZipPath, "not found in Zip");
                    }

                    Stream zipStream = zipFile.GetInputStream(zipEntry);
                    // The buffer is sized from the entry's recorded uncompressed size, and the
                    // loop reads until it is full because Stream.Read may return fewer bytes than
                    // requested.
                    var contents = new byte[zipEntry.Size];
                    int offset = 0;
                    while (offset < contents.Length)
                    {
                        int read = zipStream.Read(contents, offset, contents.Length - offset);
                        // If the stream ends early the loop stops and the remaining bytes stay
                        // zero.
                        if (read <= 0)
                            break;
                        offset += read;
                    }
                    return contents;
                }
            }
        }

        public static string DataFileName
        {
            get
            {
                return s_dataPath;
            }
        }

        /// <summary>
        /// Searches recursively from the entry assembly's folder and returns the first match named
        /// data.dat or data.zip, ignoring case, or null when none is found.
        /// </summary>
        static string LocateData()
        {
            var pathToLaunchingExe = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);

            var dataPaths = Directory.GetFiles(pathToLaunchingExe, "data.*", SearchOption.AllDirectories);
            foreach (var dataName in dataPaths)
            {
                if (string.Compare(Path.GetFileName(dataName), "data.dat", true) == 0 || string.Compare(Path.GetFileName(dataName), "data.zip", true) == 0)
                    return dataName;
            }
            return null;
        }

        static ZipHelper()
        {
            s_dataPath = LocateData();
        }

        private ZipHelper(string zipFilePath)
        {
            _zipFileStream = new FileStream(zipFilePath, FileMode.Open, FileAccess.Read);
            _zipFile = new ZipFile(_zipFileStream);
        }

        public static void Initialize(string zipFilePath)
        {
            // Each call opens a new archive and replaces the shared instance.
            _instance = new ZipHelper(zipFilePath);
        }

        private static ZipHelper _instance;

        /// <summary>
        /// The path argument is used only while no instance exists; once one exists, any argument
        /// returns the existing instance. A null path with no located data file returns null.
        /// </summary>
        public static ZipHelper GetInstance(string zipFilePath)
        {
            if (_instance == null)
            {
                var path = zipFilePath ?? DataFileName;
                if (string.IsNullOrEmpty(path))
                    return null;
                Initialize(path);
            }

            return _instance;
        }

        public byte[] GetBytes(string fileInZipPath)
        {
            ZipEntry zipEntry = _zipFile.GetEntry(fileInZipPath);

            if (zipEntry == null)
            {
                throw new ArgumentException(fileInZipPath, "not found in Zip");
            }

            Stream zipStream = _zipFile.GetInputStream(zipEntry);
            var contents = new byte[zipEntry.Size];
            int offset = 0;
            while (offset < contents.Length)
            {
                int read = zipStream.Read(contents, offset, contents.Length - offset);
                if (read <= 0)
                    break;
                offset += read;
            }
            return contents;
        }

        public void CloseZip()
        {
            // The ZipFile is closed before the underlying stream it reads from.
            _zipFile.Close();
            _zipFileStream.Close();
        }

        #endregion
    }
}
