/*
 * Places a zone, by index, on a paper as a grid of rows and columns with spacing, plus location,
 * cells and maximum bleed given as strings.
 */
using System.Runtime.Serialization;
using System.ServiceModel;

namespace BeldeLor.Services
{
    namespace Contracts
    {
        [DataContractAttribute]
        public class ZonePlacementDTO
        {
            [DataMemberAttribute]
            public int ZoneIndex { get; set; } 
            [DataMemberAttribute]
            public string Location { get; set; }
            [DataMemberAttribute]
            public int Rows { get; set; }
            [DataMemberAttribute]
            public int Columns { get; set; }
            /// <summary>
            /// Spacings are doubles while Rows and Columns are ints, and no units are stated in
            /// this type.
            /// </summary>
            [DataMemberAttribute]
            public double RowSpacing { get; set; }
            [DataMemberAttribute]
            public double ColumnSpacing { get; set; }
            [DataMemberAttribute]
            public string Cells { get; set; }
            [DataMemberAttribute]
            public string MaxBleed { get; set; }
        }
    }
}
