/*
 * Drives one instrument over a TypedConnection and turns its frames into observable state and
 * commands. The constructor wires connection events: scan frames feed a ScanBuilder, diagnostic
 * frames update alerts, stage and pump data, and alarm, direct input and identify frames replace
 * their properties. Status supplies a heartbeat and a roughly one-second Duration tick, which
 * OnStatusChanged uses to acknowledge data while running and to reconnect when pulses stop. The
 * send methods lock the ScanBuilder, reset it and rely on its ScanBuilded event, while long
 * procedures run as a Conversation, of which only one is kept at a time.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Welnovel.Msd.Communication.Connections;
using Welnovel.Msd.Communication.Conversations;
using Welnovel.Msd.Communication.Frames;
using Welnovel.Msd.Communication.Helpers;
using Welnovel.Msd.Communication.Scanning;
using Welnovel.Msd.Communication.Web;
using Welnovel.Logger;

namespace Welnovel.Msd.Communication
{
    public partial class Msd : NotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Created in the field initializer so the constructor can hand _status.Pulsate to the
        /// connection; each pulse resets the missed-tick count behind IsHealthy and IsAlive.
        /// </summary>
        private readonly Status _status = new Status();
        readonly ILogWriter _log;
        internal ILogWriter Log
        {
            get { return _log; }
        }

        readonly TypedConnection _connection;
        public TypedConnection Connection
        {
            get { return _connection; }
        }
        ConnectionInfo _connectionInfo;
        /// <summary>
        /// Set only around the reconnect in OnStatusChanged, so a Duration tick arriving during
        /// Connect does not start another one on this instance.
        /// </summary>
        bool _isConnecting;
        public ConnectionInfo ConnectionInfo
        {
            get { return _connectionInfo; }
        }

        public Status Status
        {
            get { return _status; }
        }

        /// <summary>
        /// Reacts to this instance's own Status: stage and health changes are logged, and Duration,
        /// raised by the status timer about once a second and on each stage change, serves as the
        /// periodic tick for acknowledging data or reconnecting.
        /// </summary>
        void OnStatusChanged(object sender, PropertyChangedEventArgs args)
        {
            if (sender == Status)
            {
                switch (args.PropertyName)
                {
                    case Status.StageProp:
                        if (DirectInput != null && Status.Stage == Stage.Running)
                            Connection.SendDirectInput(null, true);
                        Log.Info("STAGE: {0}", Status.Stage);
                        break;
                    case Status.IsHealthyProp:
                        Log.Warn("IS HEALTHY: {0}", Status.IsHealthy);
                        break;
                    case Status.IsAliveProp:
                        Log.Warn("IS ALIVE: {0}", Status.IsAlive);
                        break;
                    case Status.DurationProp:
                        if (Status.IsHealthy)
                        {
                            // Duration.Seconds is the seconds part (0 to 59), so while healthy and
                            // Running the last analysed frame counter is acknowledged on ticks
                            // where that part is 0, 10, 20, 30, 40 or 50.
                            if (Status.Stage == Stage.Running && Status.Duration.Seconds%10 == 0)
                                if (_scanBuilder.AnalyseFrameCounter != 0) // ignore first
                                    Connection.AckElectData(_scanBuilder.AnalyseFrameCounter);
                        }
                        else if (!_isConnecting && Status.IsAlive && Status.Stage != Stage.Unknown)
                            try
                            {
                                // A reconnect is tried only while unhealthy (5 or more missed
                                // ticks) but still alive (under 20) and with a known stage; once
                                // IsAlive turns false no further reconnect starts from here.
                                _isConnecting = true;
                                try
                                {
                                    Connection.Connect(_connectionInfo);
                                    // After reconnecting mid-run, electrometer data is requested
                                    // again with the last analysed frame counter.
                                    if (Status.Stage == Stage.Running)
                                        Connection.RequeryElectData(_scanBuilder.AnalyseFrameCounter, false);
                                }
                                finally
                                {
                                    _isConnecting = false;
                                }
                            }
                            catch (Exception exception)
                            {
                                // A failed Connect is only logged; the next Duration tick retries
                                // while the same conditions hold.
                                Log.Error(exception);
                            }
                        break;
                }
            }
        }


        Alerts _alerts;
        public Alerts Alerts
        {
            get { return _alerts; }
            private set
            {
                SetProperty(ref _alerts, value, nameof(Alerts));
            }
        }

        DiagnosticReadable _diagnostic;
        public DiagnosticReadable Diagnostic
        {
            get { return _diagnostic; }
            private set
            {
                _diagnostic = value;
                RaisePropertyChanged(nameof(Diagnostic));
            }
        }
        /// <summary>
        /// Handles each diagnostic frame: stores it, advances the stage on remote start or
        /// readiness, updates the counters behind the latched alerts, and tracks controller
        /// operating time and turbo pump data.
        /// </summary>
        void OnDiagnosticReaded(DiagnosticReadable diagnostic)
        {
            Diagnostic = diagnostic;
            // A remote start while preparing or waiting moves straight to Running and returns, so
            // nothing else in this method is updated for that frame.
            if (diagnostic.DigitalInOuts.HasFlag(DigitalState.RemStart)
                && (Status.Stage == Stage.PreparingForRun || Status.Stage == Stage.WaitingForRun))
            {
                Status.Stage = Stage.Running;
                return;
            }
            var counters = diagnostic.Counters;
            var voltages = diagnostic.Voltages;
            var cfg = AppConfig;
            // Counts consecutive frames whose multiplier voltage times current feedback exceeds
            // 800000 in magnitude while multiplier control is on, capped at 99; one frame below
            // resets it to 0. With readings of 900000, 900000, 900000 the count goes 1, 2, 3 and
            // the alert is set on the third frame.
            _multiplierOverheatingCount = Math.Abs(voltages.MultVFb * voltages.MultCFb) > 800000
                && cfg != null && cfg.IsMultiplierControl
                        ? Math.Min(_multiplierOverheatingCount + 1, 99)
                        : 0;
            // Same scheme for dynode current feedback above 2.0 with dynode control on; here the
            // alert needs two consecutive frames (count above 1).
            _dynodeOvercurrentCount = voltages.DynodeCRb > 2.0 && cfg != null && cfg.IsDynodeControl
                        ? Math.Min(_dynodeOvercurrentCount + 1, 99)
                        : 0;
            // The warming alerts are recomputed on every frame, while the overheating and
            // overcurrent alerts, once set, stay set through the HasFlag term until ClearAlerts
            // removes them. GeneratorWarming is not set while the generator time reads 0.
            Alerts = Alerts
                .Set(Alerts.ElectronicsWarming, counters.ControllerOperatingTime < 600)
                .Set(Alerts.GeneratorWarming, counters.GeneratorOperatingTime < 300 && counters.GeneratorOperatingTime != 0)
                .Set(Alerts.MultiplierOverheating, Alerts.HasFlag(Alerts.MultiplierOverheating) || _multiplierOverheatingCount > 2)
                .Set(Alerts.DynodeOvercurrent, Alerts.HasFlag(Alerts.DynodeOvercurrent) || _dynodeOvercurrentCount > 1)
                ;
            // These errors are logged again on every frame while the alert stays latched.
            if (Alerts.HasFlag(Alerts.MultiplierOverheating))
                Log.Error("Multiplier overheating");
            if (Alerts.HasFlag(Alerts.DynodeOvercurrent))
                Log.Error("Dynode overcurrent");

            // A controller operating time lower than on the previous frame is logged, and if the
            // new value is under 60 the initialize conversation is started again.
            // _operatingSeconds starts at 0, so the first frame never takes this path.
            if (_operatingSeconds > counters.ControllerOperatingTime)
            {
                Log.Warn("Controller operating time: {0} -> {1}", _operatingSeconds, counters.ControllerOperatingTime);
                if (counters.ControllerOperatingTime < 60)
                    Initialize();
            }
            _operatingSeconds = counters.ControllerOperatingTime;
            // The pump query runs on a thread-pool task, off the thread that delivers the frame.
            if (!TurboMolecularPump.IsQueried && diagnostic.Vacuum.Config.HasFlag(DiagnosticReadableVacuumConfig.TurboPresent))
            {
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    TurboMolecularPump.Query(diagnostic);
                });
            }
            // For example MotorSpeed 45000 with MaxRpm 90000 gives 50; until MaxRpm is positive
            // the value is NaN.
            TurboMolecularPump.RotationPercent = TurboMolecularPump.MaxRpm > 0
                                                     ? 100.0*diagnostic.Tmp.MotorSpeed/TurboMolecularPump.MaxRpm
                                                     : double.NaN;
            bool isShortDigitalInput = false;
            if (DirectInput != null && DirectInput.State != null && DirectInput.State.Error == DirectInputError.ShortCircuit)
                isShortDigitalInput = true;
            // PreparingForRun becomes WaitingForRun only when the unit reports MsReadyOut, no
            // alert of any kind (warming ones included) and no alarm is set, and direct input
            // reports no short circuit.
            if (diagnostic.DigitalInOuts.HasFlag(DigitalState.MsReadyOut) &&
                Alerts == Alerts.None
                && Alarms == AlarmsState.None
                && !isShortDigitalInput
                && Status.Stage == Stage.PreparingForRun)
                Status.Stage = Stage.WaitingForRun;

            // Every frame with turbo pump, soft start and pump ready records the current local
            // time in AppConfig.PumpGentleRunUp.
            if (Flag.IsSetAll(diagnostic.Vacuum.Config, DiagnosticReadableVacuumConfig.TurboPresent | DiagnosticReadableVacuumConfig.SoftStart)
                && diagnostic.Vacuum.State.HasFlag(DiagnosticReadableVacuumState.PumpRdy) 
                && AppConfig != null)
                AppConfig.PumpGentleRunUp = DateTime.Now;
        }

        /// <summary>
        /// Controller operating time from the previous diagnostic frame.
        /// </summary>
        int _operatingSeconds;
        /// <summary>
        /// Consecutive-frame counters for the two latched alerts, each kept between 0 and 99.
        /// </summary>
        int _multiplierOverheatingCount;
        int _dynodeOvercurrentCount;

        AlarmsState _alarms;
        public AlarmsState Alarms
        {
            get { return _alarms; }
            private set
            {
                SetProperty(ref _alarms, value, nameof(Alarms));
            }
        }

        DirectInputReadable _directInput;
        public DirectInputReadable DirectInput
        {
            get { return _directInput; }
            private set
            {
                _directInput = value;
                RaisePropertyChanged(nameof(DirectInput));
            }
        }


        readonly ScanBuilder _scanBuilder;
        /// <summary>
        /// The config lives in the scan builder, so replacing it here also changes what the builder
        /// works with; SendMethodAndScan briefly sets it to null to disable filtration. Each change
        /// is logged in full.
        /// </summary>
        public MsdAppConfig AppConfig
        {
            get { return _scanBuilder.MsdAppConfig; }
            private set
            {
                _scanBuilder.MsdAppConfig = value;
                RaisePropertyChanged(nameof(AppConfig));
                Log.Info("CONFIG:" + Environment.NewLine + value);
            }
        }
        bool _isScanning;
        public event Action<ScanBuilded> ScanBuilded
        {
            add { _scanBuilder.ScanBuilded += value; }
            remove { _scanBuilder.ScanBuilded -= value; }
        }

        /// <summary>
        /// A non-null scan marks a run in progress, and only the first one after a reset sets
        /// _isScanning and moves the stage to Running. A null scan ends the run, resets the builder
        /// and returns to WaitingForRun. The stage is set on a thread-pool task, so Status handlers
        /// do not run inside the builder's event.
        /// </summary>
        void OnScanBuilded(ScanBuilded scan)
        {
            if (scan != null)
            {
                if (_isScanning)
                    return;
                _isScanning = true;
                Log.Debug("<<< First scan received");
                Task.Factory.StartNew(() => Status.Stage = Stage.Running);
            }
            else
            {
                _scanBuilder.Reset(null);
                _isScanning = false;
                Log.Debug("<<< Last empty scan received");
                Task.Factory.StartNew(() => Status.Stage = Stage.WaitingForRun);
            }
        }

        IDisposable _conversation;
        internal IDisposable Conversation
        {
            get { return _conversation; }
            // The previous conversation is disposed whenever a new one or null is stored. In
            // Initialize and the other starters Begin runs before this setter, so the new
            // conversation is created while the old one is still active.
            private set
            {
                var conversation = _conversation;
                if (conversation != null)
                    conversation.Dispose();
                _conversation = value;
            }
        }

        TuneStorage _tunes;
        public TuneStorage Tunes
        {
            // Lazily builds the tune store for the identified serial. It is cached only when the
            // serial is known and non-empty; otherwise every read returns a new uncached store. A
            // cached store with no tunes is seeded once, from the tune in flash or else the last
            // tune in legacy storage.
            get
            {
                if (_tunes != null)
                    return _tunes;
                var serialId = Connection.Identify?.SerialId;
                var tunes = new TuneStorage(serialId, Log);
                if (!string.IsNullOrEmpty(serialId))
                {
                    _tunes = tunes;
                    if (!tunes.TuneInfos.Any())
                    {
                        var flashTune = Flash.Tune ?? Legacy.MSDTuneSettingsStorage.GetLastTune(serialId, Log);
                        if (flashTune != null)
                        {
                            tunes.Save(flashTune, false);
                            return tunes;
                        }
                        Log.Warn("Tune is not loaded");
                    }
                }
                return tunes;
            }
        }

        readonly TurboMolecularPump _turboMolecularPump;
        public TurboMolecularPump TurboMolecularPump
        {
            get { return _turboMolecularPump; }
        }

        readonly Flash _flash;
        public Flash Flash
        {
            get { return _flash; }
        }

        readonly IEvent _webEvent;
        public IEvent WebEvent
        {
            get { return _webEvent; }
        }

        /// <summary>
        /// With the default argument all currently reported alarms are cleared; when nothing is
        /// set, true is returned without contacting the unit. On success the local Alarms becomes
        /// None even if only some bits were requested.
        /// </summary>
        public bool ClearAlarms(AlarmsState clear = AlarmsState.None)
        {
            if (clear == AlarmsState.None)
                clear = Alarms;
            if (clear == AlarmsState.None)
                return true;
            var result = Connection.ClearAlarms(clear);
            if (result)
                Alarms = AlarmsState.None;
            return result;
        }

        public void ClearAlerts(Alerts clear = Alerts.None)
        {
            // Only MultiplierOverheating and DynodeOvercurrent can be cleared; other flags in the
            // argument are masked away, so ClearAlerts(Alerts.ElectronicsWarming) changes nothing.
            // The default clears both.
            clear = clear == Alerts.None
                ? Alerts.MultiplierOverheating | Alerts.DynodeOvercurrent
                : clear & (Alerts.MultiplierOverheating | Alerts.DynodeOvercurrent);
            Alerts &= ~clear;
        }

        /// <summary>
        /// Measures electrometer ADC noise under the same builder lock as the other send methods:
        /// any run is stopped, filament, multiplier and dynode are switched off when on or unknown,
        /// then the noise frame is sent. The result counts only if a scan reached the subscriber by
        /// the time SendMethod returned, since adcNoise is read right after.
        /// </summary>
        public bool SendMethodAndCalcNoise(out int noise)
        {
            lock (_scanBuilder)
            {
                noise = 0;
                if (Status.Stage == Stage.PreparingForRun || Status.Stage == Stage.WaitingForRun || Status.Stage == Stage.Running)
                    Connection.StopAnalysis(true);
                if (Diagnostic == null || Diagnostic.DigitalInOuts.IsSetAny(DigitalState.FilOn | DigitalState.MultEn | DigitalState.DynOn))
                {
                    if (!Connection.SetDigital((DigitalState)0, DigitalState.FilOn | DigitalState.MultEn | DigitalState.DynOn))
                        return false;
                }
                // Минимальная задержка, чтобы ацп прогрелся
                Thread.Sleep(100);

                int? adcNoise = null;
                _scanBuilder.Reset(null);
                _scanBuilder.Subscribe(
                    scan => adcNoise = MethodFrameComposer.CalcAdcNoise(scan));

                var result = Connection.SendMethod(MethodFrameComposer.NoiseScanFrame) && adcNoise != null;
                if (result)
                    noise = adcNoise.Value;
                else
                    Log.Error("Unable to determine ADC noise of electrometer");
                return result;
            }
        }


        /// <summary>
        /// A given tune is written into every scan of the caller's method, with negative ions when
        /// its polarity is below 0, and onAdjustMethod may change the frame before sending. With a
        /// callback, success also needs at least one scan delivered before SendMethod returns;
        /// without one isInvoked starts true. Any exception is logged and gives false.
        /// </summary>
        public bool SendMethodAndScan(Method method,
            Tune tune = null,
            int noise = 0,
            Action<MethodWritable> onAdjustMethod = null,
            Action<ScanBuilded> onScanBuilded = null,
            int millisecondsTimeout = 0,
            bool disableFiltration = false)
        {
            bool isInvoked;
            lock (_scanBuilder)
                try
                {
                    if (tune != null)
                    {
                        foreach (var s in method.Segments)
                        {
                            foreach (var scan in s.Scans)
                            {
                                scan.Tune = tune;
                                scan.IsNegativeIons = tune.IonizationPolarity < 0;
                            }
                        }
                    }
                    var methodFrame = MethodFrameComposer.CreateFrame(method, false, noise, Connection.Identify);
                    if (onAdjustMethod != null)
                        onAdjustMethod(methodFrame);

                    isInvoked = onScanBuilded == null;
                    _scanBuilder.Reset(method);
                    _scanBuilder.Subscribe(
                        scan =>
                        {
                            if (onScanBuilded != null)
                                onScanBuilded(scan);
                            isInvoked = true;
                        });
                    // The builder's config is restored in finally, so disabling filtration affects
                    // only this call, even when SendMethod throws.
                    var cfg = _scanBuilder.MsdAppConfig;
                    try
                    {
                        if (disableFiltration)
                            _scanBuilder.MsdAppConfig = null;
                        return Connection.SendMethod(methodFrame, millisecondsTimeout: millisecondsTimeout)
                               && isInvoked;
                    }
                    finally
                    {
                        _scanBuilder.MsdAppConfig = cfg;
                    }
                }
                catch (Exception exception)
                {
                    Log.Error(exception);
                    return false;
                }
        }

        /// <summary>
        /// Sends an analysis method; its scans (and a null one at its end) come through
        /// ScanBuilded, which the builder raises for analyses only. Scans without a tune get
        /// the one their key names, or the last tune of their ionization. With waitStart the unit
        /// waits for the start (remote input or StartAnalysis) and the stage becomes
        /// PreparingForRun; otherwise it starts at once.
        /// </summary>
        public bool SendMethod(Method method, bool waitStart = true)
        {
            lock (_scanBuilder)
                try
                {
                    var tunes = Tunes;
                    foreach (var segment in method.Segments)
                        foreach (var scan in segment.Scans)
                            if (scan.Tune == null)
                            {
                                // A scan without its own key takes the last-tune key for the
                                // method's ionization (chemical when ChemicalIonization is set)
                                // and the scan's polarity.
                                var key = string.IsNullOrEmpty(scan.TuneKey)
                                    ? LastTune.GetKey(method.ChemicalIonization != null, scan.IsNegativeIons)
                                    : scan.TuneKey;
                                scan.Tune = tunes[key, true];
                                // A missing tune stops before anything is sent, but scans handled
                                // earlier keep the tune already assigned to them.
                                if (scan.Tune == null)
                                {
                                    Log.Error("Tune is not loaded: {0}", key);
                                    return false;
                                }
                            }
                    var methodFrame = MethodFrameComposer.CreateFrame(method, waitStart, 0, Connection.Identify);
                    // The builder is reset for the new method before the frame is sent, so scans
                    // of this run start from a clean state.
                    _scanBuilder.Reset(method, true);
                    if (!Connection.SendMethod(methodFrame, false))
                        return false;
                    if (waitStart)
                        Status.Stage = Stage.PreparingForRun;
                    return true;
                }
                catch (Exception exception)
                {
                    Log.Error(exception);
                    return false;
                }
        }

        /// <summary>
        /// The direct input program is cleared with an empty isotherm list first, when direct input
        /// has been reported. Both calls are made even if the first fails, since &amp;= does not
        /// short-circuit, and the result is true only if both succeed.
        /// </summary>
        public bool StopMethod(bool isStrict = true)
        {
            var result = true;
            if (DirectInput != null)
                result &= Connection.SendDirectInput(new DirectInputIsotherm[0], false);
            result &= Connection.StopAnalysis(isStrict);
            return result;
        }

        /// <summary>
        /// For scans without a tune key, compares the RF detector temperature stored in the last
        /// tune with the current DetTemp, and a difference of at least rfDetectorTemperatureDelta
        /// gives false. A stored temperature of zero skips the check. Before the first diagnostic
        /// frame, or after a logged exception, the result is true. Example: stored 45.0, DetTemp
        /// 46.5, delta 1.0 gives 1.5, not below 1.0, so false.
        /// </summary>
        public bool CheckMethod(Method method, double rfDetectorTemperatureDelta)
        {
            var diagnostic = Diagnostic;
            if (diagnostic != null)
                try
                {
                    var tuneStore = Tunes;
                    foreach (var mSegment in method.Segments)
                        foreach (var mScan in mSegment.Scans)
                            if (string.IsNullOrEmpty(mScan.TuneKey))
                            {
                                var lastTune = tuneStore[LastTune.GetKey(method.ChemicalIonization != null, mScan.IsNegativeIons), true];
                                var detectorTemperature = lastTune.RfDetectorTemperature;
                                if (!detectorTemperature.IsZero() && !(Math.Abs(detectorTemperature - diagnostic.Temperatures.DetTemp) < rfDetectorTemperatureDelta))
                                {
                                    _tunes = null; // сбросить, чтобы перечитать в случае перенастройки
                                    return false;
                                }
                            }
                }
                catch (Exception exception)
                {
                    Log.Error(exception);
                }
            return true;
        }

        public void Initialize()
        {
            Conversation = InitializeConversation.Begin(this);
        }

        /// <summary>
        /// Shutdown and VacuumInterlock reset the builder first, dropping any scan in progress,
        /// then start their conversation.
        /// </summary>
        public void Shutdown()
        {
            _scanBuilder.Reset(null);
            Conversation = ShutdownConversation.Begin(this);
        }

        public void VacuumInterlock()
        {
            _scanBuilder.Reset(null);
            Conversation = VacuumInterlockConversation.Begin(this);
        }

        /// <summary>
        /// Power to filament, multiplier and dynode is cut first, even when the method then returns
        /// false for lack of a diagnostic frame. Unless all valves are to close, the current valve
        /// set is kept with both calibration gas valves closed. The single &amp; keeps the valve
        /// call from being skipped.
        /// </summary>
        public bool SaveCathodeAndGas(bool closeAllValves = false)
        {
            var powerOff = Connection.SetDigital((DigitalState)0, DigitalState.FilOn | DigitalState.MultEn | DigitalState.DynOn);
            var valves = (VacuumValves)0;
            if (!closeAllValves)
            {
                var diagnostic = Diagnostic;
                if (diagnostic == null)
                    return false;
                valves = diagnostic.Vacuum.Valves.Set(VacuumValves.CalGas1 | VacuumValves.CalGas2, false);
            }
            return Connection.OpenValves(valves) & powerOff;
        }

        /// <summary>
        /// Evaluated once per process when the type is initialized.
        /// </summary>
        public static readonly bool IsElectronicsOld = !CommandLineParser.HasKey("new_electronics");

        #region reconnect

        /// <summary>
        /// Returns this unchanged when the unit is not identified yet. Otherwise this instance is
        /// disposed and a new, uninitialized one is connected, and it is returned if it reports the
        /// same serial. A different serial leads to a one-second discovery for the old serial,
        /// returning an instance connected to it, or null if none was found; null is also returned
        /// when the new connection is not identified.
        /// </summary>
        public Msd Reconnect(ConnectionInfo info = null)
        {
            var identify = Connection.Identify;
            if (identify == null || !identify.IsUpdated)
                return this;

            Dispose();
            var msd = new Msd(info ?? ConnectionInfo, Log, false);
            var identify2 = msd.Connection.Identify;
            if (identify2 == null || !identify2.IsUpdated)
            {
                msd.Dispose();
                return null;
            }
            if (identify.SerialId == identify2.SerialId)
                return msd;

            msd.Dispose();
            msd = null;
            Discovery.Run(1000, log: Log, onDiscoveryInfo: discoveryInfo =>
            {
                if (discoveryInfo.Id == identify.SerialId)
                    msd = new Msd(new ConnectionInfo(discoveryInfo), Log, false);
            });
            return msd;
        }

        #endregion

        /// <summary>
        /// Stops the running conversation, the status timer and the connection; it is also called
        /// on a partly built instance when the constructor fails.
        /// </summary>
        public void Dispose()
        {
            Conversation = null;
            // The OnScanBuilded handler is removed only when the builder exists, since a
            // constructor failure can happen before it is built.
            if (_scanBuilder != null)
                ScanBuilded -= OnScanBuilded;
            // Status is unsubscribed before it is disposed, so its final Unknown, unhealthy and
            // not-alive values do not reach OnStatusChanged.
            Status.PropertyChanged -= OnStatusChanged;
            ((IDisposable)Status).Dispose();
            if (_connection != null)
                _connection.Dispose();
        }

        #region production

        
        /// <summary>
        /// The connection gets Status.Pulsate, and all frame handlers and the scan builder are set
        /// up before Connect; the scan handler reads _scanBuilder only when a scan arrives. After
        /// Connect the thread sleeps 150 ms before the optional Initialize. Any failure is logged,
        /// the partial instance disposed and the exception rethrown.
        /// </summary>
        public Msd(ConnectionInfo info, ILogWriter log = null, bool initialize = true, IEvent webEvent = null)
        {
            try
            {
                _log = log ?? Communication.Log.Default;
                _webEvent = webEvent ?? new FakeEvent();
                _connectionInfo = info;
                _connection = new TypedConnection(_status.Pulsate, _log);
                Connection.ScanReaded += scan => _scanBuilder.Add(scan, Log);
                Connection.DiagnosticReaded += OnDiagnosticReaded;
                Connection.AlarmsReaded += alarms => Alarms = alarms.State;
                Connection.DirectInputReaded += directInput => DirectInput = directInput;
                // Every identify frame reloads AppConfig for the reported serial, which replaces
                // the builder's config and logs it.
                Connection.IdentifyReaded += identify => AppConfig = Helpers.AppConfig.Load(new MsdAppConfig(identify.SerialId));
                var frameContext = Connection.Context;
                _scanBuilder = new ScanBuilder(frameContext);
                _turboMolecularPump = new TurboMolecularPump(Connection.QueryTurboMolecularPump);
                _flash = new Flash(Connection.QueryFlash, Connection.SetFlash, frameContext, Log);
                ScanBuilded += OnScanBuilded;
                Status.PropertyChanged += OnStatusChanged;
                Connection.Connect(_connectionInfo);
                Thread.Sleep(150);
                if (initialize)
                    Initialize();
            }
            catch(Exception exception)
            {
                Log.Error(exception);
                Dispose();
                throw;
            }
        }

        #endregion
    }
}
