/*
 * Runs a headspace sampler as a planner peripheral. ProcessVials checks each series of vial
 * settings and stores it in _queueVials under its series index. GetPreStages and GetStages give
 * the planner one Preparing stage and one Sampling stage per vial, and Execute blocks on each
 * stage until the background worker, the Preparer and the vial's Stage settle the outcome. The
 * first pre stage of a series starts Bg with the series key; its DoWork steps compile the queue,
 * play the compiled sequence through the Player over HSConnection, then mark unfinished vials
 * failed and reset. These threads share _queueVials, Vials, CompiledResult, _isSeriesStarted and
 * inWork, and _evFree lets StopPlanner wait for the worker to exit. ErrorVial recompiles a series
 * from the current device time and replays only the part of the sequence still ahead.
 */
#region References
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Panel.Common;
using Welnovel.Panel.Peripheral.Common;
using Welnovel.PeripheryPlugin.Common;
using Welnovel.Periphery.ASCommon;
using Welnovel.Periphery.ASCommon.Helpers;
using Welnovel.Periphery.ASHS;
using Welnovel.Periphery.ASHS.Properties;
using Welnovel.Periphery.SequencePlayer;
#endregion

namespace Welnovel.Periphery.ASHS
{
  /// <summary>
  /// Implements both the pre-stage and the parallel device interfaces, so the planner gets a
  /// Preparing stage and a Sampling stage for each vial, and Execute may be entered for several
  /// vials at once.
  /// </summary>
  public class HSDevice : HSDeviceBase<HSMethod, HSMethod, HSConfig>, IPreStagesDevice, IParallelPeripheralDevice
  {
    public const int DeviceNumber = 9;

    /// <summary>
    /// Backing field for the HSConnection property, which creates the connection on first access.
    /// </summary>
    private HSConnection _hsConnection;
    /// <summary>
    /// Hex text of the last state cadr, kept so that repeated identical state frames collapse into
    /// one log entry.
    /// </summary>
    private string _lastStateCadr;
    /// <summary>
    /// Set before the worker is launched and inside DoWork, cleared in RunWorkerCompleted;
    /// Execute's wait loops poll it.
    /// </summary>
    internal bool inWork;
    /// <summary>
    /// Set by OnStart and cleared by StopPlanner; Execute launches the worker only while it is
    /// true.
    /// </summary>
    private bool planStarted;

    /// <summary>
    /// Vial array of the last successful compile per series index, written by CompileVials and read
    /// by DoWork and ErrorVial.
    /// </summary>
    public Dictionary<int, IHSVial[]> Vials;
    /// <summary>
    /// Compiler result per series index; SendDiagramData reads its TimeLine ranges.
    /// </summary>
    public Dictionary<int, OptimizeResult<IHSVial>> CompiledResult;

    /// <summary>
    /// Manual-reset event that starts signalled. DoWork resets it and RunWorkerCompleted sets it,
    /// so StartPlanner and StopPlanner block while the worker runs.
    /// </summary>
    private System.Threading.EventWaitHandle _evFree;
    /// <summary>
    /// Does nothing when the connection reports the wrong device type. A valid series is enqueued
    /// and compiled at once only if no series is running or the planner is stopped. An invalid
    /// series is removed from the queue, so stale vials are not executed.
    /// </summary>
    public void ProcessVials(IEnumerable<IPeripheralSettings> vials, int eventIndex)
    {
      if (!HSConnection.IsCorrectDevice)
      {
        return;
      }
      if (IsCompilableSeries(vials, eventIndex))
      {
        Enqueue(vials, _isSeriesStarted == false || !isPlannerStarted, eventIndex);
      }
      else
      {
        Dequeue(eventIndex);
      }
    }

    /// <summary>
    /// Accepts a series only if its first HSSettings has a method, the vial numbers are unique and
    /// every vial uses that same method id. A rejected series is reported through the device state
    /// with a one-based series number: eventIndex 0 is shown as "1".
    /// </summary>
    private bool IsCompilableSeries(IEnumerable<IPeripheralSettings> vials, int eventIndex)
    {
      var hsSettingsList = vials.Where(a => a is HSSettings).OfType<HSSettings>();
      var method = hsSettingsList?.FirstOrDefault()?.Method?.Id;
      if (method == null) // Нет метода - нет анализа
      {
        return false;
      }
      // Deferred query: it is enumerated again by both Distinct().Count() and Count().
      var vialNumbers = hsSettingsList.Select(v => v.VialNumber);
      // The state message is cleared only while no series runs, so a running series keeps its
      // messages.
      if (!_isSeriesStarted)
      {
        ClearDeviceState();
      }
      // For example, vial numbers 3, 5, 3 give 2 distinct values against 3 in total, so the series
      // is rejected.
      if (vialNumbers.Distinct().Count() < vialNumbers.Count())
      {
        BuildDeviceState(Resources.IsCompilableSeries_Identical_Vials, (eventIndex + 1).ToString());  //"Нет возможности запустить процесс, т.к. в серии {0} есть виалы с одинаковыми номерами"
        return false;
      }
      // Исполняем ПЕРВУЮ виалу из очереди, только если все виалы в серии на общем метода
      if (hsSettingsList.All(v => v.Method?.Id == method))
      {
        return true;
      }
      BuildDeviceState(Resources.IsCompilableSeries_Different_Methods, (eventIndex + 1).ToString());  //"Нет возможности запустить процесс, т.к. в серии {0} есть разные методы"
      return false;
    }

    protected override void RegisterConfig(HSConfig config)
    {
      RegisterBaseConfig(config);
    }

