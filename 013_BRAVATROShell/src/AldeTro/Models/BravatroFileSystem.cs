/*
 * Extends FileSystem, converting paths from its own DirectorySeparator to the platform separator
 * and giving a bare volume a trailing backslash; GetFile just defers to the base class.
 */
using System;
using Telranix.Core;
using Telranix.Controls;
using Telranix.AldeTro.Data;
using BRAVATRO.Shell.AldeTro.ViewModels;
using Telranix.MediaExpert.Browser;
using Telranix.Tools;

namespace BRAVATRO.Shell.AldeTro.Models
{
    public class BravatroFileSystem : FileSystem
    {
        private string GetFullPath(string path)
        {
            string result = path.Replace(DirectorySeparator, System.IO.Path.DirectorySeparatorChar);
            // For example, "C:" becomes "C:\", which names the drive root.
            if (result.EndsWith(":"))
                result += '\\';
            return result;
        }

        public override FileSystemResult<T> GetFile<T>(string path)
        {
            return base.GetFile<T>(path);
        }
    }
}
