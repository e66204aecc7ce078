/*
 * Shape upload contract carrying the shape's XAML content and its thumbnail as raw byte arrays,
 * plus an id, a name and integer height and width.
 */
using System.Runtime.Serialization;
using System.ServiceModel;

namespace BeldeLor.Services
{
    namespace Contracts
    {
        [DataContractAttribute]
        public class MessageShapeRequest
        {
            [DataMemberAttribute]
            public int Id { get; set; }
            [DataMemberAttribute]
            public string Name { get; set; }
            /// <summary>
            /// Both byte arrays are written inline in the message as base64 text, so payload size
            /// grows with the files.
            /// </summary>
            [DataMemberAttribute]
            public byte[] XamlFileBytes { get; set; }
            [DataMemberAttribute]
            public byte[] ThumbFileBytes { get; set; }
            [DataMemberAttribute]
            public int Height { get; set; }
            [DataMemberAttribute]
            public int Width { get; set; }
        }
    }
}
