using System;
using System.IO;
using System.ServiceModel;

namespace BRAVATRO.Shell.Interop
{
    /// <summary>The client's side of the duplex <see cref="ITrayService"/>: told when the tray or one of its photos changes.</summary>
    public interface ITrayChangeCallback
    {
        [OperationContract(IsOneWay = true)]
        void OnTrayChanged();

        [OperationContract(IsOneWay = true)]
        void OnPhotoChanged(Guid photoId);
    }

    /// <summary>Streams a tray photo, or its thumbnail, to a client (<see cref="StreamService"/>).</summary>
    [ServiceContract]
    public interface IStreamService
    {
        [OperationContract]
        Stream DownloadPhoto(Guid photoId);

        [OperationContract]
        Stream GetPhotoThumbnail(Guid photoId);
    }
}
