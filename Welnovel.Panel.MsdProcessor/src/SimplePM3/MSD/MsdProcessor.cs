/*
 * Keeps a network connection to an MSD device and exposes the device to the panel as instrument
 * parameters, method settings and analysis control. Connect starts a background guardian thread
 * that polls the device and reconnects when it drops. On each connection, OnConnected subscribes
 * the alarm, diagnostic, direct-input, scan and proxy handlers. Those handlers build parameters
 * lazily through CreateParam, update them on every frame and push a serialized packet through
 * DiagnosticsUpdated. Settings travel as a Base64 Mode string and are converted into a device
 * method, which RunMethod sends on a pool thread, first running a temperature-drift tune queue if
 * needed. Start and Stop bracket the scan file writer. Fields such as _msd and the alarm flags are
 * shared between the guardian thread, device callbacks, pool threads and the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Welnovel.A4MSD.ChannelBuilder.UI;
using Welnovel.A4MSD.Data.StoreUtils;
using Welnovel.A4MSD.Model.Classes;
using Welnovel.A4MSD.Model.Utils;
using Welnovel.A4MSD.UI;
using Welnovel.A4MSD.UI.Classes;
using Welnovel.A4MSD.UI.Classes.ViewModel;
using Welnovel.Converter.Logger;
using Welnovel.Msd.AutoTune;
using Welnovel.Msd.AutoTune.Helpers;
using Welnovel.Msd.Communication;
using Welnovel.Msd.Communication.Connections;
using Welnovel.Msd.Communication.Frames;
using Welnovel.Msd.Communication.Scanning;
using Welnovel.Msd.Communication.Web;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.CommonPM3;
using Welnovel.Panel.CommonPM3.Helpers;
using Welnovel.Panel.MsdProcessor.MSD;
using Welnovel.Panel.MsdProcessor.Properties;
using Welnovel.Panel.Plugin.Common;
using MsdDevice = Welnovel.Msd.Communication.Msd;
using Param = Welnovel.Panel.Common.Param;
using DirectInputTypes = Welnovel.A4MSD.Model.Classes.DirectInputType;

namespace Welnovel.Panel.SimplePM3.MSD
{
    /// <summary>
    /// Implements IMsdProcessor for one instrument. Property-change notifications go through the
    /// NotifyPropertyChanged base via SetProperty and RaisePropertyChanged, and Dispose only
    /// disconnects.
    /// </summary>
    public class MsdProcessor : NotifyPropertyChanged, IMsdProcessor, IDisposable
    {
        #region Fields

        /// <summary>
        /// Parameters whose values come from getter lambdas over the device's diagnostic, status
        /// and turbo pump objects. CreateDiagnosticFixedParams rebuilds them, and UpdateFixedParams
        /// refreshes them on every diagnostic frame.
        /// </summary>
        private readonly List<ParamPropertyWrapper> _diagnosticFixedParams = new List<ParamPropertyWrapper>();
        /// <summary>
        /// Direct input counterparts of the fixed diagnostic parameters, built by
        /// CreateDiagnosticFixedParams' sibling CreateDirectInputFixedParams on the first direct
        /// input frame.
        /// </summary>
        private readonly List<ParamPropertyWrapper> _directInputFixedParams = new List<ParamPropertyWrapper>();
        /// <summary>
        /// Parameters backed by instrument settings. When the list is empty, DiagnosticsReaded
        /// creates them. DeleteParams clears it, so they are rebuilt after each reconnect.
        /// </summary>
        private readonly List<ParamPropertyWrapper> _configParams = new List<ParamPropertyWrapper>();
        /// <summary>
        /// Owner of every parameter this class registers, and of the Settings store behind
        /// TemperatureControl, TemperatureDelta and TuneName.
        /// </summary>
        private readonly IInstrument _instrument;
        /// <summary>
        /// Shared configuration. SettingsFilled gates both settings views, SessionTime and the
        /// presence flags feed method conversion, and FillSettings installs UI and storage
        /// callbacks into it.
        /// </summary>
        private readonly MSConfig _msdConfig = new MSConfig();

        /// <summary>
        /// Receives each alarm parameter built by UpdateAlarmParam, already marked wrong.
        /// </summary>
        private AlarmParamsWatcher _alarmParamsWatcher = new AlarmParamsWatcher();
        private FrameProcessor _frameProcessor = new FrameProcessor();
        /// <summary>
        /// Reused serialization buffer for diagnostics packets. RaiseDiagnosticsUpdated rewinds it
        /// instead of allocating a new one each time. The capacity given is only initial, so it
        /// grows if a packet is larger.
        /// </summary>
        private MemoryStream _diagnosticsBuffer = new MemoryStream(10240);
        /// <summary>
        /// The three flat parameter sets are created on the first frame of their kind after
        /// connecting. OnConnected resets them to null so the new device's frames rebuild them.
        /// </summary>
        private FlatParams _diagnosticParams;
        private FlatParams _directInputParams;
        private FlatParams _alarmParams;
        private ParamWriter _paramWriter = new ParamWriter();
        /// <summary>
        /// Device name under which every parameter of this processor is registered, always with
        /// device number 1.
        /// </summary>
        internal const string MsdDeviceName = "ED";

        private MsdDevice _msd;
        /// <summary>
        /// Background thread running GuardConnection; replaced on every Connect.
        /// </summary>
        private Thread _connectionGuardian;
        /// <summary>
        /// Loop condition of GuardConnection: set by Connect and cleared by Disconnect.
        /// </summary>
        private bool _isConnectionActual;
        private ConnectionInfo _connectionInfo;
        /// <summary>
        /// Blocks the RunMethod worker while a drift tune runs. OnTuneProgress sets it at the
        /// queue's end, and OnDisconnected sets it so a dropped device does not leave the worker
        /// waiting.
        /// </summary>
        private ManualResetEvent _tune = new ManualResetEvent(false);
        /// <summary>
        /// Allowed gap between measured and set source or transfer line temperature. For example, a
        /// set value of 250 with 252.5 measured is flagged wrong, while 251.9 is not.
        /// </summary>
        private const double TemperatureTolerance = 2;
        /// <summary>
        /// During shutdown, a source or transfer line temperature above this value is flagged
        /// wrong.
        /// </summary>
        private const double ShutDownMaxTemp = 120;
        /// <summary>
        /// Property names raised by the TemperatureControl and TuneName setters.
        /// </summary>
        public string TemperatureControlPropertyName = "TemperatureControl";
        public string TuneNamePropertyName = "TuneName";
        private A4MSDSettings _msdSettings;
        /// <summary>
        /// Exists only between Start and Stop; ScanBuilded drops scans while it is null.
        /// </summary>
        private MsdScanFileWriter _scanWriter;
        /// <summary>
        /// Stage from the previous diagnostic frame, used to spot a Running-to-Error change while
        /// remote start is set.
        /// </summary>
        private Stage _lastStage;
        private MsdCountersProcessor _countersProcessor;
        /// <summary>
        /// Result of the latest MsdSettingsConverter.CreateMethod call. CheckMode validates it, and
        /// Start hands it to the scan writer.
        /// </summary>
        private DeviceMethod _deviceMethod;
        private A4MSDSettingsViewModel _msdModel;
        // Held as object, so the processor's type loads where the WPF views cannot (Mono).
        private static object _msdControl;
        private static object _msdSettingsControlView;
        private const string MsdModeControlProperty = "MsdModeControl";
        private bool _isVaccumInterLockPresent;
        private bool _vacuumInterLockOn;
        private bool _isVacuumInterlockStarted;
        /// <summary>
        /// True once a connection has succeeded since the last Connect. It enables the discovery
        /// reset before later reconnect attempts.
        /// </summary>
        private bool _wereConnected;
        /// <summary>
        /// Set by OnTuneProgress when a tune item faults; RunMethod then does not send the method.
        /// </summary>
        private bool _isTuneFaulted;
        /// <summary>
        /// Set on multiplier overheating or dynode overcurrent. It holds RunMethod's wait until the
        /// user closes the alarm message, whose callback clears it.
        /// </summary>
        private bool _multiplierOverheating;
        /// <summary>
        /// Static, so shared by all instances: a header parameter with Assigned 1, created once and
        /// written first in every diagnostics packet.
        /// </summary>
        private static Param _msdParam;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// MethodTransferred starts signaled, so anyone waiting before the first RunMethod is not
        /// blocked. No connection is made until Connect.
        /// </summary>
        public MsdProcessor(IInstrument instrument)
        {
            MethodTransferred = new ManualResetEvent(true);
            _instrument = instrument;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Stops the guardian and releases the device through Disconnect.
        /// </summary>
        public void Dispose()
        {
            Disconnect();
        }

        #endregion Methods

        #region Properties

        /// <summary>
        /// Null outside a Start..Stop span, when no scan writer exists.
        /// </summary>
        public string MsdFileName
        {
            get
            {
                if (_scanWriter != null)
                    return _scanWriter.MsdFileName;
                return null;
            }
        }


        /// <summary>
        /// Zero outside a Start..Stop span, when no scan writer exists.
        /// </summary>
        public int MsdScanCount
        {
            get
            {
                if (_scanWriter != null)
                    return _scanWriter.MsdScanCount;
                return 0;
            }
        }

        /// <summary>
        /// Returns null until FillSettings has filled the config. The view is one static instance
        /// shared by all processors. Every read builds a fresh view model from the current settings
        /// and config and attaches it to that view.
        /// </summary>
        public object MsdModeControl
        {
            get
            {
                if (!_msdConfig.SettingsFilled)
                    return null;
                var control = (MSDSettingsView)(_msdControl = _msdControl ?? new MSDSettingsView());

                _msdModel = new A4MSDSettingsViewModel(_msdSettings, _msdConfig);
                control.SettingsView = null;
                control.SettingsView = _msdModel;
                return control;
            }
        }

        /// <summary>
        /// Read-only review counterpart of MsdModeControl. It has the same SettingsFilled gate and
        /// shared static view, and also gets a fresh view model on each read.
        /// </summary>
        public object MsdModeControlView
        {
            get
            {
                if (!_msdConfig.SettingsFilled)
                    return null;
                var view = (MSDSettingsReview)(_msdSettingsControlView = _msdSettingsControlView ?? new MSDSettingsReview());

                _msdModel = new A4MSDSettingsViewModel(_msdSettings, _msdConfig);
                view.SettingsView = null;
                view.SettingsView = _msdModel;
                return view;
            }
        }

        /// <summary>
        /// Raising the MsdModeControl change makes bound UI read the property again, which rebuilds
        /// the view model.
        /// </summary>
        public void ResetModeControl()
        {
            RaisePropertyChanged(MsdModeControlProperty);
        }

        public object MsdConfigControl
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Set after the worker in RunMethod has sent a method; cleared by Disconnect.
        /// </summary>
        public bool IsMethodTransferedAtLeastOnce { get; private set; }

        /// <summary>
        /// True only while a device object exists and reports a direct input unit.
        /// DirectInputReaded raises the change when the first direct input frame arrives.
        /// </summary>
        public bool IsDirectInput
        {
            get { return _msd != null && _msd.DirectInput != null; }
        }

        /// <summary>
        /// Updated from the vacuum config flags of each diagnostic frame.
        /// </summary>
        public bool IsVaccumInterLockPresent
        {
            get { return _isVaccumInterLockPresent; }
            private set { SetProperty(ref _isVaccumInterLockPresent, value, "IsVaccumInterLockPresent"); }
        }

        public bool VacuumInterLockOn
        {
            get { return _vacuumInterLockOn; }
            set { SetProperty(ref _vacuumInterLockOn, value, "VacuumInterLockOn"); }
        }

        /// <summary>
        /// Does nothing without a device or when VacuumInterLockOn is already true. The interlock
        /// command runs on a pool thread, and its errors are only logged. DiagnosticsReaded tracks
        /// progress through valve V3 and resends the method when V3 closes.
        /// </summary>
        public void StartVacuumInterLock()
        {
            if (_msd == null)
                return;
            if (VacuumInterLockOn)
                return;
            PanelThreadHelper.QueueUserWorkItem(() =>
                {
                    try
                    {
                        _msd.VacuumInterlock();
                    }
                    catch (Exception e)
                    {
                        EventsLogger.Error(this, e, "{03435BCD-2DBA-4E10-B4E2-B26DFC2967AB}");
                    }
                });
        }

        /// <summary>
        /// Mirrors whether valve V3 was open in the latest diagnostic frame.
        /// </summary>
        public bool IsVacuumInterlockStarted
        {
            get { return _isVacuumInterlockStarted; }
            private set { SetProperty(ref _isVacuumInterlockStarted, value, "IsVacuumInterlockStarted"); }
        }

        /// <summary>
        /// GuardConnection also polls this. It is false whenever no device object exists.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                return _msd != null && _msd.Status.IsAlive;
            }
        }

        /// <summary>
        /// Requires settings to exist, which happens once Mode has been assigned.
        /// </summary>
        public bool IsSessionTimeSame
        {
            get
            {
                return _msdSettings.AnalysisLengthType == AnalysisLengthType.OneScan;
            }
        }

        /// <summary>
        /// The analysis time is derived from the settings plus the configured session time. The
        /// setter writes the config through PanelThreadHelper.Invoke and then notifies.
        /// </summary>
        public double SessionTime
        {
            get
            {
                return MSDSettingsHelper.GetAnalysisTime(_msdSettings, _msdConfig.SessionTime);
            }

            set
            {
                if (Math.Abs(value) < 0)
                    return;
                PanelThreadHelper.Invoke(() => _msdConfig.SessionTime = value);
                RaisePropertyChanged("SessionTime");
            }
        }


        /// <summary>
        /// Same computation as SessionTime, exposed without a setter.
        /// </summary>
        public double MsdSessionTime
        {
            get
            {
                return MSDSettingsHelper.GetAnalysisTime(_msdSettings, _msdConfig.SessionTime);
            }
        }

        /// <summary>
        /// The getter serializes the current settings to binary and Base64-encodes them, or returns
        /// null if there are none. RunMethod also sends this text to the device as UTF-8 proxy
        /// bytes. The setter parses text back through CreateMsdSettings and tells the UI to rebuild
        /// the settings view.
        /// </summary>
        public string Mode
        {
            get
            {
                if (_msdSettings == null)
                    return null;
                using (var mem = new MemoryStream())
                {
                    MSDSettingsUtils.SaveToBinStream(_msdSettings, mem);
                    // Rewinds so the bytes just written by SaveToBinStream can be read back into
                    // the array.
                    mem.Position = 0;
                    var bytes = new byte[mem.Length];
                    mem.Read(bytes, 0, bytes.Length);
                    return Convert.ToBase64String(bytes);
                }
            }

            set
            {
                _msdSettings = CreateMsdSettings(value);
                RaisePropertyChanged(MsdModeControlProperty);
            }
        }

        /// <summary>
        /// Null or empty text, invalid Base64 and an unreadable stream all fall back to
        /// MSDSettingsHelper.DefaultSettings(), because every exception from parsing is caught.
        /// </summary>
        public A4MSDSettings CreateMsdSettings(string value)
        {
            if (String.IsNullOrEmpty(value))
                return MSDSettingsHelper.DefaultSettings();
            try
            {
                using (MemoryStream memoryStream = new MemoryStream(Convert.FromBase64String(value)))
                    return MSDSettingsUtils.LoadFromUnknownVersionStream(memoryStream);
            }
            catch
            {
                return MSDSettingsHelper.DefaultSettings();
            }
        }


        /// <summary>
        /// Validates the method from the last CreateMethod call against the current settings. A
        /// null or empty result means it passes; any other text is the reason for rejecting it.
        /// </summary>
        public string CheckMode()
        {
            return MSDSettingsHelper.CheckDeviceMethod(_deviceMethod, _msdSettings, _msdConfig);
        }

        /// <summary>
        /// Checks a mode given as text with a given analysis time, without replacing the current
        /// settings or method. SessionTime in the shared config is swapped in temporarily because
        /// conversion and checking read it. The finally block restores it even when conversion
        /// throws.
        /// </summary>
        public string CheckMode(string mode, double analysisTime)
        {
            var msdSettings = CreateMsdSettings(mode);
            var oldSessionTime = _msdConfig.SessionTime;
            _msdConfig.SessionTime = analysisTime;
            try
            {
                DeviceMethod deviceMethod;
                MsdSettingsConverter.CreateMethod(msdSettings, _msdConfig, out deviceMethod);
                return MSDSettingsHelper.CheckDeviceMethod(deviceMethod, msdSettings, _msdConfig);
            }
            finally
            {
                _msdConfig.SessionTime = oldSessionTime;
            }
        }



        /// <summary>
        /// Restarts the guardian for a new address: it aborts any running guardian, sets the loop
        /// flag and starts GuardConnection on a new background thread. It returns at once; the
        /// result of connecting is reported later through Connected. Errors are logged, not thrown.
        /// </summary>
        public void Connect(string address, int port)
        {
            try
            {
                _wereConnected = false;
                _connectionInfo = new ConnectionInfo(address, port);
                if (Equals(null, _connectionGuardian) == false && _connectionGuardian.IsAlive)
                    _connectionGuardian.Abort();
                _isConnectionActual = true;
                _connectionGuardian = PanelThreadHelper.StartThread(GuardConnection, "MSDConnectionGuardian", true);
            }
            catch (Exception exception)
            {
                EventsLogger.Error(this, exception, "{93239C8C-242E-4548-8C56-EA27E61DAD3B}");
            }
        }

        /// <summary>
        /// Valid only after Connect has stored the connection info.
        /// </summary>
        public string ConnectionAddress
        {
            get
            {
                return _connectionInfo.Hostname;
            }
        }

        /// <summary>
        /// Stops any running method, rebuilds the device method from the current settings and
        /// checks it. A failed check is logged, shown to the user and returned. Otherwise
        /// MethodTransferred is reset and the transfer runs on a pool thread while this returns
        /// null at once. Callers wait on MethodTransferred to know the transfer has ended. With no
        /// device it returns null and the event stays reset.
        /// </summary>
        public string RunMethod(bool isChromatographPresent)
        {
            if (_msd != null)
                _msd.StopMethod();
            // Overwrites _deviceMethod, so CheckMode on the next line and a later Start both see
            // this method.
            var method = MsdSettingsConverter.CreateMethod(_msdSettings, _msdConfig, out _deviceMethod);
            var check = CheckMode();
            if (!String.IsNullOrEmpty(check))
            {
                EventsLogger.Info(this, "Передача метода МСД отменена из-за: {0}", check);
                MessageHelper.ShowMessage("Передача метода МСД отменена из-за: {0}", Ph.P(check));
                return check;
            }
            EventsLogger.Debug(this, "RunMEthod+");
            MethodTransferred.Reset();
            if (_msd == null)
                return null;

            // A device that is shutting down is reinitialized on another pool thread. The wait
            // below then holds the transfer until the stage leaves ShuttingDown and Initializing.
            if (_msd.Status.Stage == Stage.ShuttingDown)
            {
                PanelThreadHelper.QueueUserWorkItem(() => _msd.Initialize());
            }

            PanelThreadHelper.QueueUserWorkItem(() =>
            {
                EventsLogger.Debug(this, "Async RunMethod+");
                try
                {
                    // Waits for a stage that can take a method and for no pending multiplier
                    // alarm; IsConnected being false is passed as the second condition. If the
                    // wait returns false, the transfer is abandoned and the finally block still
                    // signals MethodTransferred.
                    if (!WaitHelper.Wait(() => _msd != null &&
                                       _msd.Status.Stage != Stage.Unknown &&
                                       _msd.Status.Stage != Stage.Initializing &&
                                       _msd.Status.Stage != Stage.Error &&
                                       _msd.Status.Stage != Stage.ShuttingDown &&
                                       _multiplierOverheating == false, 1000,
                    () => IsConnected == false))
                    {
                        return;
                    }

                    // OnDisconnected may have nulled the device between the wait and this point.
                    if (_msd == null)
                    {
                        EventsLogger.Info(this, "RunMethod не выполнился так как МСД отключился.");
                        return;
                    }

                    // Locking the device object keeps two RunMethod workers for the same device
                    // from tuning or sending at once.
                    lock (_msd)
                    {
                        _isTuneFaulted = false;
                        // When temperature control is on and the device rejects the method for the
                        // configured delta, the stored tune queue named TuneName runs first. This
                        // worker blocks on _tune until OnTuneProgress reports the queue's end or a
                        // disconnect releases it.
                        if (TemperatureControl && !_msd.CheckMethod(method, TemperatureDelta))
                        {
                            _tune.Reset();
                            EventsLogger.Info(this, "Включена компенсация температурного дрейфа и температура не прошла проверку. Запускаем настройку.");
                            // Unsubscribing first keeps the handler attached only once, even if an
                            // earlier run left it subscribed.
                            QueueExecutor.Instance.OnProgress -= new Action<QueueState, IQueueItem<QueueState>, int, QueueItemPhase>(OnTuneProgress);
                            QueueExecutor.Instance.OnProgress += new Action<QueueState, IQueueItem<QueueState>, int, QueueItemPhase>(OnTuneProgress);
                            // Picks the first stored queue whose value equals TuneName. When none
                            // matches, FirstOrDefault yields a default pair whose Key is null,
                            // which leads to the log-only branch.
                            var tuneEntry = QueueStorage.GetNames(_msd).FirstOrDefault(t => t.Value == TuneName);
                            if (tuneEntry.Key != null)
                            {
                                var q = QueueStorage.LoadAsQueueItems(tuneEntry.Key);
                                // Errors are not skipped, so a faulted item reaches OnTuneProgress
                                // and marks the tune as failed.
                                QueueExecutor.Instance.IsSkipErrors = false;
                                QueueExecutor.Instance.RunAsync(q, new QueueState(_msd, _msd.Tunes["<E+>", true], true));
                                _tune.WaitOne();
                            }
                            else
                            {
                                EventsLogger.Info(this, "Компенсация температурного дрейфа не выполнена из за отсутствия настройки {0}.", TuneName);
                            }
                        }
                        // Detaches on every path, so later queue runs no longer touch _tune or
                        // _isTuneFaulted.
                        QueueExecutor.Instance.OnProgress -= new Action<QueueState, IQueueItem<QueueState>, int, QueueItemPhase>(OnTuneProgress);

                        // A faulted tune ends the transfer here; the finally block still sets
                        // MethodTransferred.
                        if (_isTuneFaulted)
                        {
                            EventsLogger.Info(this, "Настройка МСД выполнена с ошибкой");
                            return;
                        }

                        PanelThreadHelper.Invoke(MsdTuneHelper.CloseControl);

                        // Sends the method, then the current Mode text as UTF-8 proxy bytes.
                        // MsdProxyReaded reads incoming proxy bytes back in that same form.
                        var transfer = _msd.SendMethod(method);
                        _msd.Connection.SendProxy(Encoding.UTF8.GetBytes(Mode));
                        EventsLogger.Debug(this, "Msd.SendMethod = {0}", transfer);
                        IsMethodTransferedAtLeastOnce = true;
                    }
                }
                finally
                {
                    // Runs on every exit from the worker, including the early returns, so waiters
                    // on MethodTransferred are always released.
                    MethodTransferred.Set();
                }
                EventsLogger.Debug(this, "Async RunMEehod-");
            });
            EventsLogger.Debug(this, "RunMEthod-");
            return null;
        }

        /// <summary>
        /// Progress handler attached only while a drift tune runs in RunMethod. Starting is
        /// ignored, and Completed and Faulted share one branch.
        /// </summary>
        private void OnTuneProgress(QueueState arg1, IQueueItem<QueueState> arg2, int number, QueueItemPhase phase)
        {
            switch (phase)
            {
                case QueueItemPhase.Starting:
                    break;
                case QueueItemPhase.Completed:
                case QueueItemPhase.Faulted:
                    if (phase == QueueItemPhase.Faulted)
                        _isTuneFaulted = true;
                    // Only the marker number Int32.MaxValue releases the waiting RunMethod worker;
                    // per-item Completed or Faulted phases only record a fault and keep it waiting.
                    if (number == Int32.MaxValue)
                    {
                        _tune.Set();
                    }
                    break;
                default:
                    // Any other phase is rejected, so handlers must only be subscribed where the
                    // queue reports these phases.
                    throw new ArgumentOutOfRangeException("phase", phase, null);
            }
        }

        /// <summary>
        /// Clears the loop flag and aborts the guardian, then tears the device down through
        /// OnDisconnected and clears the transferred flag. Exceptions are logged rather than
        /// thrown, which Dispose relies on.
        /// </summary>
        public void Disconnect()
        {
            try
            {
                _isConnectionActual = false;
                if (_connectionGuardian != null && _connectionGuardian.IsAlive)
                    _connectionGuardian.Abort();
                OnDisconnected();
                IsMethodTransferedAtLeastOnce = false;
            }
            catch (Exception exception)
            {
                EventsLogger.Error(this, exception, "{D8A2A9E7-AC73-40CE-81BE-ED5553EB1313}");
            }
        }

        /// <summary>
        /// Sends the shutdown command. A later RunMethod sees the ShuttingDown stage and
        /// reinitializes the device first.
        /// </summary>
        public void StopMsd()
        {
            if (_msd == null)
                return;
            _msd.Shutdown();
            EventsLogger.Debug(this, "Shutdown MSD");
        }

        /// <summary>
        /// Null when no settings exist; otherwise a text rendering of settings plus config.
        /// </summary>
        public string GetModeText()
        {
            return _msdSettings == null ? null : A4MSDSettingsToString.Convert(_msdSettings, _msdConfig);
        }

        /// <summary>
        /// Stops the method and closes the scan file. Scans that still arrive are dropped by
        /// ScanBuilded because the writer is null.
        /// </summary>
        public void Stop()
        {
            EventsLogger.Debug(this, "Stop+");
            if (_msd == null)
                return;
            EventsLogger.Debug(this, "Msd.Connection.Stop = {0}", _msd.StopMethod());
            if (_scanWriter != null)
                _scanWriter.Dispose();
            _scanWriter = null;
            EventsLogger.Debug(this, "Stop-");
        }

        public event EventHandler Connected;

        public event EventHandler Disconnected;
        public event EventHandler ExternalStart;

        /// <summary>
        /// Needs a scan writer, so it is only valid between Start and Stop.
        /// </summary>
        public void FinishSave()
        {
            _scanWriter.FinishSave();
        }

        /// <summary>
        /// Creates a new scan writer from the current settings and the method last built by
        /// RunMethod. The analysis start command is sent to the device only when no GC is
        /// connected.
        /// </summary>
        public void Start(bool isGcConnected)
        {
            EventsLogger.Debug(this, "Start+");
            if (_msd == null)
                return;
            _scanWriter = new MsdScanFileWriter(_msdSettings, _deviceMethod);
            if (!isGcConnected)
                EventsLogger.Debug(this, "Msd.Connection.Start = {0}", _msd.Connection.StartAnalysis());
            EventsLogger.Debug(this, "Start-");
        }

        /// <summary>
        /// Maps device state to an instrument stage. A separated turbo pump flag overrides
        /// everything as Error. WaitingForRun maps to Warm, Running to Analysis and Error to Error;
        /// every other stage, and any exception while reading, gives NotReady. The device is copied
        /// to a local so a concurrent disconnect cannot null it partway through.
        /// </summary>
        public InstrumentStage InstrumentStage
        {
            get
            {
                try
                {
                    var msd = _msd;
                    if (msd == null)
                        return InstrumentStage.NotReady;
                    if (msd.Diagnostic != null && msd.Diagnostic.DigitalInOuts.HasFlag(DigitalState.LvTurboPumpSeparated))
                        return InstrumentStage.Error;
                    switch (msd.Status.Stage)
                    {
                        case Stage.Unknown:
                        case Stage.Initializing:
                        case Stage.WaitingForMethod:
                            return InstrumentStage.NotReady;

                        case Stage.WaitingForRun:
                            return InstrumentStage.Warm;

                        case Stage.Running:
                            return InstrumentStage.Analysis;

                        case Stage.Error:
                            return InstrumentStage.Error;

                        case Stage.ShuttingDown:
                            return InstrumentStage.NotReady;

                        default:
                            return InstrumentStage.NotReady;
                    }
                }
                catch
                {
                    return InstrumentStage.NotReady;
                }
            }
        }

        /// <summary>
        /// Both accessors tolerate a null config: reading gives false and writing is ignored.
        /// </summary>
        public bool IsAdminMode
        {
            get { return _msdConfig != null && _msdConfig.AdminMode; }
            set
            {
                if (_msdConfig == null)
                    return;
                _msdConfig.AdminMode = value;
            }
        }

        #endregion Properties

        #region Private Methods

        /// <summary>
        /// Always null.
        /// </summary>
        public string IsMethodCorrect
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Copying the delegate to a local means a handler removed concurrently does not turn into
        /// a null call between the check and the invoke.
        /// </summary>
        protected virtual void RaiseConnected()
        {
            var handler = Connected;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        protected virtual void RaiseDisconnected()
        {
            var handler = Disconnected;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Guardian loop. While the device is alive it only sleeps 1 s. A device object that is no
        /// longer alive is torn down through OnDisconnected. With no live connection it tries to
        /// connect, and a success goes through OnConnected. Each pass then sleeps 5 s, so a failing
        /// device is retried roughly every 5 s.
        /// </summary>
        private void GuardConnection()
        {
            while (_isConnectionActual)
            {
                if (_msd != null && _msd.Status.IsAlive)
                {
                    Thread.Sleep(1000);
                    continue;
                }
                if (_msd != null && _msd.Status.IsAlive == false)
                {
                    OnDisconnected();
                }
                if (IsConnected == false && _isConnectionActual)
                {
                    try
                    {
                        IPAddress ipAddress;
                        // After a connection has existed once, and only when the host is an IP
                        // literal, a discovery reset is sent to that address and 300 ms are
                        // allowed before reconnecting. Host names skip this step.
                        if (_wereConnected && IPAddress.TryParse(_connectionInfo.Hostname, out ipAddress))
                        {
                            EventsLogger.Info(this, "MSD ResetConnection+");
                            Discovery.ResetConnection(ipAddress);
                            Thread.Sleep(300);
                            EventsLogger.Info(this, "MSD ResetConnection-");
                        }


                        // A missing Identify reply is treated as a socket failure, so the partly
                        // built device is disposed below.
                        _msd = new MsdDevice(_connectionInfo, null, true, null);
                        if (_msd.Connection.Identify == null)
                            throw new SocketException();
                    }
                    catch (SocketException)
                    {
                        // Socket failures are expected while the device is unreachable and are
                        // logged as info. Other exceptions are logged as errors. Both paths
                        // dispose and clear the device, so the check below skips OnConnected.
                        if (_msd != null)
                        {
                            _msd.Dispose();
                            _msd = null;
                        }
                        EventsLogger.Info(this, "Connection to {0}:{1} failed", _connectionInfo.Hostname, _connectionInfo.Port);
                    }
                    catch (Exception e)
                    {
                        if (_msd != null)
                        {
                            _msd.Dispose();
                            _msd = null;
                        }
                        EventsLogger.Error(this, e, "{D0D64E40-724D-4483-A7A4-B98D6988376C}");
                    }
                    // Reaching here with a device means the constructor and identification
                    // succeeded.
                    if (_msd != null)
                    {
                        _wereConnected = true;
                        OnConnected();
                    }
                }
                Thread.Sleep(5000);
            }
        }

        /// <summary>
        /// Releases any RunMethod worker waiting on a tune, then removes every parameter on a pool
        /// thread and disposes the counters. It detaches every handler attached in OnConnected
        /// before disposing the device. Marking the settings unfilled makes both settings views
        /// return null until the next FillSettings.
        /// </summary>
        private void OnDisconnected()
        {
            _tune.Set();
            EventsLogger.Info(this, "Отключаем МСД {0}:{1}.", _connectionInfo.Hostname, _connectionInfo.Port);
            PanelThreadHelper.QueueUserWorkItem(() =>
            {
                for (int i = 0; i < 2; i++)
                {
                    DeleteParams();
                }
            });
            DestroyCountersProcessor();
            if (_msd != null)
            {
                _msd.Connection.AlarmsReaded -= AlarmsReaded;
                _msd.Connection.DiagnosticReaded -= DiagnosticsReaded;
                _msd.Connection.DirectInputReaded -= DirectInputReaded;
                _msd.ScanBuilded -= ScanBuilded;
                _msd.Connection.ProxyReaded -= MsdProxyReaded;
                _msd.Dispose();
            }
            _msdConfig.SettingsFilled = false;
            _msd = null;
            RaiseDisconnected();
            RaisePropertyChanged(MsdModeControlProperty);
            EventsLogger.Info(this, "МСД отключился {0}:{1}.", _connectionInfo.Hostname, _connectionInfo.Port);
        }

        /// <summary>
        /// Drops scans outside Start..Stop or when the scan is null. Writer errors are logged here
        /// instead of propagating to the device's event.
        /// </summary>
        private void ScanBuilded(ScanBuilded scan)
        {
            try
            {
                if (_scanWriter == null)
                    return;
                if (scan == null)
                    return;
                _scanWriter.WriteScan(scan);
            }
            catch (Exception exception)
            {
                EventsLogger.Error(this, exception, "{1E0E0775-674B-4365-AE44-2B1992DD33BF}");
            }
        }

        /// <summary>
        /// The first frame creates the flat direct input parameters and the fixed ones and
        /// announces IsDirectInput. Every frame then refreshes Measured values and records in the
        /// config, on the UI thread, whether direct input exists. It also records the unit type:
        /// Batch when the heater reports Batch, GcHeat otherwise.
        /// </summary>
        private void DirectInputReaded(DirectInputReadable directInput)
        {
            try
            {
                if (_directInputParams == null)
                {
                    _directInputParams = new FlatParams(new object(), _instrument, MsdDeviceName, 1, "DirectInput", "Measured");
                    CreateDirectInputFixedParams();
                    RaisePropertyChanged("IsDirectInput");
                }
                _directInputParams.Update("Measured");
                PanelThreadHelper.Invoke(() =>
                {
                    _msdConfig.DirectInputPresent = IsDirectInput;
                    if (IsDirectInput)
                        _msdConfig.DirectInputType = _msd != null && _msd.DirectInput != null && _msd.DirectInput.State != null
                            && _msd.DirectInput.State.Heater == DirectInputHeater.Batch
                            ? DirectInputTypes.Batch
                            : DirectInputTypes.GcHeat;
                });
            }
            catch (Exception exception)
            {
                EventsLogger.Error(this, exception, "{78239213-A4A8-415D-9255-FC9CC56290F8}");
            }
        }

        /// <summary>
        /// Handles each diagnostic frame: reacts to multiplier alerts, builds parameters on first
        /// use and detects an external start. It then publishes the packet, raises stage and alert
        /// alarms, refreshes fixed parameters and tracks the vacuum interlock and CI presence, and
        /// finally checks board and pump temperatures. Any exception is logged, which also ends
        /// processing of that frame.
        /// </summary>
        private void DiagnosticsReaded(DiagnosticReadable diagnostic)
        {
            try
            {
                var msd = _msd;
                if (msd == null) return;
                RaisePropertyChanged("CathodeOneActivity", "CathodeTwoActivity");
                lock (this)
                {
                    // Overheating cancels any running tune queue, stops the method and informs the
                    // user. _multiplierOverheating stays true, holding RunMethod's wait, until the
                    // message callback clears it.
                    if (msd.Alerts.HasFlag(Alerts.MultiplierOverheating))
                    {
                        _multiplierOverheating = true;
                        try
                        {
                            // Failures of Cancel are ignored so the method is still stopped.
                            QueueExecutor.Instance.Cancel();
                        }
                        catch
                        {
                        }
                        msd.StopMethod(false);
                        PanelLog.ErrorMessage(Resources.MultiplierOverheating);
                        MessageHelper.ShowMessage(Resources.MultiplierOverheating, Ph.P(), () =>
                        {
                            _multiplierOverheating = false;
                        });
                    }
                    // Dynode overcurrent gets the same handling as overheating, with its own
                    // message.
                    if (msd.Alerts.HasFlag(Alerts.DynodeOvercurrent))
                    {
                        _multiplierOverheating = true;
                        try
                        {
                            QueueExecutor.Instance.Cancel();
                        }
                        catch
                        {
                        }
                        msd.StopMethod(false);
                        PanelLog.ErrorMessage(Resources.DynodeOvercurrent);
                        MessageHelper.ShowMessage(Resources.DynodeOvercurrent, Ph.P(), () =>
                        {
                            _multiplierOverheating = false;
                        });
                    }
                    // The lock keeps two overlapping frames from building the config or diagnostic
                    // parameters twice.
                    if (_configParams.Count == 0)
                        CreateConfigParams();
                    if (_diagnosticParams == null)
                    {
                        _diagnosticParams = new FlatParams(new { diagnostic, msd.Status }, _instrument, MsdDeviceName, 1, "", "Measured");
                        CreateDiagnosticFixedParams();
                    }
                }
                // A change from Running to Error while the remote start input is set raises
                // ExternalStart.
                if (msd.Diagnostic.DigitalInOuts.HasFlag(DigitalState.RemStart) && _lastStage == Stage.Running && msd.Status.Stage == Stage.Error)
                {
                    RaiseExternalStart();
                }
                _lastStage = msd.Status.Stage;
                _diagnosticParams.Update("Measured");
                // Packet order: the flat diagnostic parameters first, then the fixed diagnostic
                // ones, then the fixed direct input ones.
                RaiseDiagnosticsUpdated(_diagnosticParams.Concat(_diagnosticFixedParams).Concat(_directInputFixedParams).ToArray());
                if (msd.Status.Stage == Stage.Initializing)
                {
                    UpdateAlarmParam("Initializing");
                }
                if (msd.Status.Stage == Stage.ShuttingDown)
                {
                    // The duration is formatted as hh:mm:ss from its hour, minute and second
                    // parts. For example, 1 h 5 min 3 s gives 01:05:03.
                    UpdateAlarmParam("ShuttingDown", String.Format("{0:00}:{1:00}:{2:00}", msd.Status.Duration.Hours, msd.Status.Duration.Minutes, msd.Status.Duration.Seconds));
                }
                UpdateFixedParams();
                IsVaccumInterLockPresent = diagnostic.Vacuum.Config.HasFlag(DiagnosticReadableVacuumConfig.VacLkPresent);
                // Resends the method on the frame where V3 changes from open to closed after an
                // interlock.
                if (IsVacuumInterlockStarted && !diagnostic.Vacuum.Valves.HasFlag(VacuumValves.V3))
                    RunMethod(false);
                IsVacuumInterlockStarted = diagnostic.Vacuum.Valves.HasFlag(VacuumValves.V3);
                // Runs on the UI thread, where the device may already be gone, so _msd is checked
                // again there.
                PanelThreadHelper.Invoke(() =>
                {
                    if (_msd == null)
                        return;
                    _msdConfig.ChemicalIonisationPresent = _msd.Diagnostic.Vacuum.Config.HasFlag(DiagnosticReadableVacuumConfig.CiPresent);
                });
                // Every alert flag set on the device becomes its own alarm parameter, named after
                // the enum member.
                foreach (var alert in Enum.GetValues(typeof(Alerts))
                    .OfType<Alerts>()
                    .Where(alert => msd.Alerts.HasFlag(alert)))
                {
                    UpdateAlarmParam(alert.ToString());
                }
                TemperaturesControl(diagnostic);
            }
            catch (Exception exception)
            {
                EventsLogger.Error(this, exception, "{FC5CE632-309E-4CFC-A3E6-14D60AE60BE3}");
            }
        }

        /// <summary>
        /// Fixed thresholds per sensor. For example, a controller temperature of 56 raises
        /// TMPControllerOverheating with 56 as its measured value; the other alarms carry no value.
        /// </summary>
        private void TemperaturesControl(DiagnosticReadable diag)
        {
            if (diag.Tmp.ControllerTemperature > 55)
            {
                UpdateAlarmParam("TMPControllerOverheating", diag.Tmp.ControllerTemperature);
            }
            if (diag.Tmp.MotorTemperature > 65)
            {
                UpdateAlarmParam("TMPMotorOverheating");
            }
            if (diag.Temperatures.VcbTemp > 45)
            {
                UpdateAlarmParam("VacuumBoardOverheating");
            }
            if (diag.Temperatures.McbTemp > 45)
            {
                UpdateAlarmParam("MainBoardOverheating");
            }
            if (diag.Temperatures.DetTemp > 60)
            {
                UpdateAlarmParam("RFDetectorOverheating");
            }
            if (diag.Temperatures.GenTemp > 60)
            {
                UpdateAlarmParam("RFGeneratorOverheating");
            }
        }

        /// <summary>
        /// Registers the named parameter through CreateParam, marks it wrong with the optional
        /// value as its measured reading, and hands it to the alarm watcher.
        /// </summary>
        private void UpdateAlarmParam(string paramName, object value = null)
        {
            var param = CreateParam(paramName);
            param.Wrong = true;
            param.Measured = value;
            _alarmParamsWatcher.UpdateParam(param);
        }

        /// <summary>
        /// The first alarm frame creates the flat alarm parameters. Each frame then refreshes their
        /// Wrong state and raises one alarm parameter per set AlarmsState flag.
        /// </summary>
        private void AlarmsReaded(AlarmsReadable alarm)
        {
            try
            {
                if (_alarmParams == null)
                    _alarmParams = new FlatParams(alarm, _instrument, MsdDeviceName, 1, "Alarm", "Measured");
                _alarmParams.Update("Wrong");
                foreach (var alarmState in Enum.GetValues(typeof(AlarmsState))
                    .OfType<AlarmsState>()
                    .Where(alarmState => alarm.State.HasFlag(alarmState)))
                {
                    UpdateAlarmParam(alarmState.ToString());
                }
            }
            catch (Exception exception)
            {
                EventsLogger.Error(this, exception, "{20E046C8-D24E-415B-8926-032453CAF2E9}");
            }
        }

        /// <summary>
        /// Removes and disposes every parameter this processor registered. Clearing _configParams
        /// makes the next diagnostic frame recreate them. The fixed lists are cleared only when
        /// they are next rebuilt.
        /// </summary>
        private void DeleteParams()
        {
            _alarmParamsWatcher.Params.ProcessAll(RemoveParam);
            if (_diagnosticParams != null)
                _diagnosticParams.ProcessAll(RemoveParam);
            if (_alarmParams != null)
                _alarmParams.ProcessAll(RemoveParam);
            if (_directInputParams != null)
                _directInputParams.ProcessAll(RemoveParam);
            _configParams.ProcessAll(RemoveParam);
            _configParams.Clear();
            RemoveFixedParams();
        }

        /// <summary>
        /// Unregisters the parameter from the instrument before disposing it.
        /// </summary>
        private void RemoveParam(ParamPropertyWrapper param)
        {
            _instrument.RemoveParam(param);
            param.Dispose();
        }

        /// <summary>
        /// Nulls the lazily built parameter sets so the new device's first frames rebuild them. It
        /// attaches the frame handlers, fills settings from the device's tunes and creates
        /// counters. Connected is raised last, after that setup.
        /// </summary>
        private void OnConnected()
        {
            _alarmParams = null;
            _diagnosticParams = null;
            _directInputParams = null;
            EventsLogger.Info(this, "МСД подключился {0}:{1}.", _connectionInfo.Hostname, _connectionInfo.Port);
            _msd.Connection.AlarmsReaded += AlarmsReaded;
            _msd.Connection.DiagnosticReaded += DiagnosticsReaded;
            _msd.Connection.DirectInputReaded += DirectInputReaded;
            _msd.ScanBuilded += ScanBuilded;
            _msd.Connection.ProxyReaded += MsdProxyReaded;
            ((IMsdProcessor)this).FillSettings();
            CreateCounters(_msd);
            RaiseConnected();
        }

        /// <summary>
        /// Treats incoming proxy bytes as Mode text, which replaces the current settings. It
        /// rebuilds the method from those settings and sends it back to the device.
        /// </summary>
        private void MsdProxyReaded(ProxyReadable proxy)
        {
            Mode = Encoding.UTF8.GetString(proxy.Bytes);
            var method = MsdSettingsConverter.CreateMethod(_msdSettings, _msdConfig, out _deviceMethod);
            _msd.SendMethod(method, true);
        }

        /// <summary>
        /// Installs the callbacks that settings conversion and dialogs need, then fills the four
        /// tune name lists and refreshes the settings view on the UI thread. The converter captures
        /// this device's tune storage. A scan parameter without a file name is looked up by the
        /// LastTune key for its ionization and polarity. Any lookup failure yields
        /// ConverterResult.Default(), and multiplier voltage is reported as NaN.
        /// </summary>
        void IMsdProcessor.FillSettings()
        {
            TuneStorage tunes;
            try
            {
                tunes = _msd.Tunes;
                _msdConfig.Converter = (ScanParam scanParam) =>
                {
                    try
                    {
                        var tune = tunes[
                            string.IsNullOrEmpty(scanParam.FileName)
                                ? LastTune.GetKey(scanParam.IonizationType == IonizationType.Chemical, scanParam.PolarityType == PolarityType.Negative)
                                : scanParam.FileName, true];
                        return new ConverterResult
                        {
                            DefEmmissionCurrent = (int)tune.EmissionCurrent,
                            DefGain = tune.DetectorGain,
                            DefMultiplierVoltage = double.NaN
                        };
                    }
                    catch
                    {
                        return ConverterResult.Default();
                    }
                };
                _msdConfig.ShowProjectDialog = ProjectWindowHelper.ShowProjectDialog;
                _msdConfig.ShowMessage = (s) => MessageHelper.ShowMessage(s, Ph.P());
                _msdConfig.LoadValue = s => ProfileStorage.Instance[s];
                _msdConfig.StoreValue = (s, o) => { ProfileStorage.Instance[s] = o; };
                _msdConfig.ShowParams = ProjectWindowHelper.EditParams;

                _msdConfig.ScanConverter = (ScanConvertParam value) =>
                {
                    return RealScan.GetDuration(value.MinMass,
                        value.MaxMass,
                        value.ScanLength,
                        value.FastScan);
                };
                _msdConfig.CancelWithProgress = MessageHelper.CancelWithProgress;
                PanelThreadHelper.Invoke(() =>
                {
                    _msdConfig.FillSettings(
                        GetCollection(tunes, "<E+>"),
                        GetCollection(tunes, "<E->"),
                        GetCollection(tunes, "<C+>"),
                        GetCollection(tunes, "<C->"));
                    RaisePropertyChanged(MsdModeControlProperty);
                });
            }
            catch (Exception exception)
            {
                EventsLogger.Error(this, exception, "{7FD50953-B531-4F66-A507-BB7D2FCF1613}");
            }
        }

        /// <summary>
        /// Reset when RunMethod starts a transfer and set when its worker finishes, whether the
        /// transfer succeeded or not.
        /// </summary>
        public ManualResetEvent MethodTransferred { get; private set; }

        /// <summary>
        /// Returns tune names matching the key's predicate, newest first, after a leading empty
        /// entry. For example, matching tunes A (older) and B (newer) give "", B, A.
        /// </summary>
        private static IEnumerable<string> GetCollection(TuneStorage storage, string key)
        {
            return new[] { string.Empty }.Concat(storage.TuneInfos.OrderByDescending(t => t.Value.TimeStamp).Where(LastTune.GetPredicate(key)).Select(a => a.Key));
        }

        /// <summary>
        /// Captures the device's diagnostic, status and pump objects in getter lambdas, so values
        /// are read from those objects whenever the getters run. Nothing is built if any of them is
        /// missing. Controlled temperatures are the set value while a method is loaded, 0 during
        /// shutdown and null otherwise.
        /// </summary>
        private void CreateDiagnosticFixedParams()
        {
            var msd = _msd;
            if (msd == null) return;
            var diagnostic = msd.Diagnostic;
            var status = msd.Status;
            var tmp = msd.TurboMolecularPump;
            if (msd.Diagnostic == null || status == null || tmp == null) return;
            _diagnosticFixedParams.Clear();
            var sourceTemp = CreateParam("SourceTemperature");
            sourceTemp.MeasuredGetter = () => diagnostic.Temperatures.SrcTemp;
            sourceTemp.ControlledGetter = () =>
            {
                if (IsMsdHasMethod(status.Stage))
                    return _msdSettings.IonSourceTemp;
                if (status.Stage == Stage.ShuttingDown)
                    return 0;
                return null;
            };
            // For example, while Running with the source set to 230, a reading of 233 is wrong
            // because 3 exceeds the tolerance of 2. During shutdown, only readings above 120 are
            // wrong.
            sourceTemp.WrongGetter = () =>
                (status.Stage == Stage.ShuttingDown && diagnostic.Temperatures.SrcTemp > ShutDownMaxTemp) ||
                (IsMsdHasMethod(status.Stage) && Math.Abs(diagnostic.Temperatures.SrcTemp - _msdSettings.IonSourceTemp) > TemperatureTolerance);
            _diagnosticFixedParams.Add(sourceTemp);
            var transferline = CreateParam("TransferlineTemperature");
            transferline.MeasuredGetter = () => diagnostic.Temperatures.LinTemp;
            transferline.ControlledGetter = () =>
            {
                if (IsMsdHasMethod(status.Stage)) return _msdSettings.TransferLineTemp;
                if (status.Stage == Stage.ShuttingDown) return 0;
                return null;
            };
            transferline.WrongGetter = () =>
                (status.Stage == Stage.ShuttingDown && diagnostic.Temperatures.LinTemp > ShutDownMaxTemp) ||
                (IsMsdHasMethod(status.Stage) && Math.Abs(diagnostic.Temperatures.LinTemp - _msdSettings.TransferLineTemp) > TemperatureTolerance);
            _diagnosticFixedParams.Add(transferline);
            var hps = CreateParam("HighPressureSensorEnabled");
            hps.MeasuredGetter = () => diagnostic.Vacuum.State.HasFlag(DiagnosticReadableVacuumState.HighPresSensorEnabled) ? 1 : 0;
            _diagnosticFixedParams.Add(hps);
            var pumpRotation = CreateParam("PumpRotationPercent");
            pumpRotation.MeasuredGetter = () => tmp.RotationPercent;
            pumpRotation.ControlledGetter = () =>
            {
                if (status.Stage == Stage.ShuttingDown)
                    return 0;
                return null;
            };
            // Wrong above 1 % during shutdown, or below 80 % at any other stage. So 75 % while
            // Running is wrong, and 0.5 % during shutdown is not.
            pumpRotation.WrongGetter = () => (status.Stage == Stage.ShuttingDown && Math.Abs(tmp.RotationPercent) > 1) ||
                                          (Math.Abs(tmp.RotationPercent) < 80 && status.Stage != Stage.ShuttingDown);
            _diagnosticFixedParams.Add(pumpRotation);
            var pumpName = CreateParam("PumpName");
            pumpName.MeasuredGetter = () => tmp.Name;
            _diagnosticFixedParams.Add(pumpName);
            var pumpVersion = CreateParam("PumpVersion");
            pumpVersion.MeasuredGetter = () => tmp.Version;
            _diagnosticFixedParams.Add(pumpVersion);
            var diffusion = CreateParam("DiffusionPumpTemperature");
            // Wrong only when the autotune state flag is set, the overtemperature flag is not, and
            // no turbo pump is configured.
            diffusion.WrongGetter = () => !diagnostic.Vacuum.State.HasFlag(DiagnosticReadableVacuumState.DlHeaterOvertemp) &&
                                         (diagnostic.Vacuum.State.HasFlag(DiagnosticReadableVacuumState.DlAutotune) &&
                                         !diagnostic.Vacuum.Config.HasFlag(DiagnosticReadableVacuumConfig.TurboPresent));
            _diagnosticFixedParams.Add(diffusion);
            var ciPresent = CreateParam("CiPresent");
            // True only when CI hardware is present, a gas reagent is chosen (non-zero) and
            // chemical ionization is selected.
            ciPresent.MeasuredGetter = () =>
                diagnostic.Vacuum.Config.HasFlag(DiagnosticReadableVacuumConfig.CiPresent) &&
                _msdSettings.GasReagentType != 0 &&
                _msdSettings.IonizationType == IonizationType.Chemical;
            _diagnosticFixedParams.Add(ciPresent);
            var ciFlow = CreateParam("CiGasFlow");
            // The stored reagent number is cast to GasReagent to convert the flow feedback voltage
            // into a gas flow.
            ciFlow.MeasuredGetter = () => ((GasReagent)_msdSettings.GasReagentType).Voltage2GasFlow(diagnostic.Voltages.CiFlowFb);
            _diagnosticFixedParams.Add(ciFlow);
            var turboPump = CreateParam("TurboPumpPresent");
            turboPump.MeasuredGetter = () => diagnostic.Vacuum.Config.HasFlag(DiagnosticReadableVacuumConfig.TurboPresent) ? 1 : 0;
            _diagnosticFixedParams.Add(turboPump);
        }

        /// <summary>
        /// The Assigned accessors map to the settings-backed properties, so edits through these
        /// parameters write instrument settings. The setters unbox directly, so the assigned object
        /// must already be a bool or a double respectively.
        /// </summary>
        private void CreateConfigParams()
        {
            var tempControl = CreateParam("TemperatureControl");
            tempControl.AssignedGetter = () => TemperatureControl;
            tempControl.AssignedSetter = o => TemperatureControl = (bool)o;
            _configParams.Add(tempControl);
            var tempDelta = CreateParam("TemperatureDelta");
            tempDelta.AssignedGetter = () => TemperatureDelta;
            tempDelta.AssignedSetter = o => TemperatureDelta = (double)o;
            _configParams.Add(tempDelta);
            var tuneName = CreateParam("TuneName");
            tuneName.AssignedGetter = () => TuneName;
            tuneName.AssignedSetter = o => TuneName = o == null ? "" : o.ToString();
            _configParams.Add(tuneName);
        }

        /// <summary>
        /// Stored as text; a missing or unparsable value reads as false.
        /// </summary>
        public bool TemperatureControl
        {
            get
            {
                bool result = false;
                return Boolean.TryParse(_instrument.Settings[@"MsdTemperatureControl"], out result) && result;
            }
            set
            {
                _instrument.Settings[@"MsdTemperatureControl"] = value.ToString();
                RaisePropertyChanged(TemperatureControlPropertyName);
            }
        }

        /// <summary>
        /// Written and parsed with the invariant culture, so the stored text does not depend on the
        /// UI culture. A missing or unparsable value reads as 0.
        /// </summary>
        public double TemperatureDelta
        {
            get
            {
                double result = 0;
                if (!Double.TryParse(_instrument.Settings[@"MsdTemperatureDelta"], NumberStyles.Any,
                    CultureInfo.InvariantCulture, out result))
                    return 0;
                return result;
            }
            set
            {
                _instrument.Settings[@"MsdTemperatureDelta"] = value.ToString(CultureInfo.InvariantCulture);
                RaisePropertyChanged("TemperatureDelta");
            }
        }

        /// <summary>
        /// Raw setting text. RunMethod looks for a stored tune queue whose name equals it.
        /// </summary>
        public string TuneName
        {
            get { return _instrument.Settings[@"MsdTuneName"]; }
            set
            {
                _instrument.Settings[@"MsdTuneName"] = value;
                RaisePropertyChanged(TuneNamePropertyName);
            }
        }

        /// <summary>
        /// Stages in which the device holds a method; Error counts, so temperature checks continue
        /// after an error.
        /// </summary>
        private static bool IsMsdHasMethod(Stage stage)
        {
            switch (stage)
            {
                case Stage.WaitingForRun:
                case Stage.Running:
                case Stage.Error:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Captures the device's direct input object. Each getter tolerates a null State by
        /// reporting 0 or null. DirectInputValue has a controlled value, the target, only when the
        /// unit reports an error other than NoError. DirectInputState is wrong only for
        /// ErrorNothingIsConnected.
        /// </summary>
        private void CreateDirectInputFixedParams()
        {
            if (_msd == null || _msd.DirectInput == null)
                return;
            try
            {
                _directInputFixedParams.Clear();
                var directInput = _msd.DirectInput;
                var directInputType = CreateParam("DirectInputType");
                directInputType.MeasuredGetter = () => directInput == null || directInput.State == null ? 0 : (int)directInput.State.Heater;
                _directInputFixedParams.Add(directInputType);
                var directInputValue = CreateParam("DirectInputValue");
                directInputValue.MeasuredGetter = () => directInput == null || directInput.State == null ? 0 : directInput.State.ActualValue;
                directInputValue.ControlledGetter = () => directInput != null && directInput.State != null && directInput.State.Error != DirectInputError.NoError ? directInput.State.TargetValue : (object)null;
                _directInputFixedParams.Add(directInputValue);
                var directInputState = CreateParam("DirectInputState");
                directInputState.MeasuredGetter = () => directInput == null || directInput.State == null ? 0 : (int)directInput.State.Error;
                directInputState.WrongGetter = () => directInput != null && directInput.State != null && directInput.State.Error == DirectInputError.ErrorNothingIsConnected;
                _directInputFixedParams.Add(directInputState);
            }
            catch (Exception exception)
            {
                EventsLogger.Error(this, exception, "{F6DE3012-F67E-4871-ADA1-1C8DBA85B457}");
            }
        }

        /// <summary>
        /// Corrects the name first, then registers it under the fixed device name and number 1. The
        /// factory builds a ParamPropertyWrapper bound to the instrument.
        /// </summary>
        private ParamPropertyWrapper CreateParam(string parameterName)
        {
            var name = ParamNameCorrector.CorrectName(parameterName);
            return _instrument.AddParam(MsdDeviceName, 1, name, (devName, devNumber, perameName, paramInfo) => new ParamPropertyWrapper(devName, devNumber, perameName, paramInfo, _instrument));
        }

        /// <summary>
        /// Iterates over a combined array of both fixed lists; the lists themselves keep their
        /// entries.
        /// </summary>
        private void RemoveFixedParams()
        {
            _diagnosticFixedParams.Concat(_directInputFixedParams).ToArray().ProcessAll(RemoveParam);
        }

        /// <summary>
        /// Notifies all three properties so bound views re-read the getter lambdas.
        /// </summary>
        private void UpdateFixedParams()
        {
            foreach (var param in _diagnosticFixedParams.Concat(_directInputFixedParams).ToArray())
            {
                param.NotifyParamPropertyChanged("Measured", "Controlled", "Wrong");
            }
        }

        protected virtual void RaiseExternalStart()
        {
            EventHandler handler = ExternalStart;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Returns null when there is no device, no connection or no identify reply.
        /// </summary>
        private IdentifyReadable GetIdentify()
        {
            var msd = _msd;
            if (msd == null) return null;
            var connection = msd.Connection;
            if (connection == null) return null;
            return connection.Identify;
        }

        /// <summary>
        /// Strips NUL characters, for example "AB12\0\0" becomes "AB12". An empty or missing serial
        /// gives null.
        /// </summary>
        public string Serial
        {
            get
            {
                var identify = GetIdentify();
                if (identify == null) return null;
                return !String.IsNullOrEmpty(identify.SerialId) ? identify.SerialId.Replace("\0", "") : null;
            }
        }

        /// <summary>
        /// Same NUL stripping and null handling as Serial, applied to the software version.
        /// </summary>
        public string Version
        {
            get
            {
                var identify = GetIdentify();
                if (identify == null) return null;
                return !String.IsNullOrEmpty(identify.SoftVersion) ? identify.SoftVersion.Replace("\0", "") : null;
            }
        }

        /// <summary>
        /// Only valid while connected, because the counters processor exists only between
        /// OnConnected and OnDisconnected.
        /// </summary>
        public IMsdCounters Counters
        {
            get { return _countersProcessor.Counters; }
        }

        /// <summary>
        /// The getter reports cathode one as active when there is no device or diagnostic, or when
        /// FilSel is clear. The setter stops a loaded or running method, sends a configuration with
        /// only Fil2 changed, and resends the method if it had stopped one. Both cathode properties
        /// are notified in any case.
        /// </summary>
        public bool CathodeOneActivity
        {
            get
            {
                return _msd == null || _msd.Diagnostic == null || !_msd.Diagnostic.DigitalInOuts.HasFlag(DigitalState.FilSel);
            }
            set
            {
                if (_msd != null)
                {
                    var canFix = _msd.Status.Stage == Stage.Running || _msd.Status.Stage == Stage.WaitingForRun;
                    if (canFix)
                    {
                        _msd.StopMethod();
                    }
                    // Copies the device's current configuration, so the Fil2 bit is the only
                    // change sent.
                    var conf = new ConfigurationWritable()
                        .CopyFrom(_msd.Connection.Configuration);
                    // Clearing Fil2 selects cathode one and setting it selects cathode
                    // two, matching the getter reading FilSel.
                    if (value == false)
                    {
                        conf.Params |= ConfigurationParams.Fil2;
                    }
                    else
                    {
                        conf.Params &= ~ConfigurationParams.Fil2;
                    }
                    _msd.Connection.SendConfiguration(conf, true);
                    if (canFix)
                    {
                        RunMethod(false);
                    }
                }
                RaisePropertyChanged("CathodeOneActivity", "CathodeTwoActivity");
            }
        }

        /// <summary>
        /// Defined as the inverse of CathodeOneActivity, so both share one device bit.
        /// </summary>
        public bool CathodeTwoActivity
        {
            get { return !CathodeOneActivity; }
            set { CathodeOneActivity = !value; }
        }

        /// <summary>
        /// Needs a connected device, because the counters processor exists only while connected.
        /// </summary>
        public void UpdateCounters()
        {
            _countersProcessor.UpdateCounters();
        }

        /// <summary>
        /// Receives each framed diagnostics packet built by RaiseDiagnosticsUpdated.
        /// </summary>
        public event Action<ArraySegment<byte>> DiagnosticsUpdated;

        public object Msd
        {
            get { return _msd; }
        }

        private void CreateCounters(MsdDevice msd)
        {
            _countersProcessor = new MsdCountersProcessor(msd);
        }

        private void DestroyCountersProcessor()
        {
            if (_countersProcessor == null)
                return;
            _countersProcessor.Dispose();
            _countersProcessor = null;
        }

        /// <summary>
        /// Nothing is serialized when no handler is attached. Otherwise the header parameter is
        /// written with the S, A, M and W types, then each parameter with None, into the reused
        /// buffer starting at position 0.
        /// </summary>
        protected virtual void RaiseDiagnosticsUpdated(ICollection<Param> @params)
        {
            var par = _msdParam ?? (_msdParam = new Param(MsdDeviceName, 1, "Type", _instrument.ParamInfos, null) { Assigned = 1 });
            var handler = DiagnosticsUpdated;
            if (handler == null)
                return;
            _diagnosticsBuffer.Position = 0;
            _paramWriter.Write(par, ParamType.S | ParamType.A | ParamType.M | ParamType.W, _diagnosticsBuffer);
            var paramArray = @params.ToArray();
            foreach (var param in paramArray)
                _paramWriter.Write(param, ParamType.None, _diagnosticsBuffer);
            // GetBuffer returns the whole backing array, including bytes left from longer earlier
            // packets. Taking only up to Position frames just the bytes written for this packet.
            handler(_frameProcessor.CreatePacket(_diagnosticsBuffer.GetBuffer().Take((int)_diagnosticsBuffer.Position)));
        }

        #endregion Private Methods
    }
}
