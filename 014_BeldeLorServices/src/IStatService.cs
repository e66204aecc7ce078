using System;
using System.Collections.Generic;
using System.ServiceModel;
using BeldeLor.Services.Contracts;

namespace BeldeLor.Services
{
    /// <summary>
    /// A failure in either operation can be returned as a AldeTroServiceFault.
    /// </summary>
    [ServiceContract(Namespace = "")]
    public interface IStatService
    {
        [FaultContract(typeof(AldeTroServiceFault))]
        [OperationContract]
        void SaveLogs(List<MessageLog> logs);

        [FaultContract(typeof(AldeTroServiceFault))]
        [OperationContract]
        MessageStatistics GetStatistics(List<string> statNames, DateTime startDate, int lapsInHour);
    }
}