    /// <summary>
    /// _curTime starts at -1, so the first SendCurTime with any other time always sends. The event
    /// starts signalled because no worker exists yet.
    /// </summary>
    public HSDevice(IPeripheralCommunication channel, string deviceId, string name, IPeripheralStorage storage) : base(channel, deviceId, name, storage)
    {
      _curTime = -1;
      _evFree = new System.Threading.ManualResetEvent(true);
      _queueVials = new Dictionary<int, List<HSPanelStage>>();
      Vials = new Dictionary<int, IHSVial[]>();
      CompiledResult = new Dictionary<int, OptimizeResult<IHSVial>>();
      Config = new HSConfig();
      StaticLog.LogInfo("\t=>\tCREATE HSDevice");
      Config.PropertyChanged += Config_PropertyChanged;
    }
    /// <summary>
    /// Pushes the diagram of the series that was just compiled to the UI.
    /// </summary>
    private void HSDevice_VialsCompiled(int seriesIdx)
    {
      SendDiagramData(seriesIdx);
    }

    /// <summary>
    /// Lazily created; CreateConnection subscribes all handlers, so each access shares one wired
    /// instance.
    /// </summary>
    public HSConnection HSConnection => _hsConnection ?? (_hsConnection = CreateConnection());

    /// <summary>
    /// Series whose pre stage ran last; the post stage checks whether this series' queue is empty.
    /// </summary>
    public int ActiveSeriesIndex { get; private set; }

    /// <summary>
    /// While the planner runs, it throws on a wrong device type and checks the settings against
    /// Config. It then returns an empty list if no queued series is found, throws on duplicate vial
    /// numbers in the series, and otherwise returns one Sampling stage.
    /// </summary>
    public override IEnumerable<IPanelStage> GetStages(IPeripheralSettings settings)
    {
      var set = (HSSettings)settings;
      if (isPlannerStarted)
      {
        if (!HSConnection.IsCorrectDevice)
        {
          throw new PeripheryException(Welnovel.Periphery.AS2M.Properties.Resources.AS2DeviceBase_Check_Несоответствующий_тип_устройства);
        }
        set.Check(set, Config);
      }
      // FirstOrDefault over the dictionary yields a default pair with Key 0 when no series holds
      // this Id, so the lookup falls back to series 0 if that series exists.
      var ind = _queueVials.FirstOrDefault(ser => ser.Value.FirstOrDefault(st => st.Settings.Id == set.Id) != null).Key;
      var vials = _queueVials.ContainsKey(ind) ? _queueVials[ind].Select(item => item.Settings.VialNumber) : null;
      if (vials == null)
      {
        LogInfo2File("GetStages: vial={0} empty _queueVials", set.VialNumber);
        return Enumerable.Empty<IPanelStage>();
      }
      if (vials != null && vials.Distinct().Count() < vials.Count())
      {
        throw new PeripheryException(Resources.Error_SameVialsInSequence);//Виалы в серии, не должны повторяться
      }
      LogInfo2File("HSDevice.GetStages settings= '{0}' ('{1}')", settings, Id);
      return new[]
      {
          new HSPanelStage((HSSettings)settings, PanelStageType.Sampling)
      };
    }

