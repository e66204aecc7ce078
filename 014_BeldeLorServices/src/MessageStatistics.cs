/*
 * Groups statistic rows together with a list of item type names.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace BeldeLor.Services
{
    namespace Contracts
    {
        [DataContractAttribute]
        public class MessageStatistics
        {
            /// <summary>
            /// Runs only for instances built in code; the data contract serializer skips
            /// constructors, so a deserialized object's lists are null when the payload leaves them
            /// out.
            /// </summary>
            public MessageStatistics()
            {
                ItemTypes = new List<string>();
                Items = new List<MessageStatistic>();
            }

            [DataMemberAttribute]
            public List<string> ItemTypes { get; set; }
            [DataMemberAttribute]
            public List<MessageStatistic> Items { get; set; }
        }
    }
}
