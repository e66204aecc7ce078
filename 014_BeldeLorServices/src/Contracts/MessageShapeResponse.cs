/*
 * Shape description sent back to callers: identifier, names, online path, integer height and
 * width, and a last-edit timestamp. Unlike MessageShapeRequest, it carries no file bytes.
 */
using System;
using System.Runtime.Serialization;

namespace BeldeLor.Services.Contracts
{
    [DataContractAttribute]
    public class MessageShapeResponse
    {
        [DataMemberAttribute]
        public int Id { get; set; }
        [DataMemberAttribute]
        public string Identifier { get; set; }
        [DataMemberAttribute]
        public string Name { get; set; }
        [DataMemberAttribute]
        public string OnlineName { get; set; }
        [DataMemberAttribute]
        public string OnlinePath { get; set; }
        [DataMemberAttribute]
        public int Height { get; set; }
        [DataMemberAttribute]
        public int Width { get; set; }
        [DataMemberAttribute]
        public DateTime LastEdit { get; set; }
    }
}
