/*
 * Paper kind description carrying orientation flags, size and units as strings, nested paper and
 * zone lists, and category links given both as id lists and as a name list. It nests PaperDTO,
 * which in turn nests ZonePlacementDTO, so one object can carry a full paper tree.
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
        public class PaperKindDTO
        {
            [DataMemberAttribute]
            public int Id { get; set; }
            
            [DataMemberAttribute]
            public string Name { get; set; }
            
            /// <summary>
            /// The three orientation flags are independent booleans, and no rule here ties
            /// IsLandscape to CanLandscape or CanPortrait.
            /// </summary>
            [DataMemberAttribute]
            public bool CanLandscape { get; set; }
            
            [DataMemberAttribute]
            public bool CanPortrait { get; set; }
            
            [DataMemberAttribute]
            public bool IsLandscape { get; set; }
            
            [DataMemberAttribute]
            public DateTime LastEditDate { get; set; }
            
            [DataMemberAttribute]
            public List<PaperDTO> Papers { get; set; }
           
            [DataMemberAttribute]
            public string ProductType { get; set; }
            
            [DataMemberAttribute]
            public string Description { get; set; }

            [DataMemberAttribute]
            public string Size { get; set; }
            
            [DataMemberAttribute]
            public string Units { get; set; }

            [DataMemberAttribute]
            public List<ZoneDTO> Zones { get; set; }

            /// <summary>
            /// ModeleCategoriesIds and ModeleCategories are separate lists that are not checked
            /// against each other.
            /// </summary>
            [DataMemberAttribute]
            public List<int> ModeleCategoriesIds { get; set; }

            [DataMemberAttribute]
            public List<string> ModeleCategories { get; set; }

            [DataMemberAttribute]
            public List<int> PaperKindCategoriesIds { get; set; }
        }
    }
}
