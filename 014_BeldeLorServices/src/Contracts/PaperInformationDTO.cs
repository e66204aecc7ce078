/*
 * Returns the descriptive and commercial details of one paper, which IPaperService.GetPaperInfo
 * looks up by its reference.
 */
using System.Runtime.Serialization;

namespace BeldeLor.Services.Contracts
{
    [DataContract]
    public class PaperInformationDTO
    {
        [DataMember]
        public string Reference { get; set; }

        [DataMember]
        public string PaperTitle { get; set; }

        [DataMember]
        public string Accroche { get; set; }

        [DataMember]
        public string ShortInfo { get; set; }

        [DataMember]
        public string StaticUrl { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string PackagingUrl { get; set; }

        [DataMember]
        public bool IsAvailable { get; set; }

        /// <summary>
        /// The price travels as a string, so this type does no number parsing or currency
        /// formatting.
        /// </summary>
        [DataMember]
        public string PriceEuros { get; set; }
    }
}
