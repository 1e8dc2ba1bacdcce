/*
 * Drives an autosampler over Modbus ASCII through a shared AutosamplerModel whose device parts are
 * each bound to an AddressSpace. Holding-register parts are written to the device when they
 * change, and input-register parts are only read. On connect it stops any running sequence, homes
 * all axes and starts a background thread that polls every space about every 10 ms while the
 * connection stays up. Part changes reach ParameterChanged, which re-announces the serialized C
 * property and raises OnExternalStart on every second injection-valve switch after StartAnalysis.
 * The C property carries the whole model as one Base64 string, and its setter loads only
 * host-writable parts under the same lock used by polling.
 */
using System.ComponentModel;
using System.Threading;

using Welnovel.Converter.Logger;
using Welnovel.VirtualChromatograph.Common.Attributes;
using Welnovel.VirtualChromatograph.Common.Helpers;
using Welnovel.VirtualChromatograph.Common.Interfaces;
using Welnovel.VirtualChromatograph.Welratra.Common;
using Welnovel.VirtualChromatograph.Welratra.ModBus;
using Welnovel.VirtualChromatograph.Welratra.Properties;

namespace Welnovel.VirtualChromatograph.Welratra.Autosampler
{
    public class Autosampler : ILcRemoteDevice,
                               ILcAutosamplerDevice,
                               ILcExtStartDevice,
                               ILcAnalysisTimeSubscriber,
                               ILcStandBySupport
    {
        public const string ID = "Welnovel.VirtualChromatograph.Welratra.Autosampler";
        public const string PeripheryId = "EvrelioAutosampler";

        /// <summary>
        /// Milliseconds slept between two polling passes in Update.
        /// </summary>
        private const int UpdateInterval = 10;
        private readonly AutosamplerCommands _commands;
        private readonly AutosamplerModel _autosamplerModel = new AutosamplerModel();
        private readonly ModBusAscii _modBus;
        private readonly AddressSpaces _spaces;
        private readonly ILcConnection _connection;
        /// <summary>
        /// Flattened view of every part plus this object, keyed by Id; its ParameterChanged event
        /// is what drives ParameterChanged below.
        /// </summary>
        private readonly FlatParams _parameters;

        /// <summary>
        /// Injection-valve switch count captured at StartAnalysis, used as the baseline for the
        /// parity check in ParameterChanged.
        /// </summary>
        private int _valveCount;

        public Autosampler(ModBusConnection connection, byte targetDeviceId)
        {
            // Connection events are subscribed before any Modbus objects exist, so Connected must
            // not run before the constructor finishes building _commands and _spaces.
            _connection = connection;
            _connection.Connected += Connected;
            _connection.Disconnected += Disconnected;
            _modBus = new ModBusAscii(connection, targetDeviceId);
            _commands = new AutosamplerCommands(_modBus);

            // Each part is paired with a register kind: Holding parts are written back to the
            // device when they change, while Input parts are only refreshed from it.
            _spaces = new AddressSpaces
                          {
                              new AddressSpace(_autosamplerModel.AnalysisProgram,
                                               _modBus,
                                               RegistersType.Holding),
                              new AddressSpace(_autosamplerModel.InstrumentInformation,
                                               _modBus,
                                               RegistersType.Holding),
                              new AddressSpace(_autosamplerModel.Positions,
                                               _modBus,
                                               RegistersType.Holding),
                              new AddressSpace(_autosamplerModel.Status,
                                               _modBus,
                                               RegistersType.Input),
                              new AddressSpace(_autosamplerModel.ProgramStatus,
                                               _modBus,
                                               RegistersType.Input),
                              new AddressSpace(_autosamplerModel.MotorPositions,
                                               _modBus,
                                               RegistersType.Input),
                              new AddressSpace(_autosamplerModel.ActiveAnalysisProgram,
                                               _modBus,
                                               RegistersType.Input),
                              new AddressSpace(_autosamplerModel.SystemSettings,
                                               _modBus,
                                               RegistersType.Holding),
                              new AddressSpace(_autosamplerModel.Syringe,
                                               _modBus,
                                               RegistersType.Holding),
                              new AddressSpace(_autosamplerModel.SampleSequence,
                                               _modBus,
                                               RegistersType.Holding)
                          };

            // Passing this exposes the C and PeripheryID parameters declared below alongside the
            // parts' own values.
            _parameters =
                new FlatParams(new object[]
                                 {
                                     AnalysisProgram,
                                     InstrumentInformation,
                                     Positions,
                                     Status,
                                     ProgramStatus,
                                     MotorPositions,
                                     ActiveAnalysisProgram,
                                     SystemSettings,
                                     Syringe,
                                     SampleSequence,
                                     this
                                 },
                               Id);
            _parameters.ParameterChanged += ParameterChanged;
        }

        #region Connection

        private void Disconnected(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// A fresh connection first stops any sequence that is still running and homes every axis,
        /// and only then starts polling, so the model is first read from a device in a known state.
        /// </summary>
        private void Connected(object sender, System.EventArgs e)
        {
            StopAndWait();
            _commands.InitializeAllAxisToHomePosition();
            // The thread is a background thread so it does not keep the process alive, and it
            // exits by itself once IsConnected turns false.
            new Thread(Update) { IsBackground = true }.Start();
        }

        #endregion

        #region Device parts

        public AutosamplerAnalysisProgram AnalysisProgram
        {
            get { return _autosamplerModel.AnalysisProgram; }
        }

        public AutosamplerInstrumentInformation InstrumentInformation
        {
            get { return _autosamplerModel.InstrumentInformation; }
        }

        public AutosamplerPositions Positions
        {
            get { return _autosamplerModel.Positions; }
        }

        public AutosamplerStatus Status
        {
            get { return _autosamplerModel.Status; }
        }

        public AutosamplerProgramStatus ProgramStatus
        {
            get { return _autosamplerModel.ProgramStatus; }
        }

        public AutosamplerMotorPositions MotorPositions
        {
            get { return _autosamplerModel.MotorPositions; }
        }

        public AutosamplerActiveAnalysisProgram ActiveAnalysisProgram
        {
            get { return _autosamplerModel.ActiveAnalysisProgram; }
        }

        public AutosamplerSystemSettings SystemSettings
        {
            get { return _autosamplerModel.SystemSettings; }
        }

        public AutosamplerSyringe Syringe
        {
            get { return _autosamplerModel.Syringe; }
        }

        public AutosamplerCommands Commands
        {
            get { return _commands; }
        }

        public AutosamplerSampleSequence SampleSequence
        {
            get { return _autosamplerModel.SampleSequence; }
        }

        #endregion

        #region Update/Parameter manipulation

        private void ParameterChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any change coming from a part means the serialized C value now differs, so listeners
            // are told C changed; changes whose sender is this object are not re-announced here.
            if (sender != this)
            {
                PropertyChanged.Raise(this, "C");
            }
            if (sender == Status &&
                e.PropertyName == nameof(AutosamplerStatus.TotalNumOfSwitchingCyclesForInjectionValve))
            {
                // Only even distances from the baseline fire the event: with _valveCount 10, a
                // count of 11 does nothing, 12 raises OnExternalStart, 13 does nothing and 14
                // raises it again.
                if ((Status.TotalNumOfSwitchingCyclesForInjectionValve - _valveCount) % 2 == 0)
                {
                    RaiseOnExternalStart();
                }
            }
        }

        /// <summary>
        /// Polling loop run on the thread started in Connected; each pass refreshes every address
        /// space from the device, so it is the only source of new Status and ProgramStatus values.
        /// </summary>
        private void Update()
        {
            while (_connection.IsConnected)
            {
                // The lock on this is shared with the C getter and setter, so a poll never
                // interleaves with serializing or loading the model.
                lock (this)
                {
                    _spaces.Update();
                }
                Thread.Sleep(UpdateInterval);
            }
        }

        #region ILcRemoteDevice implementation

        [IgnoreParameter]
        public string Id
        {
            get { return ID; }
        }

        public string Serial
        {
            get { return InstrumentInformation.Serial; }
        }

        public string Name
        {
            get { return Resources.Autosampler_Plugin_Name; }
        }

        [IgnoreParameter]
        public ILcConnection Connection
        {
            get { return _connection; }
        }

        [IgnoreParameter]
        public FlatParams Parameters
        {
            get { return _parameters; }
        }

        #endregion

        #region ILcDevice implementation

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #endregion

        #region Controlling device manipulation

        #region ILcControllingDevice

        public void StartAnalysis()
        {
            // Waits up to about 5 seconds for any earlier sequence to report Stopped, and carries
            // on after that even if it never does.
            WaitForIdle(5000);
            ClearVialError();
            // The baseline must be taken before the sequence starts, so the parity check counts
            // only valve switches made by this run.
            _valveCount = Status.TotalNumOfSwitchingCyclesForInjectionValve;
            Commands.StartSampleSequence();
            EventsLogger.Debug(this, Resources.Autosampler_StartAnalysis);
        }

        public void StopAnalysis()
        {
        }
        #endregion
        #endregion

        #region ILcAutosamplerDevice implementation

        public void RunMethod()
        {
            // Loading a method stops any running sequence, clears a pending vial error and homes
            // all axes, leaving the device idle and ready for StartAnalysis.
            StopAndWait();
            ClearVialError();
            Commands.InitializeAllAxisToHomePosition();
        }

        private void StopAndWait()
        {
            // The stop command is sent only while a sequence is running, so calling this on an
            // idle device does nothing.
            if (ProgramStatus.CurrentStateOfAnalysisSequence == AnalysisSequenceState.AnalysisSequenceRunning)
            {
                Commands.StopSampleSequence();
                WaitForIdle(5000);
            }
        }

        /// <summary>
        /// Polls at most timeout/interval times: 5000/100 gives 50 sleeps of 100 ms. It returns
        /// silently on timeout, and it sees state changes only through the Update thread refreshing
        /// ProgramStatus.
        /// </summary>
        private void WaitForIdle(int timeout, int interval = 100)
        {
            int count = 0;
            while (count++ < (timeout/interval) &&
                   ProgramStatus.CurrentStateOfAnalysisSequence != AnalysisSequenceState.AnalysisSequenceStopped)
            {
                Thread.Sleep(interval);
            }
        }

        private void ClearVialError()
        {
            // The current VialError value is passed back to the device as the flag to clear; a
            // value of zero or less sends nothing.
            if (Status.VialError > 0)
                Commands.ClearVialErrorFlag((ushort) Status.VialError);
        }

        #endregion

        #region ILcDevice interface

        [IgnoreParameter]
        public bool IsReady
        {
            // Readiness is reported as true unconditionally, without consulting any device state.
            get { return true; }
        }

        #endregion

        #region ILcExtStartDevice implementation

        public event System.EventHandler OnExternalStart;

        protected virtual void RaiseOnExternalStart()
        {
            // The null-conditional call makes raising the event a no-op when nothing is
            // subscribed.
            OnExternalStart?.Invoke(this, System.EventArgs.Empty);
        }

        #endregion

        #region ILcAnalysisTimeSubscriber implementation

        void ILcAnalysisTimeSubscriber.SetAnalysisTime(double value)
        {
            // The analysis time is narrowed from double to float when it is stored in the analysis
            // program.
            _autosamplerModel.AnalysisProgram.AnalysisTime = (float) value;
        }

        #endregion

        #region ILcStandBySupport implementation

        public void StandBy()
        {
        }

        #endregion

        #region ILcCancellable implementation

        public void Stop()
        {
            // Cancelling stops any running sequence, waits for it to stop, and then homes all
            // axes.
            StopAndWait();
            Commands.InitializeAllAxisToHomePosition();
        }

        #endregion

        #region Evrelio parameters

        [MeasuredParameter(Alias = "PeripheryID")]
        public string PeripheryID => PeripheryId;

        /// <summary>
        /// Whole-model snapshot as a Base64 string, read and written under the polling lock.
        /// </summary>
        [ModeParameter(Alias = "C")]
        public string C
        {
            get
            {
                lock (this)
                {
                    return _autosamplerModel.Serialize();
                }
            }
            set
            {
                lock (this)
                {
                    try
                    {
                        _parameters.ParameterChanged -= ParameterChanged;
                        // Parts the device reports (motor positions, status, active program,
                        // program status, instrument information) are excluded from loading, so an
                        // incoming method cannot overwrite live device state; their bytes are
                        // still consumed to keep later parts aligned.
                        _autosamplerModel.Deserialize(value,
                                                      part => part != MotorPositions &&
                                                              part != Status &&
                                                              part != ActiveAnalysisProgram &&
                                                              part != ProgramStatus &&
                                                              part != InstrumentInformation);
                        PropertyChanged.Raise(this, "C");
                        EventsLogger.Debug(this, Resources.Autosampler_MethodReceived);
                    }
                    finally
                    {
                        _parameters.ParameterChanged += ParameterChanged;
                    }
                }
            }
        }

        #endregion
    }
}
