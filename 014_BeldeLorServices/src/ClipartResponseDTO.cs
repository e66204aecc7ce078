/*
 * Defines two data contracts: one describes a clipart item with its stored and online names,
 * online path, dimensions, keywords, category links and availability data, and one describes a
 * paper with its zone placements and linked product ids. Both are plain property bags with no
 * logic, and because no Order is given, the data contract serializer writes their members in
 * alphabetical order.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace BeldeLor.Services
{
    namespace Contracts
    {
        [DataContractAttribute]
        public class ClipartResponseDTO
        {
            [DataMemberAttribute]
            public int Id { get; set; }
            [DataMemberAttribute]
            public string Identifier { get; set; }
            [DataMemberAttribute]
            public string Name { get; set; }
            [DataMemberAttribute]
            public string OnlineName { get; set; }
            [DataMemberAttribute]
            public string OnlinePath { get; set; }
            [DataMemberAttribute]
            public int Height { get; set; }
            [DataMemberAttribute]
            public int Width { get; set; }
            [DataMemberAttribute]
            public int SizeInBytes { get; set; }
            /// <summary>
            /// Keywords and CategoryIds are lists left null unless the sender fills them; a
            /// deserialized instance gets whatever the payload carries.
            /// </summary>
            [DataMemberAttribute]
            public List<string> Keywords { get; set; }
            [DataMemberAttribute]
            public bool IsText { get; set; }
            [DataMemberAttribute]
            public List<int> CategoryIds { get; set; }
            [DataMemberAttribute]
            public bool IsHidden { get; set; }
            [DataMemberAttribute]
            public int AvailabilityType { get; set; }
            /// <summary>
            /// Declared as an interface, so any string sequence can be assigned; the serializer
            /// writes it as a collection.
            /// </summary>
            [DataMemberAttribute]
            public IEnumerable<string> Countries { get; set; }
            [DataMemberAttribute]
            public string CopyrightDescription { get; set; }
        }

        [DataContractAttribute]
        public class PaperDTO
        {
            [DataMemberAttribute]
            public int Id { get; set; }
            [DataMemberAttribute]
            public string Ref { get; set; }
            [DataMemberAttribute]
            public string Caption { get; set; }
            [DataMemberAttribute]
            public string Category { get; set; }
            [DataMemberAttribute]
            public string Publisher { get; set; }
            /// <summary>
            /// Each entry places a zone on this paper; ZonePlacementDTO refers to its zone by
            /// ZoneIndex.
            /// </summary>
            [DataMemberAttribute]
            public List<ZonePlacementDTO> ZonePlacements { get; set; }
            [DataMemberAttribute]
            public bool IsAvailable { get; set; }
            [DataMemberAttribute]
            public int PaperKindId { get; set; }
            [DataMemberAttribute]
            public string Size { get; set; }
            [DataMemberAttribute]
            public bool TwoSided { get; set; }
            [DataMemberAttribute]
            public bool IsMirrorPrint { get; set; }
            /// <summary>
            /// Ids of the products this paper is linked to, carried as plain ints rather than
            /// nested objects.
            /// </summary>
            [DataMemberAttribute]
            public List<int> ProductIds { get; set; }
        }
    }
}
