/*
 * Exposes purchase creation as plain HTTP GET endpoints, with every argument taken as a string
 * from a URI path segment, including the authentication header and the dates. Each operation comes
 * as a pair: an XmlSerializer route, and a JSON-returning route under a separate path, either
 * "hellojson/" or a "json/" prefix.
 */
using System.ServiceModel;
using System.ServiceModel.Web;

namespace BeldeLor.Services
{
    [ServiceContract]
    public interface IPurchaseService
    {
        [OperationContract]
        [WebGet(UriTemplate = "hello/{name}")]
        [XmlSerializerFormat]
        string Hello(string name);
        
        [OperationContract]
        [WebGet(UriTemplate = "hellojson/{name}", ResponseFormat = WebMessageFormat.Json)]
        [DataContractFormat]
        string HelloJson(string name);

        /// <summary>
        /// A GET to subscription/h/app/t/d1/d2 binds the five segments in order to
        /// authenticationHeader, microAppId, type, dateStart and dateEnd, so the dates arrive as
        /// strings.
        /// </summary>
        [OperationContract]
        [XmlSerializerFormat]
        [WebGet(UriTemplate = "subscription/{authenticationHeader}/{microAppId}/{type}/{dateStart}/{dateEnd}")]
        string CreateSubscriptionPurchase(string authenticationHeader, string microAppId, string type, string dateStart, string dateEnd);
        
        [OperationContract]
        [XmlSerializerFormat]
        [WebGet(UriTemplate = "modele/{authenticationHeader}/{microAppId}/{modeleRef}/{dateStart}")]
        string CreateModelePurchase(string authenticationHeader, string microAppId, string modeleRef, string dateStart);

        [OperationContract]
        [WebGet(UriTemplate = "json/subscription/{authenticationHeader}/{microAppId}/{type}/{dateStart}/{dateEnd}", ResponseFormat = WebMessageFormat.Json)]
        [DataContractFormat]
        string CreateSubscriptionPurchaseJson(string authenticationHeader, string microAppId, string type, string dateStart, string dateEnd);

        [OperationContract]
        [WebGet(UriTemplate = "json/modele/{authenticationHeader}/{microAppId}/{modeleRef}/{dateStart}", ResponseFormat = WebMessageFormat.Json)]
        [DataContractFormat]
        string CreateModelePurchaseJson(string authenticationHeader, string microAppId, string modeleRef, string dateStart);
    }
}
