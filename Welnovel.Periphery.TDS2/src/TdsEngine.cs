/*
 * Coordinates a sampling device with a chromatograph on the master channel set by the settings'
 * StartChannel, across two panel stages run through Execute. The first stage waits on the device's
 * Occupied gate and resets it. It then sends the configured mode and waits for the sampler to
 * prepare. When the chromatograph is already analysing, it waits a computed time and starts the
 * sampler itself. The second stage starts the sampler, or only waits if DeviceIsWorking shows it
 * already started, then waits for the chromatograph's analysis and sets the gate again. Every wait
 * gives up once Stop is called or _alarms holds any entry, and WaitingInterruptedResult turns that
 * state into the stage result.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Common.Primitives;
using Welnovel.Panel.Common.Primitives.Helpers;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.Panel.Peripheral.Common.Helpers;
using NotifyPropertyChanged = Welnovel.Panel.Peripheral.Common.Helpers.NotifyPropertyChanged;
using Welnovel.Converter.Logger;

namespace Welnovel.Periphery.TDS2 {
  public class TdsEngine : NotifyPropertyChanged {
    private readonly TdsDevice _device;
    private readonly TdsSettings _settings;
    private readonly IPeripheralCommunication _communication;
    private readonly TdsStage _samplePreparationFirst;
    private readonly TdsStage _samplePreparationSecond;
    /// <summary>
    /// Set by Stop and cleared by Start; every wait checks it, and the first stage leaves the gate
    /// set while it is true.
    /// </summary>
    private bool _stopPending;
    private bool _isPaused;

    /// <summary>
    /// Alarms currently raised by the instrument, at most one message per parameter, filled and
    /// emptied by its alarm events; any entry aborts every running wait.
    /// </summary>
    private readonly ConcurrentDictionary<Param, LocalizableString> _alarms = new ConcurrentDictionary<Param, LocalizableString>();

    /// <summary>
    /// The instrument event subscriptions are made once here for the engine's lifetime. The two
    /// stages get this engine and are later told apart in Execute by reference.
    /// </summary>
    public TdsEngine(TdsDevice device, TdsSettings settings, IPeripheralCommunication communication) {
      _device = device;
      _device.Instrument.OnAlarmMessage += OnAlarmMessage;
      _device.Instrument.OnAlarmMessageRemoved += OnAlarmMessageRemoved;
      _device.Instrument.TriggerChanged += OnTriggerChanged;
      _settings = settings;
      _communication = communication;
      _samplePreparationFirst = new TdsStage(Properties.Resources.SamplePreparation1, TdsStageType.WaitIdle, this);
      _samplePreparationSecond = new TdsStage(Properties.Resources.SamplePreparation2, TdsStageType.SamplePreparing, this);
    }

    /// <summary>
    /// Forwards each trigger value from the instrument unchanged to the master's SetSuperReady on
    /// the configured start channel.
    /// </summary>
    private void OnTriggerChanged(int val) {
      _communication.Master.SetSuperReady(_settings.StartChannel, val);
    }

    internal TdsSettings Settings {
      get { return _settings; }
    }

    /// <summary>
    /// Drops the alarm for that parameter, and TryRemove does nothing when none is held; once the
    /// dictionary is empty, waits no longer abort on alarms.
    /// </summary>
    private void OnAlarmMessageRemoved(Param param) {
      LocalizableString v;
      _alarms.TryRemove(param, out v);
    }

    /// <summary>
    /// Attached only while the second stage runs; it asks the master to start the analysis on the
    /// start channel when no chromatograph is connected.
    /// </summary>
    private void OnInjected() {
      // Если ГХ на линии не требуется эмитировать сигнал "Старт"
      if (_communication.Master.GetIsGcConnected()) {
        return;
      }

      _device.Communication.Master.StartAnalysis(_settings.StartChannel, _device);
    }

    /// <summary>
    /// Adds or overwrites the message for this parameter, so a repeated alarm replaces the older
    /// text instead of adding a second entry.
    /// </summary>
    private void OnAlarmMessage(Param param, LocalizableString message) {
      _alarms[param] = message;
    }

    /// <summary>
    /// Drops alarms left from an earlier run and clears the stop flag, so waits can proceed again.
    /// </summary>
    public void Start() {
      var isGcConnected = _communication.Master.GetIsGcConnected();
      _alarms.Clear();
      _stopPending = false;
      _isPaused = false;
    }

    /// <summary>
    /// Clearing alarms makes WaitingInterruptedResult report Stopped rather than an alarm result.
    /// Setting Occupied wakes a first stage blocked on the gate, and with the flag set that stage
    /// will not reset it again.
    /// </summary>
    public void Stop() {
      _stopPending = true;
      _alarms.Clear();
      _device.Occupied.Set();
    }

    public void Pause() {
      _isPaused = true;
    }

    public void Resume() {
      _isPaused = false;
    }

    /// <summary>
    /// Yields only the first stage, and Stages yields only the second; the first must run before
    /// the second, because the gate the first resets is set again by the second.
    /// </summary>
    internal IEnumerable<TdsStage> PreSages {
      get {
        yield return _samplePreparationFirst;
      }
    }

    internal IEnumerable<TdsStage> Stages {
      get {
        yield return _samplePreparationSecond;
      }
    }


    /// <summary>
    /// Runs one of the two stages and blocks the calling thread until it finishes, is stopped or an
    /// alarm arrives. Any wait that returns false ends the stage with WaitingInterruptedResult.
    /// </summary>
    public PeripheralStageExecutionResult Execute(IPanelStage stage) {
      // The shared result starts as Success with an empty message, and only the no-analysis paths
      // change it.
      var res = new PeripheralStageExecutionResult {Message = "", Result = PeripheralExecutionResult.Success};

      if (stage == _samplePreparationFirst) {
        try {
          // Blocks until the previous run has released the device; Stop also sets the gate and so
          // wakes this call.
          _device.Occupied.WaitOne();
          // With a stop pending the gate is left set, so a later call does not block on a run that
          // is being abandoned.
          if (!_stopPending) _device.Occupied.Reset();

          // Стираем предыдущие ошибки
          _alarms.Clear();
          EventsLogger.Info(this, "Ожидаем ТДС Idle");
          if (!WaitDeviceIdle()) return WaitingInterruptedResult();
          // Catches a stop that arrives after the idle wait has already succeeded.
          if (_stopPending) return WaitingInterruptedResult();

          // RunConfig always reports true, so a failure here comes from RunMode: no mode with the
          // configured id, or the instrument not accepting it. The gate is released before the
          // failure is returned.
          if (!RunConfig() || !RunMode()) {
            EventsLogger.Info(this, "Нет подтверждения RunMethod от ТДС");
            _device.Occupied.Set();
            return new PeripheralStageExecutionResult {
              Message = Properties.Resources.MethodTransferError,
              Result = PeripheralExecutionResult.EquipmentFailure
            };
          }

          EventsLogger.Info(this, "Ожидаем начало подготовки");
          // The sampler must first report Preparing and then Ready; either wait can be cut short.
          if (!WaitForStage(TdsInstrumentStage.Preparing)) return WaitingInterruptedResult();
          EventsLogger.Info(this, "Ожидаем готовность");
          if (!WaitForStage(TdsInstrumentStage.Ready)) return WaitingInterruptedResult();

          // Only when the chromatograph is already in Analysis does this stage start the sampler
          // itself; otherwise it returns Success with the gate still reset, and the second stage
          // does the start.
          if (_communication.Master.GetStage(_settings.StartChannel) == (int)InstrumentStage.Analysis) {
            EventsLogger.Info(this, "Хроматограф в анализе рассчитываем время ожидания и ждём.");
            // Example: analysis 30, elapsed 10, delay 2, purge 1, desorption 5 gives 16;
            // WaitForTime returns false if a stop or alarm comes first.
            var waitingTime = CalcWaitingTime();
            EventsLogger.Info(this, "Ожидаем {0} мин.", waitingTime);
            if (!WaitHelper.WaitForTime(waitingTime, IsWaitingNotNecessary)) {
              return WaitingInterruptedResult();
            }
            if (!StartTds()) {
              _device.Occupied.Set();
              _device.DeviceIsWorking = false;
              return new PeripheralStageExecutionResult {Message = "Отмена ввода из трубки", Result = PeripheralExecutionResult.EquipmentFailure};
            }
            // Tells the second stage that the sampler is already running, so it takes the branch
            // that only waits.
            _device.DeviceIsWorking = true;
            EventsLogger.Info(this, "Занял устройство");
            // Waits for the current chromatograph run to leave Analysis; the second stage then
            // waits for the next Analysis. On interruption the flag is cleared so a later second
            // stage does not take the waiting branch.
            if (!WaitForInstrumentStage(s => s != InstrumentStage.Analysis)) {
              _device.DeviceIsWorking = false;
              return WaitingInterruptedResult();
            }
          } else {
            return res;
          }
        } finally {
          // The device is released here when a stop or an alarm makes the interrupted result other
          // than Success. On the path that starts the sampler, Occupied stays reset until the second
          // stage's finally sets it.
          if (WaitingInterruptedResult().Result != PeripheralExecutionResult.Success) {
            _device.Occupied.Set();
            EventsLogger.Info(this, "Освободил устройство");
          }
        }
      }
      if (stage == _samplePreparationSecond) {
        // True only when the first stage started the sampler and was not interrupted afterwards.
        if (_device.DeviceIsWorking) {
          EventsLogger.Info(this, "Выставлен флаг DeviceWorking просто ожидаем старта");
          try {
            EventsLogger.Info(this, "Injected +=");
            // Detached again in finally; without that, every run would add another handler and
            // each injection would request the start once per run so far.
            _device.Instrument.Injected += OnInjected;
            // && binds tighter than ||, so this succeeds when the sampler reports Analysis, or
            // when the device's channel is disconnected and the master reports Analysis on the
            // start channel.
            if (!WaitHelper.Wait(() => _device.Instrument.State.Stage == TdsInstrumentStage.Analysis || !_device.Communication.Channel.IsConnected && _communication.Master.GetStage(_settings.StartChannel) == (int)InstrumentStage.Analysis, 1000, IsWaitingNotNecessary)) return WaitingInterruptedResult();
            var lastMode = _device.Instrument.GetLastMode();
            // Conditioning and trap cleaning run no analysis, so the stage ends as NoAnalysis and
            // does not wait for the chromatograph.
            if (lastMode != null && (lastMode.Mode == TdsWorkMode.Conditioning || lastMode.Mode == TdsWorkMode.TrapCleaning)) {
              res.Result = PeripheralExecutionResult.NoAnalysis;
              res.Message = "Проведение анализа не требуется. Работает режим {0}";
              res.MessageParams = new object[] {TypeDescriptor.GetConverter(typeof (TdsWorkMode)).ConvertToString(lastMode.Mode)};
              return res;
            }
            // Otherwise the stage ends only when the chromatograph on the start channel reports
            // Analysis.
            if (!WaitForInstrumentStage(s => s == InstrumentStage.Analysis)) return WaitingInterruptedResult();
            return res;
          } finally {
            // Every exit of this branch, interrupted or not, clears DeviceIsWorking and sets the
            // gate, ending the hold taken by the first stage.
            EventsLogger.Info(this, "Injected -=");
            _device.Instrument.Injected -= OnInjected;
            _device.DeviceIsWorking = false;
            _device.Occupied.Set();
            EventsLogger.Info(this, "Освободил устройство");
          }
        } else {
          // This wait is outside the try, so on interruption the gate is set here by hand.
          if (!WaitForStage(TdsInstrumentStage.Ready)) {
            _device.Occupied.Set();
            return WaitingInterruptedResult();
          }
          _device.DeviceIsWorking = true;
          try {
            EventsLogger.Info(this, "Injected +=");
            _device.Instrument.Injected += OnInjected;
            if (!StartTds()) return new PeripheralStageExecutionResult {Message = "Отмена ввода из трубки", Result = PeripheralExecutionResult.EquipmentFailure};
            _device.DeviceIsWorking = true;
            var lastMode = _device.Instrument.GetLastMode();
            if (lastMode != null && (lastMode.Mode == TdsWorkMode.Conditioning || lastMode.Mode == TdsWorkMode.TrapCleaning)) {
              res.Result = PeripheralExecutionResult.NoAnalysis;
              res.Message = "Проведение анализа не требуется. Работает режим {0}";
              res.MessageParams = new object[] {TypeDescriptor.GetConverter(typeof (TdsWorkMode)).ConvertToString(lastMode.Mode)};
              // The sampler must get back to Waiting before NoAnalysis is returned and the gate
              // is released.
              if (!WaitForStage(TdsInstrumentStage.Waiting)) return WaitingInterruptedResult();
              return res;
            }
            // The sampler must reach Analysis first, then the chromatograph on the start channel.
            if (!WaitForStage(TdsInstrumentStage.Analysis)) return WaitingInterruptedResult();
            if (!WaitForInstrumentStage(s => s == InstrumentStage.Analysis)) return WaitingInterruptedResult();
            return res;
          } finally {
            EventsLogger.Info(this, "Injected -=");
            _device.Instrument.Injected -= OnInjected;
            _device.DeviceIsWorking = false;
            _device.Occupied.Set();
            EventsLogger.Info(this, "Освободил устройство");
          }
        }
      } else {
        // Stages other than this engine's two are reported as Success without doing anything.
        return res;
      }
    }

    /// <summary>
    /// Sends Start to the instrument and logs it, and reports true in every case.
    /// </summary>
    private bool StartTds() {
      EventsLogger.Info(this, "Стартруем ТДС");
      _device.Instrument.Start();
      return true;
    }

    /// <summary>
    /// Reads the master's stage for the start channel as an int, casts it to InstrumentStage and
    /// tests it with the given predicate; callers treat false as an interrupted wait.
    /// </summary>
    private bool WaitForInstrumentStage(Func<InstrumentStage, bool> stage) {
      return WaitHelper.Wait(() => stage((InstrumentStage)(_communication.Master.GetStage(_settings.StartChannel))), 1000, IsWaitingNotNecessary);
    }

    private bool WaitDeviceIdle() {
      return WaitHelper.Wait(() => _device.Instrument.State.Idle, 1000, IsWaitingNotNecessary);
    }

    private bool WaitForStage(TdsInstrumentStage stage) {
      return WaitHelper.Wait(() => _device.Instrument.State.Stage == stage, 1000, IsWaitingNotNecessary);
    }

    private bool WaitDeviceNotWorking() {
      return WaitHelper.Wait(() => !_device.DeviceIsWorking, 1000, IsWaitingNotNecessary);
    }

    /// <summary>
    /// True once Stop has been called or any alarm is held; every wait here gets this as its abort
    /// check, so a single alarm ends all of them.
    /// </summary>
    private bool IsWaitingNotNecessary() {
      return _stopPending || _alarms.Any();
    }

    /// <summary>
    /// With no stop and no alarms it returns a fresh result with nothing set. A stop gives Stopped
    /// with the user message. Alarms, checked second, overwrite the result and message, so an alarm
    /// takes precedence over a stop.
    /// </summary>
    private PeripheralStageExecutionResult WaitingInterruptedResult() {
      var res = new PeripheralStageExecutionResult();
      if (_stopPending) {
        res.Result = PeripheralExecutionResult.Stopped;
        res.Message = Properties.Resources.InterruptedByUser;
      }
      if (_alarms.Any()) {
        res.Result = CheckAlarms();
        var paramNum = 0;
        // Single-digit placeholders are renumbered in order of appearance with one counter across
        // all alarms, so "A {0}" and "B {0} {1}" become "A {0}; B {1} {2}", indexing the
        // parameters laid end to end.
        res.Message = string.Join("; ", _alarms.Select(a => Regex.Replace(a.Value.Str, @"\{\d\}", d => string.Format("{{{0}}}", paramNum++))));
        // Parameters are concatenated in the same alarm order, so each renumbered placeholder
        // lines up with its own alarm's value.
        res.MessageParams = _alarms.Select(a => a.Value.Params).SelectMany(a => a).ToArray();
      }
      return res;
    }

    /// <summary>
    /// The first TDSA/Error alarm with an int value decides; failing that, a TDSA/ArmError alarm
    /// decides. A Nothing value gives Success and every other value gives EquipmentFailure.
    /// </summary>
    private PeripheralExecutionResult CheckAlarms() {
      var tdsError = _alarms.FirstOrDefault(a => a.Key.Id.DeviceId == "TDSA" && a.Key.Id.ParamId == "Error");
      // FirstOrDefault over the dictionary yields a pair with a null key when no alarm matches.
      if (tdsError.Key != null) {
        // The measured value is used, falling back to the assigned one when it is null.
        var measured = tdsError.Key.Measured ?? tdsError.Key.Assigned;
        if (measured is int) {
          switch ((TdsErrorAlarms)measured) {
            case TdsErrorAlarms.Nothing:
              return PeripheralExecutionResult.Success;
            case TdsErrorAlarms.TrapFatalError:
              return PeripheralExecutionResult.EquipmentFailure;
            case TdsErrorAlarms.ValveFatalError:
              return PeripheralExecutionResult.EquipmentFailure;
            case TdsErrorAlarms.TubeFatalError:
              return PeripheralExecutionResult.EquipmentFailure;
            case TdsErrorAlarms.LineFatalError:
              return PeripheralExecutionResult.EquipmentFailure;
            case TdsErrorAlarms.AuxFatalError:
              return PeripheralExecutionResult.EquipmentFailure;
            case TdsErrorAlarms.BubblerFatalError:
              return PeripheralExecutionResult.EquipmentFailure;
            case TdsErrorAlarms.VialFatalError:
              return PeripheralExecutionResult.EquipmentFailure;
            case TdsErrorAlarms.ContSensorFatalError:
              return PeripheralExecutionResult.EquipmentFailure;
            case TdsErrorAlarms.NoCarrierGas:
              return PeripheralExecutionResult.EquipmentFailure;
            case TdsErrorAlarms.NoBlowingGas:
              return PeripheralExecutionResult.EquipmentFailure;
            case TdsErrorAlarms.NoWasteGas:
              return PeripheralExecutionResult.EquipmentFailure;
            case TdsErrorAlarms.NoTightness:
              return PeripheralExecutionResult.EquipmentFailure;
            case TdsErrorAlarms.ValveSetupError:
              return PeripheralExecutionResult.EquipmentFailure;
            case TdsErrorAlarms.ManipulatorIsInInitializingState:
              return PeripheralExecutionResult.EquipmentFailure;
            case TdsErrorAlarms.ProtectionActivated:
              return PeripheralExecutionResult.EquipmentFailure;
            case TdsErrorAlarms.TemperaturesChanged:
              return PeripheralExecutionResult.EquipmentFailure;
            case TdsErrorAlarms.GasesChanged:
              return PeripheralExecutionResult.EquipmentFailure;
            case TdsErrorAlarms.CranesChanged:
              return PeripheralExecutionResult.EquipmentFailure;
            case TdsErrorAlarms.ValvesChanged:
              return PeripheralExecutionResult.EquipmentFailure;
            case TdsErrorAlarms.CaseFanNotWork:
              return PeripheralExecutionResult.EquipmentFailure;
            case TdsErrorAlarms.TrapFanNotWork:
              return PeripheralExecutionResult.EquipmentFailure;
            case TdsErrorAlarms.SoftAndPowerModuleMismatch:
              return PeripheralExecutionResult.EquipmentFailure;
            case TdsErrorAlarms.ModuleProgrammingError:
              return PeripheralExecutionResult.EquipmentFailure;
            case TdsErrorAlarms.GlobalSoftCenterError:
              return PeripheralExecutionResult.EquipmentFailure;
            case TdsErrorAlarms.FilterChangeRequired:
              return PeripheralExecutionResult.EquipmentFailure;
            case TdsErrorAlarms.TrapChangeRequired:
              return PeripheralExecutionResult.EquipmentFailure;
            case TdsErrorAlarms.PowerModuleError:
              return PeripheralExecutionResult.EquipmentFailure;
            case TdsErrorAlarms.ManipulatorError:
              return PeripheralExecutionResult.EquipmentFailure;
            case TdsErrorAlarms.EngineSensorNotDefined:
              return PeripheralExecutionResult.EquipmentFailure;
            case TdsErrorAlarms.TemperatureSensorDisappeared:
              return PeripheralExecutionResult.EquipmentFailure;
            case TdsErrorAlarms.UnknownPowerModuleError:
              return PeripheralExecutionResult.EquipmentFailure;
            default:
              return PeripheralExecutionResult.EquipmentFailure;
          }
        }
      }
      // Reached when there is no Error alarm or its value is not an int.
      var armError = _alarms.FirstOrDefault(a => a.Key.Id.DeviceId == "TDSA" && a.Key.Id.ParamId == "ArmError");
      if (armError.Key != null) {
        var measured = armError.Key.Measured ?? armError.Key.Assigned;
        if (measured is int) {
          switch ((TdsArmError)measured) {
            case TdsArmError.Nothing:
              return PeripheralExecutionResult.Success;
            case TdsArmError.ReplaceGasLineRubberSeal:
              return PeripheralExecutionResult.EquipmentFailure;
            case TdsArmError.LossTubeFromGripWhileDriving:
              return PeripheralExecutionResult.EquipmentFailure;
            case TdsArmError.ThereisNoTubeInGrip:
              return PeripheralExecutionResult.EquipmentFailure;
            case TdsArmError.InterferenceInTubeMountingPosition:
              return PeripheralExecutionResult.EquipmentFailure;
            case TdsArmError.ManipulatorLiftLock:
              return PeripheralExecutionResult.EquipmentFailure;
            case TdsArmError.ErrorMovingTubeSeal:
              return PeripheralExecutionResult.EquipmentFailure;
            case TdsArmError.LockTheMovementOfTheTubeFromTheThermostat:
              return PeripheralExecutionResult.EquipmentFailure;
            case TdsArmError.UnknownError:
              return PeripheralExecutionResult.EquipmentFailure;
            default:
              return PeripheralExecutionResult.EquipmentFailure;
          }
        }
        // An ArmError alarm with a non-int value still counts as an equipment failure.
        return PeripheralExecutionResult.EquipmentFailure;
      }
      // Alarms other than these two, or an Error alarm whose value is not an int, count as an
      // equipment failure too.
      return PeripheralExecutionResult.EquipmentFailure;
    }

    /// <summary>
    /// Reports success without sending anything, so RunMode is the only check on the method
    /// transfer.
    /// </summary>
    private bool RunConfig() {
      return true;
    }

    /// <summary>
    /// Blocks the calling thread for three seconds, then looks up the configured mode. With none it
    /// logs and returns false; otherwise it sets both tube numbers from settings on that mode and
    /// returns whether the instrument accepted it.
    /// </summary>
    private bool RunMode() {
      Thread.Sleep(3000);
      var tdsMode = GetTdsMode();
      if (tdsMode == null) {
        EventsLogger.Debug(this, "Отсутствует режим ТДА", _settings.Internal.Mode);
        return false;
      }
      tdsMode.TubeN = _settings.Internal.Tube1;
      tdsMode.RsrTubeN = _settings.Internal.Tube2;
      return _device.Instrument.RunMode(tdsMode);
    }

    /// <summary>
    /// First of the instrument's modes whose Id equals the configured mode id, or null when none
    /// matches; RunMode and CalcWaitingTime both stop early on null.
    /// </summary>
    internal TdsMode GetTdsMode() {
      return _device.Instrument.Modes.FirstOrDefault(m => m.Id == _settings.Internal.Mode);
    }

    //Расчёт времени ожидания:
    //  Длительность анализа ГХ
    //  -Анализ уже идёт
    //  +Задержка
    //  -Тпрод
    //  -Тдес
    private double CalcWaitingTime() {
      // Returns 0 when the chromatograph is not in analysis or the configured mode is missing.
      if (_communication.Master.GetStage(_settings.StartChannel) != (int)InstrumentStage.Analysis) {
        return 0;
      }
      double analysisTime = _communication.Master.GetAnalysisTime(_settings.StartChannel);
      double stageTime = _communication.Master.GetStageTime(_settings.StartChannel);
      double delay = _settings.Internal.Delay;
      var tdsMode = GetTdsMode();
      if (tdsMode == null) {
        return 0;
      }
      double purgeTime = tdsMode.TimeEP;
      double desorptionTime = tdsMode.TimeED;
      EventsLogger.Info(this, "Расчёт времени ожидания Длительность анализа({0}) - Анализ уже идёт({1}) + Задержка({2}) - Время продувки({3}) - Время Десорбции({4})", analysisTime, stageTime, delay, purgeTime, desorptionTime);
      // Clamped at zero: with analysis 30, elapsed 28, delay 2, purge 1 and desorption 5 the sum
      // is -2, so the wait is 0.
      return Math.Max(0, analysisTime - stageTime + delay - purgeTime - desorptionTime);
    }
  }
}
