/*
 * Feedback as submitted: mood, row key, message, title and date. It has no user fields;
 * MessageFeedbackResponse adds login, user id and a read flag on top of these same five.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace BeldeLor.Services
{
    namespace Contracts
    {

                
        [DataContractAttribute]
        public class MessageFeedbackRequest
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
 
        }
    }
}
