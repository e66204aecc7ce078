/*
 * Carries one clipart to IClipartService's CreateClipart and UpdateClipart as a WCF data contract.
 * It holds the XAML file and thumbnail as raw bytes, plus the size, keywords, category ids,
 * visibility and country settings. Only members marked DataMember are serialized, so a new
 * property needs that attribute to reach the service.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BeldeLor.Services.Contracts
{
    [DataContract]
    public class ClipartRequestDTO
    {
        [DataMember]
        public int Id { get; set; }
        
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public byte[] XamlFileBytes { get; set; }

        [DataMember]
        public byte[] ThumbFileBytes { get; set; }

        [DataMember]
        public int Height { get; set; }

        [DataMember]
        public int Width { get; set; }

        [DataMember]
        public List<string> Keywords { get; set; }

        [DataMember]
        public bool IsText { get; set; }

        [DataMember]
        public List<int> CategoryIds { get; set; }
        
        [DataMember]
        public bool IsHidden { get; set; }

        [DataMember]
        public int AvailabilityType { get; set; }
        
        [DataMember]
        public IEnumerable<string> Countries { get; set; }

        [DataMember]
        public string CopyrightDescription { get; set; }
    }
}