    /// <summary>
    /// A pre stage waits for the worker to start the series and for the vial to be loaded. A post
    /// stage waits for the planner's result on the GH start. Each path maps the vial's Stage and
    /// Error to a PeripheralStageExecutionResult.
    /// </summary>
    public override PeripheralStageExecutionResult Execute(IPanelStage stage)
    {
      var hsStage = (HSPanelStage)stage;
      HSSettings stageSettings = hsStage.Settings;
      // The same default-pair rule applies: when no series holds the vial, series.Key is 0 and
      // series.Value is null.
      var series = _queueVials.FirstOrDefault(ser =>
        ser.Value.FirstOrDefault(st => st.Settings.Id == stageSettings.Id) != null);
      // A missing or empty queue fails only the pre stage, which returns AnalysisMissing and
      // clears the device state.
      if (!IsCompilableQueue(series.Key) && hsStage.IsPreStage)
      {
        LogInfo2File("Execute: Некомпилируемая серия. Виала {0} ({1})", stageSettings.VialNumber, stageSettings.Id);
        ClearDeviceState();
        return new PeripheralStageExecutionResult { Result = PeripheralExecutionResult.AnalysisMissing, Message = Resources.Error_Uncompiled_Series };
      }

      string devId = "ASHS";
      if (hsStage.IsPreStage) //--- Этап подготовки к анализу ------------------------
      {
        ActiveSeriesIndex = series.Key;

        LogInfo2File("Execute: Этап подготовки для виалы {0}", stageSettings.VialNumber);
        LogInfo2File("Execute: Виала {0}. isSeriesStarted = {1}. IsBusy = {2}. Bg.IsBusy = {3}. inWork = {4}", stageSettings.VialNumber, _isSeriesStarted, IsBusy, Bg.IsBusy, inWork);
        // Because && binds tighter than ||, this waits whenever the connection is busy, and also
        // while no series has started and the device, the worker or inWork is busy.
        while (!_isSeriesStarted && (IsBusy || Bg.IsBusy || inWork) || HSConnection.IsBusy)
        {
          System.Threading.Thread.Sleep(50);
        }
        // The lock lets only one of the parallel Execute calls launch the worker. inWork is set
        // inside the lock, so the other calls skip the launch.
        lock (this)
        {
          if (!Bg.IsBusy && isPlannerStarted && planStarted && !inWork)
          {
            inWork = true;
            Bg.RunWorkerAsync((int)series.Key);
            LogInfo2File("Execute: Запустили серию {0} в работу. Виала {1}", series.Key + 1, stageSettings.VialNumber);
          }
        }

        // Ждем готовности виалы к переключению клапана для отправки метода
        while (series.Value?.Count > 1 && !Preparer.IsQueuePrepared(stageSettings.StartChannel))
        {
          // Polled every 50 ms; for a series of one vial the Preparer readiness check is skipped.
          System.Threading.Thread.Sleep(50);
        }
        LogInfo2File("Execute: Ожидание готовности виалы {0} ({1})", stageSettings.VialNumber, stageSettings.Id);

        // Ждём пока перестанет быть busy контроллер этапа или по бэкграунду завершится компиляция и старт процесса
        while (InWork(hsStage))
        {
          // Leaves the wait once the worker is idle, even if the vial is still queued.
          if (!Bg.IsBusy && !inWork)
          {
            break;
          }
          System.Threading.Thread.Sleep(50);
        }
        LogInfo2File("Execute: Виала {0} готова для отправки метода. Состояние виалы - {1}", stageSettings.VialNumber, stageSettings.Stage);
        // Waits out Started and StartFailed, then Unknown, while the planner runs, so the switch
        // sees a settled stage unless the planner stopped.
        while (isPlannerStarted && (stageSettings.Stage == HSVialStage.Started || stageSettings.Stage == HSVialStage.StartFailed))
        {
          System.Threading.Thread.Sleep(50);
        }
        while (isPlannerStarted && stageSettings.Stage == HSVialStage.Unknown)
        {
          System.Threading.Thread.Sleep(50);
        }
        if (!isPlannerStarted)
        {
          return new PeripheralStageExecutionResult { Result = PeripheralExecutionResult.NoAnalysis };
        }

        // Loaded gives Success, Missed gives AnalysisMissing and Failure gives EquipmentFailure.
        // Any other stage falls through to a connection reset and a plain Success.
        switch (stageSettings.Stage)
        {
          case HSVialStage.Unknown:
            return new PeripheralStageExecutionResult { Result = PeripheralExecutionResult.NoAnalysis };
          case HSVialStage.Loaded:
            return new PeripheralStageExecutionResult { Result = PeripheralExecutionResult.Success, Message = Properties.Resources.Execute_PreStage_Result_Loaded, MessageParams = new[] { devId, $"{stageSettings.VialNumber}" } }; //"{0}:Виал{1} загружен."
          case HSVialStage.Missed: //--- Ошибка ---
            return new PeripheralStageExecutionResult { Result = PeripheralExecutionResult.AnalysisMissing, Message = Properties.Resources.Execute_PreStage_Result_Missed, MessageParams = new[] { devId, $"{stageSettings.VialNumber}" } };  //"{0}:Виала {1} пропущена"
          case HSVialStage.Failure:
            return new PeripheralStageExecutionResult { Result = PeripheralExecutionResult.EquipmentFailure, Message = Properties.Resources.Execute_PreStage_Result_Failure, MessageParams = new[] { devId, $"{stageSettings.VialNumber}" } };  //"{0}:Виала {1} не загружен"
        }

        HSConnection.Reset();
        return new PeripheralStageExecutionResult { Result = PeripheralExecutionResult.Success };
      }
      else
      {
        
        LogInfo2File("Execute: Этап после применения метода ГХ для виалы {0}. Состояние виалы - {1}", stageSettings.VialNumber, stageSettings.Stage);
        // Hands the vial's method and number to the base before waiting for the result.
        SetRunningMethod(hsStage.Settings?.Method, stageSettings.VialNumber);

        // ждём, когда планировшик переключит состояние
        WaitForPostStageResult(stageSettings);

        List<HSPanelStage> activeQueue;
        // When FreeVialToSendMethod has emptied the active series, the started flag is cleared, so
        // the next ProcessVials can compile straight away.
        if (!_queueVials.TryGetValue(ActiveSeriesIndex, out activeQueue) || activeQueue.Count == 0)
        {
          LogInfo2File("Execute: Виал в очереди нет. Сбрасываем флаг запущенной серии.");
          _isSeriesStarted = false;
        }

        // Started gives Success, a DeviceNotReady error gives AnalysisMissing, Failure gives
        // EquipmentFailure with the pre-stage message, and anything else (StartFailed, or the
        // planner stopped) gives AnalysisMissing.
        if (stageSettings.Stage == HSVialStage.Started)
        {
          return new PeripheralStageExecutionResult { Result = PeripheralExecutionResult.Success, Message = Properties.Resources.Execute_Stage_Result_Success, MessageParams = new[] { devId, $"{stageSettings.VialNumber}" } };//"{0}:Виала {1} создана для запуска."
        }
        else if (stageSettings.Error.Contains<HSVialError>(HSVialError.DeviceNotReady))
        {
          return new PeripheralStageExecutionResult { Result = PeripheralExecutionResult.AnalysisMissing, Message = Properties.Resources.Execute_Stage_Result_DeviceNotReady, MessageParams = new[] { devId, $"{stageSettings.VialNumber}" } };//"{0}:Виала {1} пропущена. ГХ не готов."
        }
        else if (stageSettings.Stage == HSVialStage.Failure)
        {
          return new PeripheralStageExecutionResult { Result = PeripheralExecutionResult.EquipmentFailure, Message = Properties.Resources.Execute_PreStage_Result_Failure, MessageParams = new[] { devId, $"{stageSettings.VialNumber}" } };//"{0}:Виала {1} не загружен"
        }
        else
        {
          return new PeripheralStageExecutionResult { Result = PeripheralExecutionResult.AnalysisMissing, Message = Properties.Resources.Execute_Stage_Result_AnalysisMissing, MessageParams = new[] { devId, $"{stageSettings.VialNumber}" } }; //"{0}:Виала {1} создана вне плана анализа."
        }
      }
    }

