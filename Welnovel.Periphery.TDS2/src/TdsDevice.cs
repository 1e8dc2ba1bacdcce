/*
 * Adapts a TDS instrument to the panel's peripheral-device contracts by wrapping the communication
 * link in an InstrumentWrapper. It listens to that wrapper's state events and turns them into
 * bindable properties such as IsBusy, Version and the DeviceState text. Stage lists and stage
 * execution go to one TdsEngine per settings object, created on first request and kept in a
 * concurrent map, and Start, Stop, Pause and Resume fan out to every engine in that map. A
 * settings bundle received as a string replaces the instrument's modes and parameter assignments.
 * Dispose detaches the same handlers the constructor attached before releasing the wrapper.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.Peripheral.Common.Helpers;
using NotifyPropertyChanged = Welnovel.Panel.Peripheral.Common.Helpers.NotifyPropertyChanged;
using Welnovel.Panel.SimplePM3;
using Welnovel.Periphery.TDS2.Properties;

namespace Welnovel.Periphery.TDS2 {
    using Serializer = Welnovel.Panel.Common.Primitives.Helpers.Serializer;
    public class TdsDevice : NotifyPropertyChanged, IPeripheralBusyDevice, IPreStagesDevice, IPeripheralFirmwareRequestingDevice, IPeripheralAutoIncrementingDevice, IParallelAnalysesDevice, IFirmwareSupportPeripheralDevice, ISettingsExportSupportDevice, IModeConfigParamsPeripheralDevice, IPeripheralBusyDeviceWithStateParams
    {
        /// <summary>
        /// Owns the link to the hardware; its State raises the events this device turns into
        /// properties, and it is disposed together with this device.
        /// </summary>
        private readonly InstrumentWrapper _instrument;
        /// <summary>
        /// Latest stage and arm-operation texts taken from the measured parameter values, kept so
        /// BuildState can recompose the status when only one of them changes.
        /// </summary>
        private string _stage;
        private string _armOper;
        /// <summary>
        /// One-shot timer re-armed on each config change; ConfigChanged does nothing while it is
        /// null.
        /// </summary>
        private Timer _configUpdateTimer;

        /// <summary>
        /// One engine per settings object, keyed with the settings' default equality, so the same
        /// settings object yields the same engine and therefore the same stages.
        /// </summary>
        private readonly ConcurrentDictionary<IPeripheralSettings, TdsEngine> _engines =
            new ConcurrentDictionary<IPeripheralSettings, TdsEngine>();

        public readonly ManualResetEvent Occupied = new ManualResetEvent(true);

        /// <summary>
        /// Every handler attached here is detached in Dispose; otherwise the instrument's events
        /// would keep a reference to this device and keep calling its handlers.
        /// </summary>
        public TdsDevice(IPeripheralCommunication communication, string deviceId, string name)
        {
            Communication = communication;
            Id = deviceId;
            Name = name;
            _instrument = new InstrumentWrapper(communication, this);
            _instrument.State.StageChanged += TdsStageChanged;
            _instrument.State.IdleChanged += IdleChanged;
            _instrument.State.ArmOperChnaged += ArmOperChanged;
            _instrument.State.ProgressChanged += ProgressChanged;
            _instrument.State.StageTimeChanged += StageTimeChanged;
            _instrument.State.VersionChanged += VersionChanged;
            _instrument.ConfigChanged += ConfigChanged;
            // Hooks the inner instrument rather than the wrapper, so the serial number is pushed
            // once all parameters have been read.
            _instrument._instrument.AllParametersLoaded += AllParametersLoaded;
        }

        private void VersionChanged(TdsState arg1, string arg2)
        {
            Version = arg2;
        }

        private void StageTimeChanged(TdsState arg1, double arg2)
        {
            BuildState();
        }

        /// <summary>
        /// Values of 99 and above are shown as 0, so a finished run clears the bar: 42 stays 42,
        /// while 99 and 100 both become 0.
        /// </summary>
        private void ProgressChanged(TdsState state, int percents)
        {
            ProgressHelper.Percents = percents >= 99 ? 0 : percents;
        }

        private void ArmOperChanged(TdsState arg1, ArmOper arg2, string arg3, Param param)
        {
            _armOper = ParamValueHelper.GetStringValue(param, p => p.Measured);            
            BuildState();
        }

        /// <summary>
        /// The instrument reports idleness and the panel wants busyness, so the flag is inverted:
        /// idle true gives IsBusy false.
        /// </summary>
        private void IdleChanged(TdsState arg1, bool arg2)
        {
            IsBusy = !arg2;
        }

        private void TdsStageChanged(TdsState arg1, TdsInstrumentStage arg2, string arg3, Param param)
        {
            _stage = ParamValueHelper.GetStringValue(param, p => p.Measured);
            BuildState();
        }

        public void Dispose()
        {
            _instrument.State.StageChanged -= TdsStageChanged;
            _instrument.State.IdleChanged -= IdleChanged;
            _instrument.State.ArmOperChnaged -= ArmOperChanged;
            _instrument.State.ProgressChanged -= ProgressChanged;
            _instrument.State.StageTimeChanged -= StageTimeChanged;
            _instrument.State.VersionChanged -= VersionChanged;
            _instrument.ConfigChanged -= ConfigChanged;
            _instrument._instrument.AllParametersLoaded -= AllParametersLoaded;
            _instrument.Dispose();
        }

        /// <summary>
        /// Only a channel implementing IDirectPeripheralChannel receives the serial number; any
        /// other channel type is skipped.
        /// </summary>
        private void AllParametersLoaded(IInstrument instrument)
        {
            (Communication.Channel as IDirectPeripheralChannel)?.SetSerialNumber(instrument.SerialNumber);
        }

        /// <summary>
        /// Change(1000, 0) runs the callback once, one second later; each further change within
        /// that second pushes it back, so a burst of changes ends in a single update.
        /// </summary>
        private void ConfigChanged(Param obj)
        {
            _configUpdateTimer?.Change(1000, 0);
        }

        public InstrumentWrapper Instrument
        {
            get { return _instrument; }
        }


        public const string ModelPropertyName = "Model";
        private int _model;

        public int Model
        {
            get { return _model; }
            set { SetProperty(ref _model, value, ModelPropertyName); }
        }

        public string Id { get; private set; }
        public string Name { get; private set; }

        public IPeripheralCommunication Communication { get; private set; }

        /// <summary>
        /// The settings must be a TdsSettings or the cast throws; the engine is reused on later
        /// calls, and a missing TDS mode is reported as an exception rather than an empty list.
        /// </summary>
        public IEnumerable<IPanelStage> GetStages(IPeripheralSettings settings)
        {
            TdsEngine engine;
            if (!_engines.TryGetValue(settings, out engine))
            {
                _engines[settings] = engine = new TdsEngine(this, (TdsSettings)settings, Communication);
            }

            if (engine.GetTdsMode() == null)
                throw new Exception(Resources.TdsModeMissing);

            return engine.Stages;
        }

        /// <summary>
        /// Routes the stage back to the engine it carries; anything that is not a TdsStage fails
        /// the cast.
        /// </summary>
        public PeripheralStageExecutionResult Execute(IPanelStage stage)
        {
            return ((TdsStage)stage).Engine.Execute(stage);
        }

        public void InformEvent(GCEvents ev, int startChannel)
        {
        }

        /// <summary>
        /// Start and Stop both halt the instrument and clear DeviceIsWorking before notifying the
        /// engines, so a run begins from a stopped instrument.
        /// </summary>
        public void Start()
        {
            _instrument.Stop();
            DeviceIsWorking = false;
            _engines.ProcessAll(e => e.Value.Start());
        }

        public void Stop()
        {
            _instrument.Stop();
            DeviceIsWorking = false;
            _engines.ProcessAll(e => e.Value.Stop());
        }

        public void Pause()
        {
            _engines.ProcessAll(e => e.Value.Pause());
        }

        public void Resume()
        {
            _engines.ProcessAll(e => e.Value.Resume());
        }

        public event Action<IPeripheralDevice, bool, string> OnMessage;
        /// <summary>
        /// ToArray takes a snapshot of the parameters in the Read or Common category, so the result
        /// does not change if AllParams changes later.
        /// </summary>
        public IEnumerable<Param> GetModeConfig()
        {
            return _instrument.AllParams.Where(p => p.Info.Category.HasFlag(ParamCategory.Read) ||
                                                       p.Info.Category.HasFlag(ParamCategory.Common)).ToArray();
        }

        /// <summary>
        /// Shares the engine cache with GetStages, so the pre-stages and stages of one settings
        /// object come from the same engine; unlike GetStages it does not check for a TDS mode.
        /// </summary>
        public IEnumerable<IPanelStage> GetPreStages(IPeripheralSettings settings)
        {
            TdsEngine engine;
            if (!_engines.TryGetValue(settings, out engine))
            {
                _engines[settings] = engine = new TdsEngine(this, (TdsSettings) settings, Communication);
            }
            return engine.PreSages;
        }

        public string DeviceIsWorkingPropertyName = "DeviceIsWorking";
        private bool _deviceIsWorking;

        public bool DeviceIsWorking
        {
            get { return _deviceIsWorking; }
            set { SetProperty(ref _deviceIsWorking, value, DeviceIsWorkingPropertyName); }
        }

        public string IsBusyPropertyName = "IsBusy";
        private bool _isBusy;

        public bool IsBusy
        {
            get { return _isBusy; }
            set { SetProperty(ref _isBusy, value, IsBusyPropertyName); }
        }

        public string DeviceStatePropertyName = "DeviceState";
        private string _deviceState;

        public string DeviceState
        {
            get { return _deviceState; }
            set { SetProperty(ref _deviceState, value, DeviceStatePropertyName); }
        }

        /// <summary>
        /// Builds the status in two forms: a ready text, and a template filled from
        /// DeviceStateParams. With stage "Heating", CST 12.345 and ArmState 0 the text is "Heating
        /// - 12.35" and the template "{0} - {1}"; with a nonzero ArmState a second line holds the
        /// arm operation, or "{2}" in the template.
        /// </summary>
        private void BuildState()
        {
            var sb = new StringBuilder();
            sb.Append(string.Format("{0} - {1:F2}", _stage, _instrument.State.CST));
            if(_instrument.State.ArmState != 0)
            {
                sb.AppendLine();
                sb.Append(string.Format("{0}", _armOper));
            }

            DeviceState = sb.ToString();

            sb = new StringBuilder();
            // The arm operation is third in the array even when the template does not refer to it.
            DeviceStateParams = new[] {_stage, _instrument.State.CST.ToString("F2"), _armOper};
            sb.Append("{0} - {1}");
            if (_instrument.State.ArmState != 0)
            {
                sb.AppendLine();
                sb.Append("{2}");
            }

            DeviceStateWithParams = sb.ToString();
        }

        public string VersionPropertyName = "Version";
        private string _version;

        public string Version
        {
            get { return _version; }
            set { SetProperty(ref _version, value, VersionPropertyName); }
        }

        public string NeedFirmwareUpgradePropertyName = "NeedFirmwareUpgrade";
        private bool _needFirmwareUpgrade;

        public bool NeedFirmwareUpgrade
        {
            get { return _needFirmwareUpgrade; }
            set { SetProperty(ref _needFirmwareUpgrade, value, NeedFirmwareUpgradePropertyName); }
        }

        public byte[] GetFirmwareBytes()
        {
            return new byte[0];
        }

        /// <summary>
        /// Continues tube numbering from one analysis to the next: an old Tube1 of 7 gives 8, and
        /// 50 stays 50 because the Tube1 setter clamps; settings that are not TdsSettings are left
        /// untouched.
        /// </summary>
        public void Increment(IPeripheralSettings old, IPeripheralSettings @new)
        {
            var fromSetting = old as TdsSettings;
            var toSetting = @new as TdsSettings;

            if (fromSetting == null || toSetting == null)
                return;

            toSetting.Internal.Tube1 = fromSetting.Internal.Tube1 + 1;
        }

        public int MaxParallelsCount
        {
            get { return 2; }
        }

        public void Upload(Param param)
        {
            var fp = param as TdsFirmwareParam;
            if (fp == null)
            {
                return;
            }
            fp.Firmware.Upload();
        }

        public string GetSettings()
        {
            return null;
        }

        /// <summary>
        /// A null bundle changes nothing. Modes are replaced only when the bundle carries at least
        /// one, so an empty list keeps the current modes; then each config parameter copies its
        /// Assigned value onto the instrument's matching parameter.
        /// </summary>
        public void SetSettings(string settings)
        {
            var data = Serializer.DeserializeFromString<TdsSettingsBundle>(settings);
            if (data == null)
                return;

            if (data.Modes.Count > 0)
            {
                _instrument.Modes.Clear();
                foreach (var tdsMode in data.Modes)
                {
                    _instrument.Modes.Add(tdsMode);
                }
            }

            foreach (var param in data.Config.Params)
            {
                _instrument.Params[param].Assigned = param.Assigned;
            }
        }

        public event Action<ISettingsExportSupportDevice, string> OnDataToUI;

        public void DataFromUI(string data)
        {
        }

        protected virtual void RaiseOnDataToUi(string data)
        {
            if (OnDataToUI != null)
            {
                OnDataToUI(this, data);
            }
        }

        /// <summary>
        /// Shape of the string SetSettings reads: the modes to install and a config whose
        /// parameters carry the Assigned values to apply.
        /// </summary>
        public class TdsSettingsBundle
        {
            public TdsModes Modes { get; set; }
            public TdsConfig Config { get; set; }
        }

        /// <summary>
        /// Format template whose placeholders index into DeviceStateParams; BuildState sets both
        /// together.
        /// </summary>
        public string DeviceStateWithParams
        {
            get { return _deviceStateWithParams; }
            set { SetProperty(ref _deviceStateWithParams, value, DeviceStateWithParamsPropertyName); }
        }
        public const string DeviceStateWithParamsPropertyName = "DeviceStateWithParams";

        private string _deviceStateWithParams;

        public string[] DeviceStateParams
        {
            get { return _deviceStateParams; }
            set { SetProperty(ref _deviceStateParams, value, DeviceStateParamsPropertyName); }
        }
        public const string DeviceStateParamsPropertyName = "DeviceStateParams";

        private string[] _deviceStateParams;
    }
}
