/*
 * One statistic row with a type id, a count and a string value, grouped in
 * MessageStatistics.Items.
 */
using System.Runtime.Serialization;

namespace BeldeLor.Services.Contracts
{
    [DataContractAttribute]
    public class MessageStatistic
    {
        [DataMember]
        public int TypeId { get;
            set;
        }
        [DataMember]
        public int Count { get; set; }
        [DataMember]
        public string Value { get; set; }
    }
}
