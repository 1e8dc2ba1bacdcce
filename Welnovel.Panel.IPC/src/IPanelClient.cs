/*
 * Callback contract the panel service calls on a connected client to report start, stop, channel
 * updates, recomposition and shutdown, and to pass text commands. Each callback is request-reply,
 * so the service waits for the client to return.
 */
using System;
using System.ServiceModel;

namespace Welnovel.Panel.IPC
{
    [ServiceContract(Name = "IPanelClient")]
    public interface IPanelClient
    {
        [OperationContract]
        void OnStart();
        [OperationContract]
        void OnStop();
        /// <summary>
        /// msdScanCount is a nullable Int32, so the service can send the channels without any scan
        /// count.
        /// </summary>
        [OperationContract]
        void OnStopEx(Welnovel.Panel.IPC.PanelChannel[] channels, Int32? msdScanCount);
        [OperationContract]
        void OnUpdate(Welnovel.Panel.IPC.PanelChannel[] channels, Int32? msdScanCount);
        [OperationContract]
        void OnRecompose();
        [OperationContract]
        void OnShutDown();
        [OperationContract]
        Boolean ProcessCommand(String command);
    }
}
