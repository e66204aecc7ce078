/*
 * Describes a category node sent over the service, with names in two languages, counts, priority,
 * flag and an optional product id. Each node can hold child nodes of the same type and a nullable
 * parent id, so a category tree can be sent nested or flat.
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
        public class CategoryDTO
        {
            [DataMemberAttribute]
            public int Id { get;set; }
            [DataMemberAttribute]
            public string Type { get; set; }
            [DataMemberAttribute]
            public string NameFR { get; set; }
            [DataMemberAttribute]
            public string NameEN { get; set; }
            /// <summary>
            /// Nested list of the same type, left null unless the sender fills it.
            /// </summary>
            [DataMemberAttribute]
            public List<CategoryDTO> Childs { get; set; }
            [DataMemberAttribute]
            public int? ParentId { get; set; }
            [DataMemberAttribute]
            public int ElementsCount { get; set; }
            [DataMemberAttribute]
            public int Priority { get; set; }
            [DataMemberAttribute]
            public int Flag { get; set; }
            [DataMemberAttribute]
            public int? ProductId { get; set; }
        }
    }
}
