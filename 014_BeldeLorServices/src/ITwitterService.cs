/*
 * Contract exposing Twitter access through SilverTweet types. GetAccessToken pairs a pin with an
 * AuthToken to produce an AccessToken, and tweeting, verifying and reading the timeline each take
 * an AuthToken as an argument. SaveImageToTwitPic instead takes the raw token and secret strings
 * along with the image bytes.
 */
using System;
using SilverTweet.TwitterConnection;
using System.ServiceModel;

namespace BeldeLor.Services
{
    [ServiceContract(Namespace = "")]
    public interface ITwitterService
    {
        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        AuthorizationUrlResponse GetAuthorizationUrl();
        
        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        AccessToken GetAccessToken(string pin, AuthToken authToken);
        
        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        bool Tweet(string text, AuthToken token);
        
        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        User VerifyCredentials(AuthToken token);

        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        Tweet[] GetTimeline(AuthToken token, Nullable<long> sinceId, Nullable<int> count);

        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        string SaveImageToTwitPic(string oAuthToken, string oAuthSecret, string message, byte[] imageAsBytes);
    }
}