    /// <summary>
    /// Polls every 100 ms. It returns when the planner stops, when the stage reaches Started or
    /// StartFailed, or when DeviceNotReady is recorded. Virtual so that a subclass can change how
    /// the result is awaited.
    /// </summary>
    protected virtual void WaitForPostStageResult(HSSettings stageSettings)
    {
      while (isPlannerStarted && stageSettings.Stage != HSVialStage.Started &&
             stageSettings.Stage != HSVialStage.StartFailed &&
             !stageSettings.Error.Contains<HSVialError>(HSVialError.DeviceNotReady))
      {
        //ожидаем
        System.Threading.Thread.Sleep(100);
      }
    }

    public override void DataFromUI(string data)
    {
      base.DataFromUI(data);
    }

    /// <summary>
    /// Last time sent to the UI by SendCurTime.
    /// </summary>
    private int _curTime;
    /// <summary>
    /// Sends only changes: calls with 12 and then 12 again send once.
    /// </summary>
    private void SendCurTime(int time)
    {
      if (_curTime == time)
      {
        return;
      }
      _curTime = time;
      SendCurTimeForced(time);
    }
    /// <summary>
    /// Tags the time with currentSeriesIndex, the series the worker last ran.
    /// </summary>
    private void SendCurTimeForced(int time)
    {
      //попоробуем передавать только диапазон последней выполняющейся серии
      DataToUI(new ASUIData()
      {
        Id = ASUICommand.CurrentTime,
        Data = new
        {
          Time = time,
          seriesIndex = currentSeriesIndex
        }
      }.ToJSONString());
    }

    /// <summary>
    /// Converts the compiled time ranges of the series into plain objects for JSON. diagramData is
    /// null when the series has no compiled result.
    /// </summary>
    private void SendDiagramData(int seriesIndex)
    {
      var ranges = CompiledResult.ContainsKey(seriesIndex) ? CompiledResult[seriesIndex]?.TimeLine?.Ranges?.Select(range =>
            new
            {
              Min = range.Min,
              Max = range.Max,
              RangeType = range.RangeType,
              Vial = new
              {
                Number = range.Vial.VialNumber,
                IncubatorPosition = range.Vial.IncubatorNumber,
                IncubatorTime = range.Vial.IncubationTime,
                AnalyseTime = range.Vial.AnalyseTime,
                DelayTime = range.Vial.DelayTime
              },
              IsVialMove = range.IsVialMove

            }) : null;
      DataToUI(new ASUIData()
      {
        Id = ASUICommand.DiagramData,
        Data = new
        {
          seriesIndex = seriesIndex,
          diagramData = ranges
        }
      }.ToJSONString());
    }

    /// <summary>
    /// Creates the syringe temperature, thermostat temperature and shaker frequency parameters in
    /// display order 1, 2, 3. Measured values stay null until HSState exists, and the shaker has no
    /// controlled value. The base overload receives them together with the init cadr.
    /// </summary>
    private void CreateParams(HSConfigCadr init)
    {
      string pluginName = Resources.Plugin_Name_Даж_парофазный;
      var par1 = CreateParam(pluginName, "CommonParam_SyringeTemp", Resources.CommonParam_SyringeTemp, ParamCategory.Temperature, 1);//"Температура шприца"
      par1.Measured = HSConnection.HSState?.SyringeTemp;
      par1.Controlled = Config.SyringeTemp;
      var par0 = CreateParam(pluginName, "CommonParam_ThermostatTemp", Resources.CommonParam_ThermostatTemp, ParamCategory.Temperature, 2);//"Температура термостата"
      par0.Measured = HSConnection.HSState?.ThermostatTemp;
      par0.Controlled = Config.ThermostatTemp;
      var par3 = CreateParam(pluginName, "ShakerParam_ShakerFrequency", Resources.ShakerParam_ShakerFrequency, ParamCategory.State, 3);//"Частота встряхивания"
      par3.Measured = HSConnection.HSState?.ShakerFrequency;
      CreateParams(pluginName, init, HSConnection, par1, par0, par3);
    }

    /// <summary>
    /// Accessing HSConnection here creates the connection on the first channel event. Parameters
    /// are removed only when the channel disconnects.
    /// </summary>
    protected override void ChannelConnected(IPeripheralChannel channel, bool isConnected)
    {
      var conn = HSConnection;
      InitRequest(conn, isConnected);
      if (!isConnected)
      {
        RemoveParams();
      }
    }

        

    #region Pre stage

    /// <summary>
    /// The IsPreStage flag is what sends Execute down its preparation branch.
    /// </summary>
    public IEnumerable<IPanelStage> GetPreStages(IPeripheralSettings settings)
    {
      LogInfo2File("HSDevice.GetPreStages settings= '{0}' ('{1}')", settings, Id);
      return new[]
      {
          new HSPanelStage((HSSettings)settings, PanelStageType.Preparing) {IsPreStage = true}
      };
    }

    #endregion
    #region Planning
    /// <summary>
    /// Stopping the plan cancels the worker, clears all queues and resets the sampler.
    /// </summary>
    protected override void OnStop()
    {
      StopPlanner();
    }

    /// <summary>
    /// Pause and resume leave the worker, the player and the queues untouched.
    /// </summary>
    protected override void OnPause()
    {

    }

    protected override void OnResume()
    {

    }

    /// <summary>
    /// Only allows the worker to start; the first pre stage that Execute handles actually launches
    /// it.
    /// </summary>
    protected override void OnStart()
    {
      planStarted = true;
    }
    #endregion

    /// <summary>
    /// Reports no practical limit (int.MaxValue) on parallel use.
    /// </summary>
    public int MaxParallelsCount => int.MaxValue;

