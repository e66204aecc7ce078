/*
 * Defines a WCF service contract for getting photo information, pinging, and subscribing or
 * unsubscribing from callbacks.
 */
using System.ServiceModel;

namespace BRAVATRO.Shell.Interop
{
    /// <summary>
    /// Setting CallbackContract makes this a duplex contract, so it needs a binding that supports
    /// callbacks, such as NetTcpBinding or WSDualHttpBinding.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(ITrayChangeCallback))]
    public interface ITrayService
    {
        [OperationContract()]
        BRAVATRO.Shell.Interop.PhotoInfo[] GetPhotos();

        [OperationContract()]
        void Ping();

        [OperationContract()]
        void Subscribe();

        [OperationContract()]
        void Unsubscribe();
    }
}
