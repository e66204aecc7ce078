/*
 * Country entry holding a code and the country name in French and English, each a plain serialized
 * string.
 */
using System.Runtime.Serialization;
using System.ServiceModel;

namespace BeldeLor.Services
{
    namespace Contracts
    {
        [DataContractAttribute]
        public class CountryDTO
        {
            [DataMemberAttribute]
            public string Code2 { get; set; }
            [DataMemberAttribute]
            public string NameFR { get; set; }
            [DataMemberAttribute]
            public string NameEN { get; set; }
        }
    }
}
