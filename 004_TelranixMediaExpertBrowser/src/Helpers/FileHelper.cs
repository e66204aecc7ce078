using System;
using System.IO;
using System.Security;

namespace Telranix.MediaExpert.Browser.Helpers
{
    using System.Globalization;
    using Microsoft.Win32;

    public static class FileHelper
    {
        /// <summary>
        /// SPECIAL CASE : this method truncates at the first character of the file extension ('.' for most file systems)
        /// to the end of the string. If the string does not contain anything, this method return the string immediately.
        /// Same thing if the file name does not contain an extension.
        /// A null path returns null.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="extension"></param>
        /// <returns></returns>
        public static string ChangeExtensionNoChecks(string path, string extension)
        {
            if (path == null)
                return null; // this is the only way to predict the original method's behavior

            string cpyPath = path;

            var len = path.Length;
            var symb = len;
            // Scans backwards; stops at the first dot, or at a separator so dots in folder names
            // are never treated as an extension.
            while ((symb = symb - 1) >= 0)
            {
                var c = path[symb];
                if (c == '.')
                {
                    cpyPath = path.Substring(0, symb);
                    break;
                }

                if (c == Path.DirectorySeparatorChar
                    || c == Path.AltDirectorySeparatorChar
                    || c == Path.VolumeSeparatorChar)
                    break;
            }

            // An empty path stays empty; a null extension only strips the old one.
            if (extension != null && path.Length > 0)
            {
                // An extension given without a leading dot gets one, so "jpg" and ".jpg" give the
                // same result.
                if ((extension.Length == 0) || (extension[0] != '.'))
                    cpyPath += ".";

                cpyPath += extension;
            }

            return cpyPath;
        }

        /// <summary>
        /// This method is not checking if a path is null or empty, and can be faster. Use it when you are sure what you put into it.
        /// This method will also produce a different result if a directories starts with an added directory separator ('\\' or '/')
        /// 
        /// This method controls if path 2 is rooted.
        /// 
        /// In this order,
        /// path1 == "" => path2
        /// path2 == "" => path1
        /// path2 is rooted => path2
        /// path1[lastchar] is a separator ('\\' '/' ':') => path1 + path2
        /// else => path1 + '\\' or '/' + path2
        /// 
        /// </summary>
        /// <param name="path1"></param>
        /// <param name="path2"></param>
        /// <returns></returns>
        public static string CombineNoChecks(string path1, string path2)
        {
            if (string.IsNullOrEmpty(path2))
                return path1 ?? string.Empty;

            if (string.IsNullOrEmpty(path1))
                return path2;

            // A rooted second path replaces the first, matching Path.Combine.
            if (Path.IsPathRooted(path2))
                return path2;

            // A trailing separator or drive colon on the first path means no extra separator is
            // added, so "C:" plus "a" gives "C:a".
            var path1Ch = path1[path1.Length - 1];
            if (path1Ch == Path.DirectorySeparatorChar
                || path1Ch == Path.AltDirectorySeparatorChar
                || path1Ch == Path.VolumeSeparatorChar)
                return path1 + path2;

            return path1 + Path.DirectorySeparatorChar + path2;
        }

        /// <summary>
        /// This method will produce a different result if the path offered contains a last path separator ('\\' or '/')
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string GetFileNameNoChecks(string path)
        {
            if (path != null)
            {
                int len = path.Length;
                int i = len;
                while ((i = i - 1) >= 0)
                    switch (path[i])
                    {
                        // The last backslash, slash or colon ends the scan; a path ending in a
                        // separator gives "".
                        case '\\': case '/': case ':': return path.Substring(i + 1, len - i - 1);
                    }
            }

            return path;
        }

        public static string GetFilenameWithoutExtensionNoChecks(string path)
        {
            // Path.GetFileName throws on invalid path characters, unlike the other NoChecks
            // helpers.
            path = Path.GetFileName(path);

            int extensionLength;
            if (path == null)
                return null;
            else if ((extensionLength = path.LastIndexOf('.')) != -1) // for that the extension should not have a '.' inside it
                return path.Substring(0, extensionLength);

            return path;
        }

        /// <summary>
        /// This method does not check for empty path; it returns null for a null path and "" if there is no extension
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string GetExtensionNoChecks(string path)
        {
            if (path == null)
                return null;

            var index = path.Length;
            var extensionIndex = index;
            while ((extensionIndex = extensionIndex - 1) >= 0)
            {
                var c = path[extensionIndex];
                if (c == '.')
                    return extensionIndex == index - 1 ? string.Empty : path.Substring(extensionIndex, index - extensionIndex);

                if (c == Path.DirectorySeparatorChar
                    || c == Path.AltDirectorySeparatorChar
                    || c == Path.VolumeSeparatorChar)
                    break;
            }

            return string.Empty;
        }

