/*
 * Log entry with a type, a method name and a message.
 */
using System;
using System.Runtime.Serialization;

namespace BeldeLor.Services.Contracts
{
    [DataContractAttribute]
    public class MessageLog
    {
        /// <summary>
        /// Private setter: outside code can read Type, but only the class itself or the serializer
        /// can assign it.
        /// </summary>
        [DataMemberAttribute]
        public string Type { get; private set; }
        [DataMemberAttribute]
        public string MethodName { get; set; }
        [DataMemberAttribute]
        public string Message { get; set; }
    }
}