    /// <summary>
    /// Passes the base a flat property list made of the mode configuration descriptions plus
    /// ThermostatTemp and SyringeTemp, with isSyringe false. If GetModeConfPropertyDescriptions
    /// returns null, the extra two are dropped and null is passed on.
    /// </summary>
    protected override IEnumerable<Param> GetConfigParameters<TSyringe>(Func<List<ModeConfPropertyDescription>> propInfoFunc, BaseASConfig config = null, bool isSyringe = true)
    {
      return base.GetConfigParameters<TSyringe>(() =>
      {
        //собираем плоский список полей и свойств сконфигурированных типов
        var configType = Config.GetType();
        var miscList = new List<ModeConfPropertyDescription>
        {
          new ModeConfPropertyDescription(configType.GetProperty("ThermostatTemp"), null),
          new ModeConfPropertyDescription(configType.GetProperty("SyringeTemp"), null)
        };

        var res = GetModeConfPropertyDescriptions();

        res?.AddRange(miscList);
        return res;
      }, null, false);
    }

    /// <summary>
    /// Syringe with "MaxVolume" gives "HSSyringe_MaxVolume". A type Foo with "Bar" gives "Foo_Bar",
    /// and Foo with an empty name gives "Foo". A null type gives null.
    /// </summary>
    protected override string GetParamKey(Type type, string parameterName)
    {
      if (type == null)
      {
        return null;
      }
      if (type == typeof(Syringe) && parameterName == "MaxVolume")
      {
        return "HSSyringe_" + parameterName;
      }
      return string.IsNullOrEmpty(parameterName) ? type.Name : type.Name + "_" + parameterName;
    }

    #region Управление дозатором

    protected override void OnDispose()
    {
      base.OnDispose();
      // Goes through the property, so a connection that was never created is created here and then
      // disposed.
      HSConnection?.Dispose();
    }

    /// <summary>
    /// Wires every connection event: raw, sent and state frame logging, start and readiness
    /// callbacks, init data into Config, incorrect-vial re-preparation and temperature resends.
    /// </summary>
    private HSConnection CreateConnection()
    {
      var result = InitHSConnection();

      result.OnStartAnalyse += HSConnectionOnStartAnalyse;
      result.OnHardwareStartAnalyse += HSConnectionOnHardwareStartAnalyse;

      result.PropertyChanged += HSConnectionPropertyChanged;
      result.OnCheckReady += HSConnectionCheckReady;
      result.OnIsAnalysis += CheckIsAnalysis;

      result.RawData += cadr => LogInfo2File("in<={0}", cadr.ToHexShort());
      result.StateCadr += (cadr, bytes) =>
      {
        var cadrHexStr = bytes.ToHexShort();
        // Frames with the same hex text as the previous one are collapsed in the log.
        Log2FileCollapsedByCondition("stateASHS", () => cadrHexStr == _lastStateCadr, "Info*", "in<={0} Data:{1}", cadr.ToLogString(),
          cadrHexStr);
        _lastStateCadr = cadrHexStr;

        UpdateStateReadParams(cadr);
        if (isPlannerStarted)
        {
          // While the plan runs, a jump of more than 2 between LastState and State is logged as
          // lost synchronisation. LastState 10 and State 5 is logged because 10 > 5 + 2; the wrap
          // from 127 to 0 is exempt.
          if (!(HSConnection.LastState == 127 && HSConnection.State == 0))
          {
            if (HSConnection.LastState > HSConnection.State + 2 || HSConnection.LastState < HSConnection.State - 2)
            {
              LogError2File("!!!Нарушена синхронизация работы дозатора!!!");
            }
          }
        }
      };
      result.DataSend += cadr => LogInfo2File("out=>{0}", cadr.ToHexShort());
      result.OnLog += (collapsedGroup, s) => Log2FileCollapsed(collapsedGroup, "Info*", s);
      // The init cadr sets positions, vial counts, PP3 and PP4 in Config. The syringe is taken
      // from the sampler only when its volume is above 0, then the parameters are rebuilt.
      result.OnInitChanged += cadr =>
      {
        Config.SetDefaultPositions(cadr.ThermostatPositionNum);

        Config.MaxVialNumber = (int)cadr.CountVials;
        Config.CountWashVials = cadr.CountSolventVials;
        Config.PP3 = cadr.PP3;
        Config.PP4 = cadr.PP4;

        if (cadr.SyringeVolume > 0)
        {
          Config.InitSyringeFromSampler(cadr);
        }

        CreateParams(cadr);

        //Перепосылаем температуры, если они не зафиксированы в методе.
        SendTemperatureMethod();
      };

      result.OnIncorrectVialAnalysis += vial =>
      {
        Preparer.PrepareAfterIncorrectAnalysis(vial);
      };

      result.OnSetTemperature += OnSetTemperature;

      return result;
    }

    /// <summary>
    /// A null vial is never treated as being in analysis.
    /// </summary>
    private bool CheckIsAnalysis(IHSVial vial)
    {
      if (vial == null) return false;

      return IsAnalyse(vial.StartChannel);
    }

    /// <summary>
    /// While the plan runs with an HSMethod loaded, its Common temperatures are applied; otherwise
    /// the temperatures in Config are used.
    /// </summary>
    private void OnSetTemperature()
    {
      var method = (_runningMethod as HSMethod)?.Common;

      if (isPlannerStarted && method != null)
      {
        UpdateStateSetParams(method);
      }
      else
      {
        UpdateStateSetParams(Config);
      }
    }

    protected override void SendTemperatureMethod()
    {
      SendTemperatureMethod(HSConnection);
    }

    #endregion

    #region Управление компиляцией очереди и циклом отправки

    /// <summary>
    /// Created on first access with cancellation support. DoWork and RunWorkerCompleted are
    /// attached once, inside the getter.
    /// </summary>
    private BackgroundWorker _bg;

    internal BackgroundWorker Bg
    {
      get
      {
        if (_bg != null)
        {
          return _bg;
        }
        _bg = new BackgroundWorker
        {
          WorkerSupportsCancellation = true
        };
        _bg.DoWork += _bg_DoWork;
        _bg.RunWorkerCompleted += RunWorkerCompleted;
        return _bg;
      }
    }

