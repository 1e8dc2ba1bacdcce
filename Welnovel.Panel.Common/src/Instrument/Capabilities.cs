using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Periphery.Common;

namespace Welnovel.Panel.Common
{
    // Capabilities an instrument driver may offer besides IInstrument; callers test for them with
    // "as". Members are the ones the Panel calls.

    public interface IMultipleStartInstrument
    {
        /// <summary>
        /// One stage per start channel.
        /// </summary>
        InstrumentStage[] Stage { get; }
        event StageChangedEventHandler StageChanged;
        int StartChannelsCount { get; }
        void Start(int startChannel);
        void Stop(int startChannel);
        /// <summary>
        /// Without an argument, start channel 0 runs.
        /// </summary>
        ManualResetEvent[] RunMethod(int startChannel = 0);
    }

    public interface IMultipleStartSource
    {
        /// <summary>
        /// The handler's arguments identify which start channel started or stopped.
        /// </summary>
        event InstrumentMultiStartEventHandler Started;
        event InstrumentMultiStartEventHandler Stopped;
    }

    public interface IMultipleStopSource
    {
        TimeSpan[] Time { get; }
        double GetAnalysisTime(int channel);
        void SetAnalysisTime(int channel, double time);
        /// <summary>
        /// The source passes itself, so one handler can serve several instruments.
        /// </summary>
        event Action<IMultipleStopSource> StartChannelsCountChanged;
    }

    public interface IGcInstrument
    {
        void Cooling();
        void Ignition();
    }

    public interface IDiagnosticLogSupport
    {
        /// <summary>
        /// The Rx events carry received traffic and the Tx events carry sent traffic, as raw bytes
        /// or as text. Each passes the raising instrument first.
        /// </summary>
        event Action<IDiagnosticLogSupport, ArraySegment<byte>> DiagDataRx;
        event Action<IDiagnosticLogSupport, ArraySegment<byte>> DiagDataTx;
        event Action<IDiagnosticLogSupport, string> DiagDataTextRx;
        event Action<IDiagnosticLogSupport, string> DiagDataTextTx;
    }

    public interface IPeripherySupport
    {
        IPeripheryPluginProcessor<Param> PeripheryProcessor { get; set; }
        bool IsSequenceStarted { get; }
        bool CanStopSequenceWithoutStopAnalysis { get; }
        void ActivatePassivePeriphery(string pluginId);
        /// <summary>
        /// peripheryState is optional and null when not given.
        /// </summary>
        void StartSequence(IPeripheryPlugin plugin, string peripheryState = null);
        void StopSequence(int channel);
        event Action<IPeripherySupport, IPeripheryPlugin, bool> PeripheryLost;
        event Action<IPeripherySupport, IPeripheryPlugin, string> PeripheryConnected;
    }

    /// <summary>
    /// It has no members, so only whether a driver implements it matters.
    /// </summary>
    public interface IPeripherySupportS
    {
    }

    /// <summary>
    /// Periphery plugged into the instrument (an autosampler on the instrument's own bus).
    /// </summary>
    public interface IPeripheralSupport : IInstrument2
    {
        /// <summary>
        /// Only IInstrument2 drivers can offer this.
        /// </summary>
        void SendDataToPeripheral(Param param, byte[] data);
        event Action<IPeripheralSupport, Param, byte[]> PeripheralDataReceived;
        event Action<IPeripheralSupport, Param> PeripheralLost;
    }

    public interface IFirmwareUploadSupport
    {
        /// <summary>
        /// The first overload takes the firmware from the service, the second takes it as bytes.
        /// </summary>
        bool Upload(string targetDeviceId, int targetDeviceNumber, IFirmwareService service);
        bool Upload(string targetDeviceId, int targetDeviceNumber, byte[] firmware, IFirmwareService service);
        bool IsUploading { get; }
        double FirmwareProgress { get; }
        string[] FirmwareExtensions { get; }
        /// <summary>
        /// Raised to get a firmware service. Because it is a Func event, with several handlers only
        /// the last handler's result comes back.
        /// </summary>
        event Func<IFirmwareService> NeedFirmwareServices;
    }

    public interface IEnvironmentSupport
    {
        double EnvironmentTemperature { get; }
        double EnvironmentPressure { get; }
    }

