// Stand-in for the SilverTweet library (Twitter connection types). The service contracts of part 014
// carry these types only as data; nothing here reaches Twitter.
using System;
using System.Runtime.Serialization;

namespace SilverTweet.TwitterConnection
{
    [DataContract(Namespace = "")]
    public class AuthToken
    {
        [DataMember] public string Token { get; set; }
        [DataMember] public string TokenSecret { get; set; }
    }

    [DataContract(Namespace = "")]
    public class AccessToken : AuthToken
    {
    }

    [DataContract(Namespace = "")]
    public class User
    {
        [DataMember] public long Id { get; set; }
        [DataMember] public string ScreenName { get; set; }
    }

    [DataContract(Namespace = "")]
    public class Tweet
    {
        [DataMember] public long Id { get; set; }
        [DataMember] public string Text { get; set; }
        [DataMember] public DateTime CreatedAt { get; set; }
        [DataMember] public User User { get; set; }
    }
}
