/*
 * Zone of a paper kind, identified by an id and an index, with size, data, fold lines, side, bleed
 * and safe area all sent as strings whose format this type does not define or check.
 */
using System.Runtime.Serialization;
using System.ServiceModel;

namespace BeldeLor.Services
{
    namespace Contracts
    {
        [DataContractAttribute]
        public class ZoneDTO
        {
            [DataMemberAttribute]
            public int Id { get; set; }
            /// <summary>
            /// ZoneIndex is separate from Id, and ZonePlacementDTO also carries a ZoneIndex.
            /// </summary>
            [DataMemberAttribute]
            public int ZoneIndex { get; set; }
            [DataMemberAttribute]
            public string Size { get; set; }
            [DataMemberAttribute]
            public string Data { get; set; }
            [DataMemberAttribute]
            public string HorizontalFolds { get; set; }
            [DataMemberAttribute]
            public string VerticalFolds { get; set; }
            [DataMemberAttribute]
            public string Side { get; set; }
            [DataMemberAttribute]
            public string Bleed { get; set; }
            [DataMemberAttribute]
            public string BleedMask { get; set; }
            [DataMemberAttribute]
            public string SafeArea { get; set; }
            [DataMemberAttribute]
            public string SafeAreaMask { get; set; }
        }
    }
}