        /// <summary>
        /// Verifies if the specified path contains any invalid caracters
        /// </summary>
        /// <param name="path">The path to test</param>
        /// <returns>true if the path contains invalid caracters, otherwise false</returns>
        public static bool HasInvalidPathChars(string path)
        {
            // A null path throws; the check covers quotes, angle brackets, pipe and control
            // characters below 32 only.
            for (int i = 0; i < path.Length; i++)
                switch (path[i])
                {
                    case '"': case '<': case '>': case '|': return true;
                    default: if (path[i] < 32) return true; break;
                }

            return false;
        }

        /// <summary>
        /// This method doesn`t  remove the invalid file name charcters
        /// insted it puts a count number to file name and save it. 
        /// </summary>
        /// <param name="filename">The file Name to validate</param>
        /// <returns>An valid file name</returns>
        public static string ValidateFilename(string filename)
        {
            // Letters of the "other letter" category become "a" before any existence check.
            filename = ReplaceSpecialCharFromFilename(filename, "a");
            var fileCount = 0;
            // Removes every occurrence of the file name text from the full path, so the directory
            // is wrong if the name also appears within a folder name.
            var fileDirctory = filename.Replace(Path.GetFileName(filename), "");
            // Tries "name (1).ext", "name (2).ext" and so on until no file has that name; each try
            // is built from the last, and another process can still create the file before use.
            while (File.Exists(filename))
            {
                fileCount++;
                var fileName = string.Format("{0} ({1}){2}",
                                        Path.GetFileNameWithoutExtension(filename),
                                        fileCount,
                                        Path.GetExtension(filename));
                filename = string.Format("{0}\\{1}", fileDirctory, fileName);
            }
            return filename;
        }

        /// <summary>
        /// This function replces the special chatecter form the  string
        /// </summary>
        /// <remarks>
        /// Characters of the "other letter" category (e.g. Japanese) are replaced.
        /// </remarks>
        /// <param name="filename">Unc filename</param>
        /// <param name="replaceString">Replacement string</param>
        /// <returns></returns>
        public static string ReplaceSpecialCharFromFilename(string filename, string replaceString)
        {
            var name = string.Empty;

            foreach (var singleChar in filename)
            {
                var charCategory = char.GetUnicodeCategory(singleChar);
                // Builds the string by concatenation, one allocation per character.
                name += charCategory == UnicodeCategory.OtherLetter ? replaceString : singleChar.ToString();
            }
            return name;
        }

        /// <summary>
        /// This function do not detect files without any extension
        /// otherise this function found the content type of the passed
        /// extention
        /// </summary>
        /// <param name="fileExt">File extion like .txt</param>
        /// <returns>its content type</returns>
        public static string GetMimeType(string fileExt)
        {
            string result = @"application/octetstream";
            // Reads the extension's key under HKEY_CLASSES_ROOT; an empty or null extension is not
            // handled, and unknown extensions keep the octet-stream default.
            var regKey = Registry.ClassesRoot.OpenSubKey(fileExt.ToLower());

            // file type found
            if (regKey != null)
            {
                if (regKey.GetValue(@"Content Type") != null)
                    result = regKey.GetValue(@"Content Type").ToString();
                else if (regKey.GetValue(@"ContentType") != null)
                    result = regKey.GetValue(@"ContentType").ToString();
                else
                {
                    var valueNames = regKey.GetValueNames();

                    foreach (var valueName in valueNames)
                        if (!string.IsNullOrEmpty(valueName))
                        {
                            var valueKind = regKey.GetValueKind(valueName);
                            if (valueKind != RegistryValueKind.String
                                && valueKind != RegistryValueKind.MultiString
                                && valueKind != RegistryValueKind.ExpandString)
                                continue;

                            var lowVal = valueName.ToLower();
                            // Falls back to any string value whose lowercased name contains
                            // "content" before "type".
                            var contentIndex = lowVal.LastIndexOf(@"content");
                            var typeIndex = lowVal.LastIndexOf(@"type");
                            if (contentIndex < typeIndex && contentIndex >= 0 && typeIndex > 0
                                && regKey.GetValue(valueName) != null)
                            {
                                result = regKey.GetValue(valueName).ToString();
                                break;
                            }
                        }
                }
            }

            return result;
        }

        /// <summary>
        /// This method simply copy one stream in another
        /// </summary>
        /// <param name="inputStream">input stream</param>
        /// <param name="outputStream">output stream</param>
        public static void CopyStream(Stream inputStream, Stream outputStream)
        {
            // Reads Length, so the input must be seekable; an empty input gives a zero-length
            // buffer, so Read returns 0 and nothing is copied.
            long bufferSize = inputStream.Length < 4096 ? inputStream.Length : 4096;

            var buffer = new Byte[bufferSize];
            int read;
            while ((read = inputStream.Read(buffer, 0, buffer.Length)) != 0)
            {
                outputStream.Write(buffer, 0, read);
            }
        }
    }
}
