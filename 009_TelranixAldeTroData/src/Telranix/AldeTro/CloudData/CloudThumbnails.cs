using System;
using System.Linq;
using BeldeLor.Services.Contracts;
using Telranix.AldeTro.Data;

namespace Telranix.AldeTro.CloudData
{
    /// <summary>
    /// Template thumbnail of the cloud file system: the template and its paper kind come from the
    /// downloaded transfer objects instead of the database.
    /// </summary>
    public class CloudTemplateThumbnail : TemplateThumbnail
    {
        public CloudTemplateThumbnail(ModeleDTO template, Uri uri, CloudDataFileSystem fileSystem)
            : base(new DbTemplate
            {
                Id = template.Id,
                PaperKindId = template.PaperKindId,
                Name = template.Name,
                IsLandscape = template.IsLandscape,
                PaperKind = new DbPaperKind(fileSystem.AllPaperKinds.First(pk => pk.Id == template.PaperKindId), true),
            }, uri)
        {
        }
    }

    /// <summary>
    /// Paper kind thumbnail of the cloud file system, built from the downloaded paper kind.
    /// </summary>
    public class CloudPaperKindThumbnail : PaperKindThumbnail
    {
        public CloudPaperKindThumbnail(PaperKindDTO paperKind, bool landscape, CloudDataFileSystem fileSystem)
            : base(new DbPaperKind(paperKind, true), landscape)
        {
        }
    }
}
