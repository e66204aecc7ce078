/*
 * Contract for texts grouped into categories by language. Languages and categories can be listed,
 * and texts can be created, looked up by identifier, searched by keyword in pages, updated and
 * deleted. Every operation declares AldeTroServiceFault, and the operations that change data
 * return a string rather than a success flag.
 */
using System.Collections.Generic;
using System.ServiceModel;
using BeldeLor.Services.Contracts;

namespace BeldeLor.Services
{
    [ServiceContract(Namespace = "")]
    public interface ITextService
    {
        [FaultContract(typeof(AldeTroServiceFault))]
        [OperationContract]
        IEnumerable<string> GetAllLanguages();

        [FaultContract(typeof(AldeTroServiceFault))]
        [OperationContract]
        IEnumerable<MessageCategoryText> GetTextCategories(string language);

        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        IEnumerable<MessageCategoryText> GetAllTextCategories();

        [FaultContract(typeof(AldeTroServiceFault))]
        [OperationContract]
        string CreateText(MessageTextRequest textUpload);

        /// <summary>
        /// Takes the same request as CreateText plus an accessKey argument supplied by the caller
        /// alongside the upload.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        string CreateTextSecure(MessageTextRequest textUpload, string accessKey);
        
        [FaultContract(typeof(AldeTroServiceFault))]
        [OperationContract]
        MessageTextResponse GetTextFromId(string identifier);
        
        [OperationContract]        
        [FaultContract(typeof(AldeTroServiceFault))]
        StorageCollection<MessageTextResponse> GetTextsFromKeywordsPaged(List<string> keywords, int startIndex, int count);
        
        [FaultContract(typeof(AldeTroServiceFault))]
        [OperationContract]
        string UpdateText(MessageTextRequest text);
        
        [FaultContract(typeof(AldeTroServiceFault))]
        [OperationContract]
        string DeleteText(int textId);
    }
}