    /// <summary>
    /// Signals _evFree before clearing inWork, releasing threads blocked in StartPlanner or
    /// StopPlanner.
    /// </summary>
    private void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
      _evFree.Set();
      inWork = false;
    }

    /// <summary>
    /// Series the worker was started with; the time messages and the ErrorVial fallback lookup use
    /// it.
    /// </summary>
    private int currentSeriesIndex = 0;

    // Вынесено в отдельный метод для возможности повторной компиляции
    private void _bg_DoWork(object sender, DoWorkEventArgs e)
    {
      // A step machine that sleeps 100 ms between steps and checks for cancellation first. Step 0
      // compiles the queue and starts the Preparer. Step 1 stops any previous playback, marks the
      // series started, starts the connection and plays a fresh compile of Vials. Step 2 waits for
      // playback to end. Step 3 cleans up and returns. A cancel leaves the loop without step 3,
      // because StopPlanner does its own reset.
      inWork = true;
      _evFree.Reset();
      var worker = (BackgroundWorker)sender;

      int step = 0;
      var seriesIndex = (int)e.Argument;
      currentSeriesIndex = seriesIndex;
      while (true)
      {
        if (worker.CancellationPending)
        {
          e.Cancel = true;
          break;
        }
        switch (step)
        {
          case 0:
            // подготовка виал и запуск препарирования
            var compileResult = CompileQueue(true, seriesIndex);
            // An empty message clears the state after a successful compile; a failed compile still
            // goes on to step 1.
            BuildDeviceState(compileResult ? "" : Resources.HSState_CompilationFailed);
            step = 1;
            break;
          case 1:
            Player.Stop(false);
            Player.WaitTrueFinish();
            _isSeriesStarted = true;
            HSConnection.Start(Player);
            // The player sends through the connection and uses its IsFree check to pace commands.
            Player.Init(HSConnection.Send, HSConnection.IsFree);
            //ожидаем инициализации дозатора 
            if (HSConnection.Init == null)//если init не считали достаточно времени, а нужно, то появится ошибка. возможно это неверно и тогда продолжим выполнение
            { step = 3; break; }
            IHSVial[] compiledVials;
            if (!Vials.TryGetValue(seriesIndex, out compiledVials))
            { step = 3; break; }
            // Compiled again with the thermostat position count from the init cadr; this compile
            // is the sequence that is played.
            var compiler = new HSHiCompiler<IHSVial>(HSConnection.Init.ThermostatPositionNum);
            Player.Enqueue(compiler.Compile(compiledVials, Config), true);
            Player.Play();
            step = 2;
            break;
          case 2:
            if (!Player.IsPlaying)
            {
              step = 3;
            }
            break;
          case 3:
            IHSVial[] vs;
            Vials.TryGetValue(seriesIndex, out vs);
            // Vials still Unknown at the end are marked Failure only if the series was not already
            // stopped, so Execute's wait loops end with a failure.
            if (isPlannerStarted && _isSeriesStarted && vs != null)
            {
              foreach (var hsvial in vs)
              {
                if (hsvial.Stage == HSVialStage.Unknown)
                {
                  hsvial.Stage = HSVialStage.Failure;
                }
              }
            }

            HSConnection.Stop();
            Preparer.Reset();
            _isSeriesStarted = false;
            ClearDeviceState();
            return;
        }
        System.Threading.Thread.Sleep(100);
      }
    }

    #endregion

    #region анализатор просроченных виал

    private HSAnalysePreparer _preparer;

    /// <summary>
    /// Created on first access with a reference back to this device.
    /// </summary>
    internal HSAnalysePreparer Preparer => _preparer ?? (_preparer = new HSAnalysePreparer(this));
    private System.Threading.Timer StopAnalysisTimer;
    /// <summary>
    /// Stays true for 20 seconds after OnStopAnalysis; repeated calls in that window are ignored.
    /// The timer's first tick clears it and disposes the timer.
    /// </summary>
    private bool stopped = false;

    protected override void OnStopAnalysis(int startChannel)
    {
      LogInfo2File("OnStopAnalysis");
      if (stopped)
      {
        return;
      }
      stopped = true;
      StopAnalysisTimer = new System.Threading.Timer(state =>
      {
        stopped = false;
        StopAnalysisTimer.Dispose();
        StopAnalysisTimer = null;
      }, null, 20000, 20000);
      // The Preparer is told only if it already exists; this call never creates it.
      _preparer?.StopAnalyse(startChannel);
    }
    #endregion


    #region Компиляция и управление очередью

    /// <summary>
    /// Stages per series index in queue order; FreeVialToSendMethod removes each vial as it is
    /// released.
    /// </summary>
    private Dictionary<int, List<HSPanelStage>> _queueVials;
    /// <summary>
    /// True from DoWork step 1 until cleanup, a stop or the active queue emptying; it blocks new
    /// Enqueue calls while the planner runs.
    /// </summary>
    private bool _isSeriesStarted;

