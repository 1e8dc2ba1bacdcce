using System;
using System.Collections.Generic;
using System.Threading;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.Plugin.Common;

namespace Welnovel.Panel.Common
{
    /// <summary>
    /// The mass spectrometer link of an instrument (made by an IMsdProcessorPlugin).
    /// </summary>
    public interface IMsdProcessor : IDisposable
    {
        void Connect(string address, int port);
        void Disconnect();
        bool IsConnected { get; }
        string ConnectionAddress { get; }
        /// <summary>
        /// Connected and Disconnected pair with Connect and Disconnect, and IsConnected reflects
        /// the latest of them.
        /// </summary>
        event EventHandler Connected;
        event EventHandler Disconnected;
        event EventHandler ExternalStart;
        event Action<ArraySegment<byte>> DiagnosticsUpdated;

        string Mode { get; set; }
        string CheckMode();
        string CheckMode(string mode, double analysisTime);
        string IsMethodCorrect { get; }
        string GetModeText();
        string RunMethod(bool isChromatographPresent);
        /// <summary>
        /// A ManualResetEvent stays signaled until reset, so a wait that begins after the transfer
        /// returns at once.
        /// </summary>
        ManualResetEvent MethodTransferred { get; }
        bool IsMethodTransferedAtLeastOnce { get; }
        void ResetModeControl();
        /// <summary>
        /// Typed as object, so callers cast to the type they expect.
        /// </summary>
        object MsdModeControl { get; }
        object MsdModeControlView { get; }
        void FillSettings();

        void Start(bool isGcConnected);
        void Stop();
        void StopMsd();
        void FinishSave();
        InstrumentStage InstrumentStage { get; }
        double SessionTime { get; set; }
        double MsdSessionTime { get; }
        bool IsSessionTimeSame { get; }
        bool IsDirectInput { get; }
        string MsdFileName { get; }
        int MsdScanCount { get; }

        void StartVacuumInterLock();
        bool IsVacuumInterlockStarted { get; }
        string Version { get; }
        string Serial { get; }
        object Msd { get; }
        IMsdCounters Counters { get; }
        void UpdateCounters();
    }

    public interface IMsdProcessorPlugin : IPluginMetadata
    {
        /// <summary>
        /// Gives a processor for the given instrument, which the processor then owns as its link.
        /// </summary>
        IMsdProcessor GetProcessor(IInstrument instrument);
    }

    /// <summary>
    /// Maintenance counters kept by the mass spectrometer.
    /// </summary>
    public interface IMsdCounters
    {
        IMsdCounter TurboPumpBearingUse { get; }
        IMsdCounter TurboPumpOilCartridgeUse { get; }
        IMsdCounter ForelinePumpOilUse { get; }
        IMsdCounter ForelinePumpOilAge { get; }
        IMsdCounter VacuumFluidOfDiffusionPumpAge { get; }
        IMsdCounter OilFreeForelinePumpAge { get; }
        IEnumerable<IMsdCounter> Counters { get; }
    }

    /// <summary>
    /// Implements INotifyPropertyChanged so views can bind to a counter.
    /// </summary>
    public interface IMsdCounter : System.ComponentModel.INotifyPropertyChanged
    {
        string Id { get; }
        string Name { get; }
        string Action { get; }
        TimeSpan Value { get; }
        /// <summary>
        /// The limit a counter starts with before any user setting.
        /// </summary>
        TimeSpan DefaultMax { get; }
        IMsdCounterUnit Unit { get; }
        void Reset();
    }

    public interface IMsdCounterUnit
    {
        string Name { get; }
        /// <summary>
        /// Turns a TimeSpan counter value into a whole number in this unit.
        /// </summary>
        int Convert(TimeSpan source);
    }
}
