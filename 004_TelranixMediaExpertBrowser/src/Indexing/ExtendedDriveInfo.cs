/*
 * Describes a drive for the drive explorer, combining DriveInfo data with a volume identifier and,
 * for mapped network drives, the remote UNC path. The name-based constructor queries DriveInfo,
 * VolumeHelper and the WNet resource table in turn. GetDrives builds one instance per system drive
 * and returns them as a list.
 */
using Telranix.MediaExpert.Browser.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Telranix.MediaExpert.Browser.Indexing
{
    /// <summary>
    /// Class used in DriveExplorer, simulation of <see cref="System.IO.DriveInfo" />
    /// </summary>
    public class ExtendedDriveInfo
    {
        /// <summary>
        /// Builds an entry without touching the system: VolumeId and RealVolumeId start equal, and
        /// Type, IsReady and the sizes keep their defaults.
        /// </summary>
        public ExtendedDriveInfo(string name, string volumeId, string root)
        {
            Name = name;
            RealVolumeId = volumeId;
            VolumeId = volumeId;
            Root = root;
        }

        public ExtendedDriveInfo(string driveName)
        {
            var d = new DriveInfo(driveName);
            Name = d.Name;
            Type = d.DriveType;
            Root = d.RootDirectory.Name;
            RealVolumeId = VolumeHelper.GetVolumeIdentifier(d.Name);

            // A drive counts as mapped when its root appears as a key in the network resource
            // table; its label then becomes the last segment of the remote path.
            var netResources = DriveHelper.WNetResource();
            if (netResources.ContainsKey(Root))
            {
                UncPath = netResources[Root].lpRemoteName;
                VolumeLabel = Path.GetFileName(UncPath);
                VolumeId = RealVolumeId + GetUncPathWithoutRoot();
                IsMappedDrive = true;
            }
            else
            {
                VolumeId = RealVolumeId;
                UncPath = String.Empty;
            }

            IsReady = d.IsReady;
            // DriveInfo's label and size members throw on drives that aren't ready, so those
            // values stay at their defaults here.
            if (!d.IsReady)
                return;


            if (String.IsNullOrEmpty(VolumeLabel))
                VolumeLabel = d.VolumeLabel;
            
            TotalSize = d.TotalSize;
            FreeSpace = d.TotalFreeSpace;
        }


        public bool IsMappedDrive { get; set; }
        public bool IsReady { get; set; }
        public String Name { get; set; }
        public string Root { get; set; }
        public String UncPath { get; set; }
        public double FreeSpace { get; set; }
        public double TotalSize { get; set; }
        public DriveType Type { get; set; }
        public String VolumeId { get; set; }
        public String RealVolumeId { get; set; }
        public String VolumeLabel { get; set; }


        public String GetUncPathWithoutRoot()
        {
            if (String.IsNullOrEmpty(UncPath))
                return String.Empty;
            // Side effect: replaces UncPath with only its path root, so a mapped drive keeps just
            // the root after construction.
            UncPath = Path.GetPathRoot(UncPath) ?? String.Empty;
            string withoutRoot = UncPath.Remove(0, UncPath.Length);
            return withoutRoot;
        }

        public static IEnumerable<ExtendedDriveInfo> GetDrives()
        {
            // Each constructor call reads the network resource table again, once per drive.
            var drives = DriveInfo.GetDrives().Select<DriveInfo, ExtendedDriveInfo>(drive => new ExtendedDriveInfo(drive.Name))
                                  .ToList();
            return drives;
        }
    }
}
