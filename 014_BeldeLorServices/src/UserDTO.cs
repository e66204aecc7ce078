/*
 * User account data contract with ids, role, login, names, connection and creation timestamps,
 * acceptance flags, deletion marking, image and model counts, last connection IP and a password
 * hash field.
 */
using System;
using System.Runtime.Serialization;

namespace BeldeLor.Services
{
    namespace Contracts
    {
        [DataContractAttribute]
        public class UserDTO
        {         
            [DataMemberAttribute]
            public Int64 Id { get; set; }
            /// <summary>
            /// Both ids are Int64, matching MessageContact.Id and MessageFeedbackResponse.UserId.
            /// </summary>
            [DataMemberAttribute]
            public Int64 MicroAppId { get; set; }
            [DataMemberAttribute]
            public string RoleName { get; set; }
            [DataMemberAttribute]
            public string Login { get; set; }
            [DataMemberAttribute]
            public string Name { get; set; }
            [DataMemberAttribute]
            public string LastName { get; set; }
            [DataMemberAttribute]
            public DateTime LastConnection { get; set; }
            [DataMemberAttribute]
            public DateTime AccountCreationDate { get; set; }
            [DataMemberAttribute]
            public bool HasAcceptedSLA { get; set; }
            [DataMemberAttribute]
            public bool HasAcceptedThirdParty { get; set; }
            /// <summary>
            /// MarkForDeletionDate is a non-nullable DateTime, so it holds DateTime.MinValue when
            /// never set, whatever MarkForDeletion says.
            /// </summary>
            [DataMemberAttribute]
            public bool MarkForDeletion { get; set; }
            [DataMemberAttribute]
            public DateTime MarkForDeletionDate { get; set; }
            /// <summary>
            /// Counts are plain ints supplied by the sender, not computed here.
            /// </summary>
            [DataMemberAttribute]
            public int ImageCount { get; set; }
            [DataMemberAttribute]
            public int ModeleCount { get; set; }
            [DataMemberAttribute]
            public string LastConnectionIP { get; set; }
            [DataMemberAttribute]
            public string HashedPass { get; set; }
        }
    }
}
