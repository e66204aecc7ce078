/*
 * Feedback entry sent back by the service: the same mood, row key, message, title and date as
 * MessageFeedbackRequest, plus the sender's login, numeric user id and a read flag.
 */
using System;
using System.Runtime.Serialization;

namespace BeldeLor.Services.Contracts
{
    [DataContractAttribute]
    public class MessageFeedbackResponse
    {
        [DataMemberAttribute]
        public string Mood { get; set; }
        [DataMemberAttribute]
        public string RowKey { get; set; }
        [DataMemberAttribute]
        public string Message { get; set; }
        [DataMemberAttribute]
        public string Title { get; set; }
        [DataMemberAttribute]
        public DateTime Date { get; set; }
        [DataMemberAttribute]
        public string UserLogin { get; set; }
        [DataMemberAttribute]
        public long UserId { get; set; }
        [DataMemberAttribute]
        public bool MarkAsRead { get; set; }
    }
}
