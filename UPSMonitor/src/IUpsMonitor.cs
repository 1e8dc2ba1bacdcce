using System.ServiceModel;

namespace UPSMonitor
{
    /// <summary>
    /// The service Browser's start page calls (its UpsMonitorClient) to show or hide the main window. Contract name
    /// and namespace are the defaults, as on the client's side.
    /// </summary>
    [ServiceContract]
    public interface IUpsMonitor
    {
        [OperationContract]
        void ShowMainWindow();

        [OperationContract]
        void HideMainWindow();
    }
}
