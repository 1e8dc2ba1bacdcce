/*
 * Defines the WCF service contract a panel exposes to clients: queries for state, mode, channels,
 * scheduler and passport data, plus commands that start, stop and drive it. Because
 * CallbackContract is IPanelClient, the binding must be duplex, and each client supplies an
 * IPanelClient implementation the service can call back on. No operation is marked IsOneWay, so
 * every call is request-reply and the caller waits until the service answers or faults.
 */
using System;
using System.ServiceModel;

namespace Welnovel.Panel.IPC
{
    [ServiceContract(CallbackContract = typeof(IPanelClient))]
    public interface IPanel
    {
        /// <summary>
        /// Operation names default to method names, so renaming any method here changes the wire
        /// contract for clients built against the old names.
        /// </summary>
        [OperationContract]
        Int32 GetVersion();

        [OperationContract]
        Welnovel.Panel.IPC.PanelState GetState();
        [OperationContract]
        string GetModeText();
        [OperationContract]
        string GetModeXml();
        /// <summary>
        /// modeType is a ModeType flags value, so one call can name several parts, such as Config |
        /// Expert, or All.
        /// </summary>
        [OperationContract]
        void SetModeXml(string mode, Welnovel.Panel.IPC.ModeType modeType);
        [OperationContract]
        void Show();
        [OperationContract]
        void Start(Boolean force);
        [OperationContract]
        void Stop();
        /// <summary>
        /// Stop takes no argument, while StopEx adds the same force flag that Start takes.
        /// </summary>
        [OperationContract]
        void StopEx(Boolean force);
        [OperationContract]
        Welnovel.Panel.IPC.PanelEnvironment GetEnvironment();
        [OperationContract]
        Welnovel.Panel.IPC.PanelChannel[] GetChannels();
        [OperationContract]
        string GetMsdFileName();
        [OperationContract]
        Int32 GetMsdScanCount();
        [OperationContract]
        string GetProfileName();
        [OperationContract]
        bool GetIsMsdExists();
        [OperationContract]
        double GetAnalysisTme();
        [OperationContract]
        double GetDuration();
        [OperationContract]
        bool GetIsAnalysis();
        [OperationContract]
        bool GetIsSchedulerActive();
        [OperationContract]
        string GetSchedulerFileName();
        [OperationContract]
        void Register();
        [OperationContract]
        PassportInfo GetPassportInfo();
        [OperationContract]
        void SetCurrentChromatogram(string chromatogramFileName);
        [OperationContract]
        int GetProcessId();
        [OperationContract]
        bool ProcessCommandEx(int command, int commandParameter);
        [OperationContract]
        string GetData(string query);
        /// <summary>
        /// Returns System.Version, a serializable type, alongside the plain Int32 from GetVersion.
        /// </summary>
        [OperationContract]
        Version GetPanelVersion();
        [OperationContract]
        void StartScheduler();
        [OperationContract]
        void StopScheduler(string explanation);
        [OperationContract]
        void PauseScheduler();
        [OperationContract]
        ChromatographEmergencyInfo GetEmergencyInfo();
        [OperationContract]
        ushort GetSchedulerStatus();
        [OperationContract]
        bool FillPassportInfo(Welnovel.Panel.IPC.PassportInfo passportInfo);
    }
}
