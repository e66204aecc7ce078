/*
 * Product description with reference, name, version, notes, language, online state, support value
 * and database version, plus countries, counts and a list of users as actors.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace BeldeLor.Services
{
    namespace Contracts
    {
        [DataContractAttribute]
        public class ProductDTO
        {
            [DataMemberAttribute]
            public int Id { get; set; }
            [DataMemberAttribute]
            public string Ref { get; set; }
            [DataMemberAttribute]
            public string Name { get; set; }
            [DataMemberAttribute]
            public string Version { get; set; }
            [DataMemberAttribute]
            public string Notes { get; set; }
            /// <summary>
            /// Countries, Actors and Counts are interface-typed sequences, and Actors nests full
            /// UserDTO objects, so each actor carries every UserDTO member.
            /// </summary>
            [DataMemberAttribute]
            public IEnumerable<string> Countries { get; set; }
            [DataMemberAttribute]
            public string Language { get; set; }
            [DataMemberAttribute]
            public bool IsOnline { get; set; }
            /// <summary>
            /// Support is a bare int with no mapping defined in this type.
            /// </summary>
            [DataMemberAttribute]
            public int Support { get; set; }
            [DataMemberAttribute]
            public string DatabaseVersion { get; set; }
            [DataMemberAttribute]
            public IEnumerable<UserDTO> Actors { get; set; }
            [DataMemberAttribute]
            public IEnumerable<string> Counts { get; set; }
        }
    }
}
