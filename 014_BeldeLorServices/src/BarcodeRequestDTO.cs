/*
 * Data contract for a barcode request that pairs a symbology string with the code text, both sent
 * as plain serialized strings.
 */
using System.Runtime.Serialization;
using System.ServiceModel;

namespace BeldeLor.Services
{
    namespace Contracts
    {
        [DataContractAttribute]
        public class BarcodeRequestDTO
        {
            [DataMemberAttribute]
            public string Symbology { get; set; }
            [DataMemberAttribute]
            public string Code { get; set; }
        }
    }
}