    public interface IInstrumentSaveConfigSupport
    {
        void SaveConfigToInstrument();
    }

    public interface IInstrumentSaveModeSupport
    {
        /// <summary>
        /// File names are what SaveModeToInstrument, LoadModeFromInstrument and
        /// DeleteModeFromInstrument take.
        /// </summary>
        IEnumerable<string> StoredFiles { get; }
        void SaveModeToInstrument(string fileName);
        void LoadModeFromInstrument(string fileName);
        void DeleteModeFromInstrument(string fileName);
    }

    public interface IInstrumentAddDeviceSupport
    {
        IEnumerable<object> AvailableDevices { get; }
        void AddDevice(object device);
        /// <summary>
        /// A device is named by id plus number, as elsewhere in the Panel.
        /// </summary>
        bool CanRemoveDevice(string deviceId, int deviceNumber);
        void RemoveDevice(string deviceId, int deviceNumber);
    }

    public interface IRemoveConfigSupport
    {
        bool CanRemove { get; }
        void RemoveConfig();
    }

    /// <summary>
    /// Trial period of the instrument: it asks for a password, which the instrument checks.
    /// </summary>
    public interface ITrialSupport
    {
        /// <summary>
        /// The handler answers with SendPassword.
        /// </summary>
        event Action<ITrialSupport> PasswordRequired;
        event Action<ITrialSupport, TimeSpan> TrialPeriodExpired;
        void SendPassword(string password);
        void TrialProvokation();
    }

    public interface IProtectionSupport
    {
        bool IsProtectionActive { get; }
        void SetProtection(DateTime endDate);
        void RemoveProtection(byte[] code);
    }

    public interface IRebootSupport
    {
        void Reboot();
    }

    public interface IPowerSupport
    {
        void Sleep(TimeSpan sleepTime);
        void SwitchOff(bool lite);
    }

    public interface IEmergencyInfoSupport
    {
        EmergencyInfo GetEmergencyInfo();
    }

    public interface ICollectingDataSupport
    {
        void StopCollecting(int startChannel);
        event Action<ICollectingDataSupport, int> CollectingDataStarted;
    }

    public interface IStartUpBlowingSupport
    {
        bool IsBlowingExpected(int startChannel);
    }

    public interface IMsdSupport
    {
        IMsdProcessor MsdProcessor { get; }
        bool IsMsdPresent { get; }
        bool IsGCConnected { get; }
        string CheckMethod(string method);
        event Action<IMsdSupport> MsdConnected;
        event Action<IMsdSupport> MsdDisconnected;
    }

    public interface ILcSupport
    {
        bool IsLc { get; }
        void Purge();
        void StopPurge();
        void PurgeDetector();
        void StopPurgeDetector();
        void StandBy();
        void StartDiagnostics();
        void Stop();
        void StartSequence();
        void StopSequence();
    }

    public interface ITransferDataSupport
    {
        bool TransferData(Stream data);
        double TransferDataProgress { get; }
    }

    public interface IValveRotateSupport
    {
        IEnumerable<string> Valves { get; }
        void Rotate(int index);
    }

    public interface ISendParamSupport
    {
        void SendParam(Param param, Func<int> paramTypeGetter);
    }

    /// <summary>
    /// Start channels locked until the analysis passport is filled in.
    /// </summary>
    public interface IPassportPermition
    {
        /// <summary>
        /// Lock and Unlock act on one start channel at a time.
        /// </summary>
        void Lock(int startChannel);
        void Unlock(int startChannel);
    }

    public interface ISuperReadySupport
    {
        void SetSuperReady(int startChannel, int val);
    }

    public interface IStorageSupport
    {
        string GetData();
        void SetData(string data);
        event Action<IStorageSupport, string> DataChanged;
    }

    public interface IMalinaUpdater
    {
        bool IsMalinaExists { get; }
        void UpdateGcTouch();
        void UpdateMsdTouch();
        bool RebootTouch();
    }

    public interface IVolumeChaeter
    {
        void SetVolume(double volume);
    }

    public interface ISampleVolumeProvider
    {
        double GetSampleVolume();
    }

    public interface ITouchScreenUpdater
    {
        void UpdateTouchScreen();
    }
}