    /// <summary>
    /// True only if the series exists and still holds at least one stage.
    /// </summary>
    private bool IsCompilableQueue(int seriesIndex)
    {
      lock (_queueVials)
      {
        return _queueVials.ContainsKey(seriesIndex) ? _queueVials[seriesIndex]?.Count > 0 : false;
      }
    }
    /// <summary>
    /// Compiles the settings of the queued series. It returns false when the series is absent or
    /// the compile fails. With flgStartPreparer, each vial with a non-zero StartChannel is queued
    /// in a freshly reset Preparer.
    /// </summary>
    private bool CompileQueue(bool flgStartPreparer = false, int seriesIndex = 0)
    {
      // формируем список виал 
      var vialsList = new List<IHSVial>();
      List<HSPanelStage> list = new List<HSPanelStage>();
      lock (_queueVials)
      {
        if (!_queueVials.TryGetValue(seriesIndex, out list))
        {
          return false;
        }
      }

      foreach (var sequence in list)
      {
        vialsList.Add(sequence.Settings);
      }
      if (CompileVials(vialsList.ToArray(), seriesIndex, 0) == null)
      {
        return false;
      }

      if (flgStartPreparer)
      {
        Preparer.Reset();
        // Активация отложенной отправки методов ГХ

        var useDeferredPrepare = Config.UseDeferredPrepare;

        foreach (var vial in vialsList.ToList())
        {
          if (vial.StartChannel != 0)
            Preparer.Enqueue(vial.StartChannel, vial, useDeferredPrepare ? Math.Max((vial.RealIncubationTime - vial.DelayTime) * 1000, 10) : 0,
              Preparer.GetVialWorkTimeout(vial));
        }
      }
      return true;
    }

    /// <summary>Инициализирует аргументы компиляции виал</summary>
    /// <returns>Скомпилированная последовательность команд</returns>
    private SeqObject[] CompileVials(IHSVial[] vials, int seriesIndex, int timeOffset = 0)
    {
      // Without the init cadr the thermostat layout is unknown, so nothing is compiled or stored.
      if (HSConnection.Init == null)//если init не считали достаточно времени, а нужно, то появится ошибка. возможно это неверно и тогда продолжим выполнение
      {
        return null;
      }
      var compiler = new HSHiCompiler<IHSVial>(HSConnection.Init.ThermostatPositionNum);
      var result = compiler.Compile(vials, Config, timeOffset);
      if (result == null)
      {
        return null;
      }
      //Сохранение существующих серий для дальнейшего возможного использования в расчетах
      Vials[seriesIndex] = vials.ToArray();
      CompiledResult[seriesIndex] = compiler.CompiledResult;
      CallVialsCompiled(seriesIndex);
      return result;
    }

    public event Action<int> VialsCompiled;

    private void CallVialsCompiled(int seriesIndex)
    {
      VialsCompiled?.Invoke(seriesIndex);
    }

    /// <summary>Подставляет виалы в очередь на выполнение</summary>
    /// <param name="flgDoCompile">True - если необходимо запускать компиляцию после подстановки виал в очередь</param>
    /// <param name="vials">Виалы, которые необходимо поставить в очередь, на выполнение</param>
    private void Enqueue(IEnumerable<IPeripheralSettings> vials, bool flgDoCompile, int seriesIndex)
    {
      // Ignores empty input, and ignores any series while one is running under a started planner.
      // Each HSSettings is reset and wrapped as a Sampling stage, replacing the stored list for
      // the series.
      if (!vials.Any() || (_isSeriesStarted && isPlannerStarted))
      {
        return;
      }
      lock (_queueVials)
      {
        if (_queueVials.ContainsKey(seriesIndex))
        {
          // The old list is emptied as well as replaced, so code still holding it sees an empty
          // queue.
          _queueVials[seriesIndex].Clear();
        }
        var list = new List<HSPanelStage>();
        var vialList = vials.Where(a => a is HSSettings);
        LogInfo2File(vialList.Select(v => v.VialNumber).Aggregate("Enqueue vials: ", (prev, next) => prev + next + ", ", res => res + $"; vial count = {vials.Count()} ; compile = {flgDoCompile}; series index = {seriesIndex}"));
        foreach (HSSettings vs in vialList)
        {
          vs.Reset();
          list.Add(new HSPanelStage(vs, PanelStageType.Sampling));
        }

        _queueVials[seriesIndex] = list;
      }

      if (flgDoCompile)
      {
        CompileQueue(false, seriesIndex);
      }
    }

    /// <summary>
    /// Removes the whole series; unknown indexes are ignored.
    /// </summary>
    private void Dequeue(int seriesIndex)
    {
      lock (_queueVials)
      {
        _queueVials.Remove(seriesIndex);
      }
    }

    /// <summary>
    /// True while the planner runs and some queue still holds a stage with this settings Id;
    /// FreeVialToSendMethod removing the stage makes it false.
    /// </summary>
    private bool InWork(HSPanelStage stage)
    {
      if (!isPlannerStarted)
      {
        return false;
      }

      lock (_queueVials)
      {
        return _queueVials.Any(a => a.Value.Any(sl => sl.Settings.Id == stage.Settings.Id));
      }
    }

    /// <summary>
    /// Waits for any running worker, then starts the series with the lowest index if any are
    /// queued.
    /// </summary>
    private void StartPlanner()
    {
      _evFree.WaitOne();
      var keyCollection = _queueVials.Keys;
      if (keyCollection.Count != 0)
      {
        Bg.RunWorkerAsync(keyCollection.Min());
      }
    }

