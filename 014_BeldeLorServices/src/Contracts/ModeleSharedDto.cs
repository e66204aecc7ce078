/*
 * Extends ModeleDTO with a shared modele's validation state, creator name, description and
 * countries. IModeleService takes it in CreateModeleShared and UpdateModeleSharedProperties and
 * returns pages of it.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BeldeLor.Services.Contracts
{
    [DataContract]
    public class ModeleSharedDTO : ModeleDTO
    {
        [DataMember]
        public bool IsValidated { get; set; }

        [DataMember]
        public string CreatorName { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public IEnumerable<string> Countries { get; set; }
    }
}
