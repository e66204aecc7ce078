/*
 * Contract for stored shapes, where create and update take a MessageShapeRequest and report
 * success as a bool. Reads return MessageShapeResponse, either one at a time by string identifier
 * or in pages by startIndex and count.
 */
using System.ServiceModel;
using BeldeLor.Services.Contracts;

namespace BeldeLor.Services
{
    [ServiceContract(Namespace = "")]
    public interface IShapeService
    {
        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        bool CreateShape(MessageShapeRequest shape);
        
        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        MessageShapeResponse GetShapeFromId(string identifier);
        
        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        StorageCollection<MessageShapeResponse> GetShapes(int startIndex, int count);
        
        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        bool UpdateShape(MessageShapeRequest shape);
        
        /// <summary>
        /// Deletion is keyed by an integer id, unlike the string identifier used for lookup.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(AldeTroServiceFault))]
        bool DeleteShape(int shapeId);
    }
}