    /// <summary>
    /// Steps run in order: planStarted is cleared so that Execute launches nothing new, the worker
    /// is cancelled and awaited, and the queues are emptied. Then playback and the connection are
    /// stopped. The state is cleared on a background call once the connection is no longer busy.
    /// </summary>
    private void StopPlanner()
    {
      BuildDeviceState(Resources.HSState_Reset);
      planStarted = false;
      Bg.CancelAsync();
      _evFree.WaitOne();
     
      lock (_queueVials)
      {
        _queueVials.Clear(); 
      }
      _isSeriesStarted = false;

      Player.Stop(false);
      Player.WaitTrueFinish();
      HSConnection.Reset();
      HSConnection.Stop();
      //Освобождаем все виалы, чтобы возможна было остановка, евакуирующий виалы, заведомо плохие
      Utils.BeginInvoke(() =>
      {
        while (HSConnection.IsBusy)
        {
          System.Threading.Thread.Sleep(100);
        }
        ClearDeviceState();
      });
    }
    #endregion
    /// <summary>
    /// Finds the vial's series, falling back to a lookup by vialNumber in currentSeriesIndex. The
    /// error is recorded and the series recompiled from the current device time. While the plan
    /// runs, the player is restarted from a position chosen by the error type.
    /// </summary>
    public override void ErrorVial(HSVialError error, int vialNumber, IHSVial vial)
    {
      var seriesIndex = Vials.FirstOrDefault(v => v.Value.FirstOrDefault(_v => _v.Equals(vial)) != null).Key;
      if (vial == null)
      {
        IHSVial[] seriesVials;
        seriesIndex = currentSeriesIndex;
        vial = Vials.TryGetValue(seriesIndex, out seriesVials) ? seriesVials.FirstOrDefault(a => a.VialNumber == vialNumber) : null;
      }
      if (vial == null)
      {
        return;
      }

      vial.AddError(error);

      var curTime = HSConnection.GetCurTime(0);
      // Vials must contain the series here, because the indexer throws on a missing key.
      var arr = CompileVials(Vials[seriesIndex], seriesIndex, curTime);

      if (isPlannerStarted)
      {
        var arrCurr = Player.GetSequence();
        Player.ClearSequence();

        // The position is the ordinal of the first element not yet played, or 0 when the sequence
        // is empty.
        var curPos = arrCurr.Any()
          ? ((HSElement)arrCurr[0]).OrdinalNumber
          : 0;

        bool isReset = false;

        if (error == HSVialError.ErrLoad || error == HSVialError.MissVial)
        {
          LogError2File("Vial {0} error ({1})", vial.VialNumber, error);
          if (error == HSVialError.MissVial)
          {
            Preparer.MissVial(vial.StartChannel, vial);
          }

          // Load or miss errors step back one element, unless the new sequence has a reset element
          // at that position; then isReset keeps it and skips the timer search.
          if (arr == null || !(arr[curPos] is ResetProgramElement))
          {
            curPos = Math.Max(curPos - 1, 0);
          }
          else
          {
            isReset = true;
          }
        }
        else if (error == HSVialError.DeviceNotReady)
        {
          LogError2File("Device not ready ({0})", error);
          // Device not ready also steps back one element and stops the analysis on the vial's
          // channel.
          curPos = Math.Max(curPos - 1, 0);
          Preparer.StopAnalyse(vial.StartChannel);
        }
        else if (error == HSVialError.SamplingFailed || error == HSVialError.StartFailed)
        {
          if (error == HSVialError.SamplingFailed)
          {
            LogError2File("Sampling failed for vial ({0})", vial.VialNumber, error);
          }
          else
          {
            LogError2File("Start analysis failed for vial ({0})", vial.VialNumber, error);
          }

          if (arr != null)
          {
            // Sampling and start failures restart at the incubator move to this vial. If there is
            // none, FindIndex gives -1 and the whole new sequence is played.
            curPos = arr.ToList().FindIndex(c =>
            {
              var het = c as HSElement;
              return het.Command == HSCommand.MoveIncubatorToVial && vial.VialNumber == ((IHSVial)het.Vial).VialNumber;
            });
          }

          Preparer.StopAnalyse(vial.StartChannel);
        }

        var arr2 = arr;
        // Without a compile result nothing is queued, and the player sequence cleared above stays
        // empty.
        if (arr2 == null)
        {
          LogError2File("ErrorVial: Компиляция виал не выполнена");
          return;
        }

        if (curPos > 0)
        {
          arr2 = new SeqObject[arr.Length];
          if (!isReset)
          {
            // Walks back from curPos to the nearest Timer: if arr[5] and arr[4] are not Timers and
            // arr[3] is, curPos ends at 3. The copy then starts there, and the trailing nulls are
            // dropped.
            for (int i = curPos; i >= 0; i--)
            {
              if (((HSElement)arr[i]).Command != HSCommand.Timer)
              {
                curPos = Math.Max(0, curPos - 1);
              }
              else
              {
                i = -1;
              }
            }
          }
          Array.ConstrainedCopy(arr, curPos, arr2, 0, arr2.Length - curPos);
          arr2 = arr2.Where(seqObj => seqObj != null).ToArray();
        }

        // When the first element is a Timer due after curTime, a timer for the remaining gap and a
        // WaitTimer are put in front. AbsTime 500 with curTime 420 gives an 80 timer starting at
        // 420.
        if (!isReset && ((HSElement)arr2[0]).Command == HSCommand.Timer && ((HSTimer)arr2[0]).AbsTime > curTime)
        {
          arr2 = new SeqObject[]
          {
              new HSTimer(((HSElement) arr2[0]).Vial, 0, ((HSTimer)arr2[0]).AbsTime - curTime, curTime),
              new HSElement(((HSElement) arr2[0]).Vial, HSCommand.WaitTimer)
          }.Concat(arr2).ToArray();
        }
        Player.Enqueue(arr2, true);
        Player.Play();
      }
    }

    /// <summary>
    /// Removes the vial's stage from its series, matching the settings object by reference, and
    /// logs when the vial is not queued. Emptying the queue ends Execute's InWork wait and lets the
    /// post stage clear _isSeriesStarted.
    /// </summary>
    public void FreeVialToSendMethod(IHSVial vial, bool success)
    {
      lock (_queueVials)
      {
        var seq = _queueVials.FirstOrDefault(v => v.Value.FirstOrDefault(vl => vl.Settings == vial) != null);

        if (seq.Value == null)
        {
          LogError2File("Виала {0} которую просят отпустить не находится в очереди", vial.VialNumber);
          return;
        }

        var item = seq.Value?.FirstOrDefault(a => a.Settings == vial);
        if (item != null)
        {
          seq.Value.Remove(item);
        }
      }
    }
  }
}
