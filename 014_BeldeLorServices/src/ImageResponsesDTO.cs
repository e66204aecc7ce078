using System;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Collections.Generic;

namespace BeldeLor.Services
{
    namespace Contracts
    {
        [DataContractAttribute]
        public class ImageRequestDTO
        {
            [DataMemberAttribute]
            public int Id { get; set; }

            [DataMemberAttribute]
            public string Name { get; set; }

            [DataMemberAttribute]
            public Byte[] Bytes { get; set; }

            [DataMemberAttribute]
            public int Height { get; set; }

            [DataMemberAttribute]
            public int Width { get; set; }

            [DataMemberAttribute]
            public int SizeInBytes { get; set; }

            /// <summary>
            /// The summary omits Bytes, and dim prints Height before Width, so Height 600 and Width
            /// 800 give dim=600x800.
            /// </summary>
            public string AsString()
            {
                return string.Format("id={0}, name={1}, dim={2}x{3}, byteSize={4}", Id, Name, Height, Width, SizeInBytes);
            }
        }

        [DataContractAttribute]
        public class ImageSharedRequestDTO : ImageRequestDTO
        {
            [DataMemberAttribute]
            public List<string> Keywords { get; set; }

            [DataMemberAttribute]
            public List<string> Categories { get; set; }

            [DataMemberAttribute]
            public bool Copyrighted { get; set; }

            [DataMemberAttribute]
            public string CopyrightDescription { get; set; }

            [DataMemberAttribute]
            public bool IsSizeRestricted { get; set; }

            /// <summary>
            /// CategoryIds sits beside the Categories name list, and the two are serialized
            /// independently.
            /// </summary>
            [DataMemberAttribute]
            public List<int> CategoryIds { get; set; }

            [DataMemberAttribute]
            public bool IsHidden { get; set; }
            
            [DataMemberAttribute]
            public int AvailabilityType { get; set; }

            /// <summary>
            /// Interface-typed string sequence, as in ClipartResponseDTO.
            /// </summary>
            [DataMemberAttribute]
            public IEnumerable<string> Countries { get; set; }
        }
    }
}
