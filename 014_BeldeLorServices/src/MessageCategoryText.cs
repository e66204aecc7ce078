/*
 * Named category node for text messages. Childs nests nodes of the same type, and the nullable
 * ParentId lets a node omit its parent, so trees can travel nested or flat.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace BeldeLor.Services
{
    namespace Contracts
    {
        [DataContractAttribute]
        public class MessageCategoryText
        {
            [DataMemberAttribute]
            public int Id { get; set; }

            [DataMemberAttribute]
            public string Name { get; set; }

            [DataMemberAttribute]
            public List<MessageCategoryText> Childs { get; set; }

            [DataMemberAttribute]
            public int? ParentId { get; set; }
        }
    }
}
