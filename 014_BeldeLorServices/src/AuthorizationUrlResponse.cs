/*
 * Carries an authorization URL together with an authorization token type from the connection
 * library, sent back as one serialized object.
 */
using System.Runtime.Serialization;

namespace BeldeLor.Services
{
    [DataContractAttribute(Namespace = "")]
    public class AuthorizationUrlResponse
    {
        [DataMemberAttribute]
        public string Url { get; set; }

        [DataMemberAttribute]
        public SilverTweet.TwitterConnection.AuthToken Token { get; set; } 
    }
}
