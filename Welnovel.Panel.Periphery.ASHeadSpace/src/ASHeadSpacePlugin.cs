/*
 * Drives a headspace autosampler as a periphery plugin. It compiles a method model into a byte
 * array with one of two compilers, chosen by ModelCommon.NewCompile, and hands it to the host. It
 * parses incoming frames (temperature telemetry, error frames and register dumps) to move vial
 * states and the TimeTicker forward, and it reacts to chromatograph start and stop events. The
 * analyse preparer fills _vialDic with the vial currently prepared on each start channel, and the
 * event handlers read it back. Init must register the parameters before frames or compilation
 * touch them, and ProcessStartSequence resets the per-run counters and blocks until the first vial
 * on each used channel is prepared.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using Welnovel.Controls.Common;
using Welnovel.Panel.Common;
using Welnovel.Panel.Common.Helpers;
using Welnovel.Panel.Periphery.ASCommon;
using Welnovel.Panel.Periphery.ASHeadSpace.Properties;
using Welnovel.Panel.Periphery.ASHeadSpace.UserControls;
using Welnovel.Panel.Periphery.Common;
using Welnovel.Panel.Periphery.Common.Ui;
using Welnovel.Periphery.ASService;

namespace Welnovel.Panel.Periphery.ASHeadSpace
{
    using Logger = Welnovel.Panel.Periphery.ASCommon.Logger;

/// <summary>
/// Specialises the common plugin for ASModel. Run state such as _runningModel, IsRunning and Common
/// comes from the base class.
/// </summary>
public class ASHeadSpacePlugin : ASCommonPlugin<ASModel, ASStage>
{
    #region Fileds

    /// <summary>
    /// Static, so it is shared by every instance, and each constructed plugin replaces it. It is
    /// used for RunMethod and whenever ModelCommon.NewCompile is false.
    /// </summary>
    public static ASHeadSpaceCompiler Compiler { get; private set; }
    /// <summary>
    /// Used instead of Compiler when ModelCommon.NewCompile is true. Its ConvertToTime is set once
    /// in the constructor.
    /// </summary>
    public static ASHSCompiler CompilerEx { get; private set; }

    private ASHeadSpaceAnalysePreparer _preparer;
    private readonly UserControls.ASHeadSpaceService _service;
    private ASOldCommunication _oldCommunication;
    /// <summary>
    /// Maps a start channel to the vial the preparer last reported as prepared for it. It is
    /// replaced with an empty dictionary at every sequence start.
    /// </summary>
    private Dictionary<int, ASVial> _vialDic = new Dictionary<int, ASVial>();
    /// <summary>
    /// Runners are indexed by number and grown on demand by GetRunner. Every access is locked on
    /// the list itself.
    /// </summary>
    private readonly List<AsyncRuner> _runers = new List<AsyncRuner>();
    /// <summary>
    /// Incremented once per telemetry frame parsed in ProcessDataFromPeriphery.
    /// </summary>
    private int _counter;
    /// <summary>
    /// Guards the one-time creation of the ping worker in RunPing.
    /// </summary>
    private readonly object _lockObject = new object();
    private BackgroundWorker _bgWorker;

    /// <summary>
    /// Assigned in Init from the host's registered parameters, in registration order.
    /// </summary>
    public Param ThermostatTemp { get; private set; }
    public Param SyringeTemp { get; private set; }
    /// <summary>
    /// Set only if the host returns a third parameter, so every use checks it for null.
    /// </summary>
    public Param ShakerSpeed { get; private set; }

    private const string CompiledMethod = @"c:\3dtest\test.met";

    /// <summary>
    /// Index of the last time-line range that GetPastTime matched. Later searches start there, so
    /// ranges already passed are not matched again.
    /// </summary>
    protected int ScipRanges { get; private set; }
    /// <summary>
    /// Number of StartAnalyse events in the current sequence. It picks the n-th vial that has a
    /// start channel.
    /// </summary>
    protected int CountStart { get; private set; }
    /// <summary>
    /// Number of StopAnalyse events in the current sequence, used the same way as CountStart.
    /// </summary>
    protected int CountStop { get; private set; }

    #endregion

    #region Init

    public ASHeadSpacePlugin()
        : base(() => new ASModel(), "Scully", Resources.ASHeadSpacePlugin_Name)
    {
        try
        {
            _preparer = new ASHeadSpaceAnalysePreparer(this);
            _vialDic = new Dictionary<int, ASVial>();
            // Keeps _vialDic current: each prepared vial becomes the current vial for its channel,
            // and GetCurrentVial and the chromatograph start and stop handlers read it from there.
            _preparer.OnVialPrepared += (channelStart, vial) => _vialDic[channelStart] = vial;

            // The shared Sequence must exist before SetupServiceVisibility, which may set its
            // IsActive.
            ASHeadSpaceCommands.Sequence = new Sequence();
            
            Compiler = new ASHeadSpaceCompiler();
            CompilerEx = new ASHSCompiler();
            CompilerEx.ConvertToTime = TimeToStringConverter.SecondsToString;
            Controls.Add(ASHeadSpaceCommands.Sequence);

            var oMethodList = new MethodEditList
                                  {
                                      EnableScrollBar = true,
                                      Title = Resources.ASHeadSpacePlugin_ModeTitle
                                  };

            Controls.Add(oMethodList);

            _oldCommunication = new ASOldCommunication();
            // Bytes produced by the old communication layer go straight to the host. With no host,
            // the null-conditional call drops them.
            _oldCommunication.DataSend += data => ASStatic.Host?.DataToPeripheryEx(this, data);

            _service = new ASHeadSpaceService(_oldCommunication);
            // Needs _service to be constructed already, since it sets the panel's visibility.
            SetupServiceVisibility();
            Controls.Add(_service);
                
            // Lets a later GodMode change re-run SetupServiceVisibility.
            GlobalFlagsManager.Instance.PropertyChanged += Instance_PropertyChanged;
        }
        catch (Exception e)
        {
            Logger.ErrWrite(e, "public ASHeadSpacePlugin()");
            // Logged and then rethrown, so a failed construction still reaches the caller.
            throw;
        }
    }

    /// <summary>
    /// In god mode the service panel is shown and activated. Otherwise it is collapsed and the
    /// Sequence control is activated instead. Neither branch clears the other control's IsActive.
    /// </summary>
    private void SetupServiceVisibility()
    {
        if (GlobalFlagsManager.Instance.GodMode)
        {
            _service.Visibility = Visibility.Visible;
            _service.IsActive = true;
        }
        else
        {
            _service.Visibility = Visibility.Collapsed;
            ASHeadSpaceCommands.Sequence.IsActive = true;
        }
    }

    private void Instance_PropertyChanged(Object sender, PropertyChangedEventArgs e)
    {
        // Only GodMode changes matter, and other property names are ignored.
        if (e.PropertyName != "GodMode")
            return;
        SetupServiceVisibility();
    }

    public override void RunMethod()
    {
        try
        {
            // A manual run is ignored while a sequence is running.
            if (IsRunning)
                return;
            // Uses the assigned temperatures. After Init these are NaN until Compile has copied
            // them from a method.
            TransferMethod((double)ThermostatTemp.Assigned, (double)SyringeTemp.Assigned);
        }
        catch (Exception e)
        {
            Logger.ErrWrite(e, "public override void RunMethod()");
        }
    }

    private void TransferMethod(double thermostatTemp, double syringeTemp)
    {
        try
        {
            // The method is transferred only when Compile reports success, and it is then sent as
            // Compiler.Array.
            if (Compiler.Compile(thermostatTemp, syringeTemp, 0))
                ASStatic.Host.TransferMethod(this, Compiler.Array);
        }
        catch (Exception e)
        {
            Logger.ErrWrite(e, "private void TransferMethod(double thermostatTemp,double syringeTemp)");
        }
    }

    /// <summary>
    /// Prepares a registered parameter. Its category and name are set only when it has none yet.
    /// </summary>
    private void InitParam(Param val, string name)
    {
        try
        {
            // Category and name are set only while the parameter has no category yet (Base), so a category
            // already assigned by the host is kept.
            if (val.Info.Category == ParamCategory.None)
            {
                val.Info.Category = ParamCategory.State;
                val.Info.Name = name;
            }

            // NaN marks the setpoint as not yet assigned, and the measured value starts at zero.
            val.Assigned = Double.NaN;
            val.Measured = 0.0;
        }
        catch (Exception e)
        {
            Logger.ErrWrite(e, "private void InitParam(Param val,string name)");
        }
    }

    [Localizable(false)]
    public override void Init()
    {
        try
        {
            var index = 0;
            // The host returns parameters in the order of the names given. The running index maps
            // position 0 to ThermostatTemp, 1 to SyringeTemp and 2 to ShakerSpeed.
            foreach (Param param in ASStatic.Host.RegisterParameters(this, new[]
                {
                    "ThermostatTemp",
                    "SyringeTemp",
                }))
            {
                param.Assigned = Double.NaN;

                switch (index)
                {
                    case 0:
                        ThermostatTemp = param;
                        InitParam(ThermostatTemp, Resources.ASHeadSpacePlugin_ThermostatTemp);
                        break;
                    case 1:
                        SyringeTemp = param;
                        InitParam(SyringeTemp, Resources.ASHeadSpacePlugin_SyringeTemp);
                        break;
                    case 2:
                        ShakerSpeed = param;
                        InitParam(ShakerSpeed, Resources.ASHeadSpacePlugin_ShakerSpeed);
                        break;
                }
                index++;
            }
        }
        catch (Exception e)
        {
            Logger.ErrWrite(e, "public override void Init()");
        }
    }

    #endregion

    #region ProcessData

    /// <summary>
    /// Dispatches a periphery frame by its length and leading bytes. The old communication layer
    /// sees every frame, including null, before the lock is taken.
    /// </summary>
    protected override void ProcessDataFromPeriphery(byte[] data)
    {
        _oldCommunication.OnDataReceived(data);
        lock (this)
        {
            try
            {
                // A null frame acts as a clock tick for the TimeTicker.
                if (data == null)
                {
                    TimeTicker.Instance.Next();
                    return;
                }

                // Telemetry frame: 10 to 20 bytes with 0x0A in byte 1. From offset 2, four
                // unsigned 16-bit values in tenths of a degree follow: syringe measured, syringe
                // controlled, thermostat measured, thermostat controlled. A raw 1235 becomes
                // 123.5.
                if (data.Length >= 10 && data.Length <= 20 && data[1] == 0x0A)
                {
                    var memoryStream = new MemoryStream(data) { Position = 2 };
                    SyringeTemp.Measured = memoryStream.ReadUShort() / 10.0;
                    SyringeTemp.Controlled = memoryStream.ReadUShort() / 10.0;
                    ThermostatTemp.Measured = memoryStream.ReadUShort() / 10.0;
                    ThermostatTemp.Controlled = memoryStream.ReadUShort() / 10.0;
                    // A 12-byte or longer frame carries the shaker value next. It is read and
                    // thrown away when ShakerSpeed is null so the stream stays aligned. From 13
                    // bytes on, the next byte is the device status.
                    if (data.Length >= 12)
                    {
                        if (ShakerSpeed != null)
                        {
                            ShakerSpeed.Controlled = (double)memoryStream.ReadUShort();
                        }
                        else
                        {
                            memoryStream.ReadUShort();
                        }

                        if (data.Length >= 13)
                        {
                            Common.DeviceStatus = (byte)memoryStream.ReadByte();
                        }
                    }
                    _counter++;
                }

                // After this point a telemetry frame fails every later test, so it ends without
                // further handling.
                if (data.Length == 4)
                    return;


                // Error frame: 5 to 9 bytes starting with 0x02.
                if (data.Length > 4 && data.Length < 10 && data[0] == 0x02)
                {
                    ParseErrorCadr(data);
                    return;
                }

                if (data.Length < 2)
                    return;

                // Register dump: 66 bytes or more. The first two bytes are stripped before the
                // registers are decoded.
                if (data.Length >= 66)
                {
                    ASVial vial;

                    var registerArray = new RegisterArray(ModelCommon.SubArray(data, 2, data.Length - 2));
                    // In the new-compiler path, R8 holds the event type and R5 the range type.
                    if (ModelCommon.NewCompile)
                    {
                        var type = registerArray.R8.Value;
                        var rangeType = (RangeType)registerArray.R5.Value;

                        #region Как же меня задолбала эта глюкавая команда сна

                        // For sleep-compiled models, frames with R8 above zero are timer and sleep
                        // markers. They are only logged and consumed, while R8 = 0 goes on to time
                        // matching.
                        if (_runningModel.IsSleepCompile)
                        {
                            if (type > 0)
                                switch (type)
                                {
                                    case 1:
                                        Logger.Write("\t{0} Запуск таймера={1}",
                                            rangeType, TimeToStringConverter.SecondsToString(registerArray.Ax.Value));
                                        return;
                                    case 2:
                                        Logger.Write("\t{0} Запуск Sleep={1}",
                                            rangeType, TimeToStringConverter.SecondsToString(registerArray.Rx.Value));
                                        return;
                                    case 3:
                                        Logger.Write("\t{0} Конец Sleep={1}",
                                            rangeType, TimeToStringConverter.SecondsToString(registerArray.Ax.Value));
                                        return;
                                    default:
                                        Logger.ErrWrite(string.Format("Пришла ахинея R8 = {0} R5 = {1}", registerArray.R8.Value, rangeType), "protected override void ProcessDataFromPeriphery(byte[] data)");
                                        return;
                                }
                        }
                        #endregion

                        // Matches the registers to a range in the running time line and returns
                        // its start in seconds, or NaN with a null vial when nothing matches.
                        var ptime = GetPastTime(registerArray, out vial);
                        if (!Double.IsNaN(ptime))
                        {
                            TimeTicker.Instance.PastEventTime(ptime);
                            // An Analyse range makes the vial current for the channel in R2. An
                            // Incubation range only changes its state, and both go through
                            // SetStateIfNoScipped.
                            if (rangeType == RangeType.Analyse)
                            {
                                vial.SetStateIfNoScipped(ASVial.ProcessingState.Analysing);
                                Common.SetCurrentVial(registerArray.R2.Value, vial);
                            }
                            else if (rangeType == RangeType.Incubation)
                            {
                                vial.SetStateIfNoScipped(ASVial.ProcessingState.Incubating);
                            }
                        }
                    }
                    else
                    {
                        // The old compiler identifies the running procedure from the Bp register.
                        var currentProcedure = Compiler.GetCurrentProcedure((ushort)registerArray.Bp.Value);
                        switch (currentProcedure)
                        {
                            case Procedure.MovVialToIncubator:
                                // Ex carries the vial number, which GetVial counts from the end of
                                // the vial list.
                                vial = GetVial(registerArray.Ex.Value);
                                if (vial != null)
                                {
                                    // Incubation event time is the vial start plus its incubation
                                    // time, each converted to seconds.
                                    var incubationTime = ModelCommon.ASTime2Sec(vial.StartTime) + ModelCommon.ASTime2Sec(vial.IncubationTime);
                                    TimeTicker.Instance.PastEventTime(incubationTime);
                                    // This path takes the channel from R5, where the new-compiler
                                    // path uses R2.
                                    Common.SetCurrentVial(registerArray.R5.Value, vial);
                                }
                                break;
                            case Procedure.MovIncubatorToEvaporator:
                                vial = GetVial(registerArray.Ex.Value);
                                if (vial != null)
                                {
                                    var analysisTime = ModelCommon.ASTime2Sec(vial.StartTime);
                                    TimeTicker.Instance.PastEventTime(analysisTime);
                                }
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.ErrWrite(ex, "protected override void ProcessDataFromPeriphery(byte[] data)");
            }
        }
    }

    #endregion

    /// <summary>
    /// Byte 2 of an error frame is the vial number. When a sequence is running and the decoded
    /// error is not the no-error code, the first vial with that number still waiting, incubating or
    /// analysing is marked Missed, reported to the host and the log, and dropped from the preparer.
    /// CheckStop then runs. At most one vial is handled per frame because of the return.
    /// </summary>
    private void ParseErrorCadr(byte[] data)
    {
        var idx = data[2];
        var deviceError = ASHS_AS3DU.UpdateDeviceError(data);

        if (IsRunning && deviceError != ErrorCode.АС_Ошибок_нет)
        {
            foreach (ASVial vial in _runningModel.GetVialsByNumber(idx))
            {
                if (vial.State == ASVial.ProcessingState.None || vial.State == ASVial.ProcessingState.Incubating || vial.State == ASVial.ProcessingState.Analysing)
                {
                    vial.State = ASVial.ProcessingState.Missed;
                    ASStatic.Host.LogMessage(PeripheryLogMessageType.Warning, String.Format(Resources.ASHeadSpacePlugin_ParseErrorCadr_Виала__0____пропущена, idx));
                    Logger.ErrWrite(String.Format(Resources.ASHeadSpacePlugin_ParseErrorCadr_Виала__0____пропущена, idx), "ParseErrorCadr");

                    _preparer.MissVial(vial.ChannelStart, vial);
                    CheckStop();
                    return;
                }
            }
        }
    }


    #region ProcessStartSequence

    /// <summary>
    /// Resets the per-run counters and vial states, queues the first vials, and blocks until they
    /// are prepared. The exception is rethrown so a failed start is not silent.
    /// </summary>
    protected override void ProcessStartSequence()
    {
        try
        {
            var countStartChannels = ASStatic.ChannelStartCount;
            Logger.Write("Start Sequence ChannelStartCount={0}", countStartChannels);
            CurrentAnalysis = 0;
            ScipRanges = 0;
            CountStart = 0;
            CountStop = 0;

            foreach (ASVial vial in _runningModel.Vials)
            {
                vial.State = ASVial.ProcessingState.None;
            }

            // A fresh dictionary so that vials from an earlier run are not reported as current.
            _vialDic = new Dictionary<int, ASVial>();

            //Устанавливаем количество анализаов
            AnalysesCount = _runningModel.GetCountAnalyses();

            _preparer.Reset();

            // With deferred prepare, only the first vial of each channel is enqueued with a delay
            // of (RealIncubationTime − DelayTime) × 1000, at least 10. For example, 300 and 60
            // give 240000, while a delay larger than the incubation gives 10. Later vials on the
            // same channel get 0.
            var useDeferredPrepare = _runningModel.Method.CommonParam.UseDeferredPrepare.Value;
            var counters = new bool[ASStatic.ChannelStartCount];
            foreach (ASVial vial in _runningModel.Vials)
            {
                var channel = vial.ChannelStart;
                // Channel 0 means no start channel. Other channels index counters as channel − 1,
                // so they must lie in 1..ChannelStartCount.
                if (channel == 0)
                    continue;
                var deferred = useDeferredPrepare && !counters[channel-1];
                _preparer.Enqueue(channel, vial, deferred ? Math.Max((vial.RealIncubationTime-vial.DelayTime)*1000, 10) : 0);
                counters[channel-1] = true;
            }

            // Polls every 100 ms until every channel that received a vial reports HavePrepared. i
            // is one-based to match the channel numbers.
            var done = false;
            while (!done)
            {
                done = true;
                int i = 0;
                foreach (bool counter in counters)
                {
                    ++i;
                    if(counter)
                        done = done && _preparer.HavePrepared(i);
                }
                System.Threading.Thread.Sleep(100);
            }
        }
        catch (Exception e)
        {
            Logger.ErrWrite(e, "protected override void ProcessStartSequence()");
            throw;
        }
    }
    #endregion

    #region


    /// <summary>
    /// Disposes and forgets every runner, so the next GetRunner call creates new ones.
    /// </summary>
    public void DisposeAllRunners()
    {
        lock (_runers)
        {
            foreach (var runer in _runers)
            {
                runer.Dispose();
            }

            _runers.Clear();
        }
    }


    /// <summary>
    /// Extends the list until the index exists. On an empty list, number 2 creates three runners
    /// and returns the third.
    /// </summary>
    public AsyncRuner GetRunner(int number)
    {
        lock (_runers)
        {
            while (_runers.Count <= number)
            {
                _runers.Add(new AsyncRuner(AsyncExecuteProcedure, false, 100));
            }

            return _runers[number];
        }
      
    }


    /// <summary>
    /// Runner callback: only an Action payload is run, and any other value is ignored.
    /// </summary>
    private void AsyncExecuteProcedure(object value)
    {
        var action = value as Action;

        if (action == null)
            return;
        action();
    }

    /// <summary>
    /// Builds the text on the UI dispatcher, in this order: the plugin name in brackets, the vial
    /// line, the incubation line and the method text. Invoke waits for the result, so the caller
    /// blocks until the UI thread runs it.
    /// </summary>
    public string GetText(ASHSMethod method, string vialNumber, double incubationTime)
    {
        return Application.Current.Dispatcher.Invoke(new Func<string>(() =>
        {
            var text = new StringBuilder();
            text.AppendLine(String.Format("[{0}]", Name));
            text.AppendLine(String.Format(Resources.ASHeadSpacePlugin_GetText__Виала___0_, vialNumber));
            text.AppendLine(String.Format(Resources.ASHeadSpacePlugin_GetText_, incubationTime));
            text.AppendLine(method.ToString());
            return ASStatic.ToString(text);
        })) as string;
    }

    public string GetText(ASVial vial)
    {
        // Incubation time is passed in minutes, converted by ASTime2Minutes.
        return GetText(_runningModel.Method, 
                vial.VialNumber.ToString(CultureInfo.InvariantCulture), 
                ModelCommon.ASTime2Minutes(vial.IncubationTime));
    }

    #endregion

    /// <summary>
    /// Combines the start-channel flags of every vial with bitwise OR. Vials with channel 0 also
    /// pass through ConvertStartChannel.
    /// </summary>
    protected override StartChannels GetStartChannels()
    {
        StartChannels startChannels = default(StartChannels);
        foreach (ASVial vial in _runningModel.Vials)
        {
            startChannels |= ConvertStartChannel(vial.ChannelStart);
        }

        return startChannels;
    }

    protected override void ProcessChromStopAnalyse(int channelStart)
    {
        try
        {
            Logger.Write("Process chrom stop analyse ChannelStart={0}", channelStart);
            // Stop events for a channel with no prepared vial change no state, but the finally
            // block still runs.
            if (!_vialDic.ContainsKey(channelStart))
                return;
            _vialDic[channelStart].SetStateIfNoScipped(ASVial.ProcessingState.Ended);
        }
        catch (Exception e)
        {
            Logger.ErrWrite(e, "protected override void ProcessChromStopAnalyse()");
            throw;
        }
        finally
        {
            // Always runs, so the preparer is released and the stop check happens even when no
            // vial was found or an exception was thrown.
            _preparer.StopAnalyse(channelStart);
            CheckStop();
        }
    }

    /// <summary>
    /// When a sequence is running and the preparer has nothing left, it stops the host's sequences
    /// first and then the plugin's own run.
    /// </summary>
    private void CheckStop()
    {
        if (IsRunning && _preparer.IsEmpty)
        {
            Logger.Write("Принудительно останавливаем план");
            ASStatic.Host.StopSequences();
            InternalStopSequence(true);
        }

    }


    protected override void ProcessChromStartAnalyse(int channelStart)
    {
        Logger.Write("Start analysis Channel={0}", channelStart);
        if (!_vialDic.ContainsKey(channelStart))
            return;
        // A start event marks the channel's current vial as Injected.
        _vialDic[channelStart].SetStateIfNoScipped(ASVial.ProcessingState.Injected);
    }

    /// <summary>
    /// Marks the vial as ended and queues the next one from the model with no delay. A next vial
    /// already marked Missed is not queued.
    /// </summary>
    private void PrepareNextAnalyse(ASVial currentVial)
    {
        currentVial.SetStateIfNoScipped(ASVial.ProcessingState.Ended);
        var next = _runningModel.GetNextVial(currentVial);
        if (next == null)
        {
            Logger.ErrWrite(String.Format("Виала для канала старта ({0}) не найдена", currentVial), "PrepareNextAnalyse");
            return;
        }
        if(next.State == ASVial.ProcessingState.Missed)
            return;
        var channelStart = next.ChannelStart;

        _preparer.Enqueue(channelStart, next, 0);

    }

    private ASVial GetVial(int number)
    {
        try
        {
            // Valid numbers run from 1 to the vial count. Numbers are counted from the end of the
            // list, so 1 maps to the last vial.
            if (number <= 0 || number > _runningModel.Vials.Count)
            {
                return null;
            }

            return _runningModel.Vials[Model.Vials.Count - number];
        }
        catch (Exception e)
        {
            Logger.ErrWrite(e, "ASVial GetVial(int number)");
            throw;
        }
    }

// ReSharper disable LocalizableElement

    [Localizable(false)]
    private double GetPastTime(RegisterArray registers, out ASVial currentVial)
    {
        try
        {
            // The out value is set before any return, so every NaN result comes with a null vial.
            currentVial = null;

            if (registers == null)
                return Double.NaN;

            // Register meanings, as the log text gives them: R1 vial number, R2 start channel, R3
            // evaporator number, R4 thermostat position, R5 event type.
            var vialNumber = registers.R1.Value;
            var channelStart = registers.R2.Value;
            var ehp = registers.R3.Value;
            var inc = registers.R4.Value;
            var rangeType = (RangeType)registers.R5.Value;


            RangeLine<int> timeLine = _runningModel.TimeLine;
            // Ranges whose index is below ScipRanges are passed over. A match stores its own
            // index, so that range may match again. With ScipRanges = 3, ranges 0–2 are skipped,
            // and a match at index 5 sets it to 5.
            var skiped = -1;
            foreach (var range in timeLine.Ranges)
            {
                skiped++;
                if (skiped >= ScipRanges)
                {
                    var vial = range.Vial;
                    // R4 is compared with IncubatorNumber + 1, so the register's position is one
                    // higher than the vial's incubator number.
                    if (range.RangeType == rangeType && vial.VialNumber == vialNumber &&
                        channelStart == vial.ChannelStart && ehp == vial.EvaporatorNumber &&
                        inc == vial.IncubatorNumber + 1)
                    {
                        Logger.Write(string.Format("{5} {4}=R5 R1(номер виалы)={0} R2(канал старта)={1} R3(номер испарителя)={2} R4(позиция термостата)={3} ", vialNumber, channelStart, ehp, inc, rangeType, TimeToStringConverter.SecondsToString(range.Min)));
                        currentVial = vial;
                        ScipRanges = skiped;
                        return ModelCommon.ASTime2Sec(range.Min);
                    }
                }
            }

            // No range fits. The registers and the current skip index are logged for diagnosis,
            // and NaN is returned.
            string ms = String.Format("R1(номер виалы)={0} R2(канал старта)={1} R3(номер испарителя)={2} R4(позиция термостата)={3} R5(Событие)={4} Пропуск={5}",
                            vialNumber, channelStart, ehp, inc, rangeType, ScipRanges);
            Logger.ErrWrite("Не могу определить виалу по заданным регистрам "+ms, "private double GetPastTime");
            return Double.NaN;
        }
        catch (Exception e)
        {
            Logger.ErrWrite(e, "private double GetPastTime(RegisterArray registers, out ASVial currentVial)");
            throw;
        }
    }

// ReSharper restore LocalizableElement

    #region Can...

    public override bool CanStartSequence(String state)
    {
        try
        {
            // A null state checks the plugin's own Model. Otherwise the state is read as a
            // base64-serialised ASModel.
            if (state == null)
                return CanStartSequence(Model);
            var model = new ASModel();
            model.LoadFromBase64String(state);
            return CanStartSequence(model);
        }
        catch (Exception e)
        {
            Logger.ErrWrite(e, "public override bool CanStartSequence(string state)");
            throw;
        }
    }

    private bool CanStartSequence(ASModel model)
    {
        try
        {
            return !model.HaveError;
        }
        catch (Exception e)
        {
            Logger.ErrWrite(e, "private bool CanStartSequence(ASModel model)");
            throw;
        }
    }
    #endregion

    /// <summary>
    /// Unboxes an int channel. Any other payload, including null, falls back to channel 1.
    /// </summary>
    private int GetChanelStart(object param)
    {
        try
        {
            var number = (int)param;
            return number;
        }
        catch (Exception)
        {
            return 1;
        }
    }

    [Localizable(false)]
    protected override void ProcessEvent(ChromEvent chromEvent, object param)
    {
        try
        {
            var number = GetChanelStart(param);
            var currentVial = GetCurrentVial(number) as ASVial;

            switch (chromEvent)
            {
                case ChromEvent.StartAnalyse:
                    // With the new compiler, it finds the vial at zero-based position CountStart
                    // among vials with a start channel and reports that vial's StartAnalyseTime.
                    // CountStart = 2 picks the third such vial. The counter advances with either
                    // compiler.
                    if (ModelCommon.NewCompile)
                    {
                        int x = -1;
                        foreach (var vial in _runningModel.Vials)
                        {
                            if (vial.ChannelStart == 0)
                                continue;
                            x++;
                            if (x >= CountStart)
                            {
                                TimeTicker.Instance.PastEventTime(ModelCommon.ASTime2Sec(vial.StartAnalyseTime));
                                break;
                            }
                        }
                    }
                    CountStart++;
                    break;
                case ChromEvent.StopAnalyse:
                    // Runs only when the channel has no current vial. The CountStop-th vial with a
                    // start channel supplies EndAnalyseTime, and a channel mismatch is only
                    // logged. Each later vial on that vial's channel is then made current in turn,
                    // so the last one in the list remains.
                    if (ModelCommon.NewCompile)
                    {
                        if (currentVial == null)
                        {
                            int x = -1;
                            ASVial start = null;
                            foreach (var vial in _runningModel.Vials)
                            {
                                if (vial.ChannelStart == 0)
                                    continue;
                                x++;
                                if (start == null)
                                {
                                    if (x >= CountStop)
                                    {
                                        start = vial;
                                        TimeTicker.Instance.PastEventTime(ModelCommon.ASTime2Sec(start.EndAnalyseTime));
                                        if (start.ChannelStart != number)
                                        {
                                            var ms = String.Format("Виала #{0} Канал старта = {1} Канал старта панели = {2}", start.VialNumber, start.ChannelStart, number);
                                            Logger.ErrWrite("Не совпадают каналы старта "+ms, "ProcessEvent");
                                        }
                                    }
                                }
                                else if (vial.ChannelStart == start.ChannelStart)
                                {
                                    Common.SetCurrentVial(vial.ChannelStart, vial);
                                }
                            }
                        }
                    }
                    else
                    {
                        // The old compiler derives the stop time as start + incubation + analyse,
                        // each in seconds.
                        if (currentVial != null)
                        {
                            var analysisTime = ModelCommon.ASTime2Sec(currentVial.StartTime) 
                                + ModelCommon.ASTime2Sec(currentVial.IncubationTime) 
                                + ModelCommon.ASTime2Sec(currentVial.AnalyseTime);
                            TimeTicker.Instance.PastEventTime(analysisTime);
                        }
                    }
                    CountStop++;
                    break;
            }
        }
        catch (Exception e)
        {
            Logger.ErrWrite(e, "protected override void ProcessEvent(ChromEvent chromEvent,object param)");
            throw;
        }
    }

    [Localizable(false)]
    public override bool CheckSupport(string id)
    {
        // Only the ping id is supported, and recognising it starts the ping loop.
        var supported = id == PingId;
        if (supported)
        {
            RunPing();
        }
        return supported;
    }

    /// <summary>
    /// Double-checked creation: the worker is created at most once and is never reset, so later
    /// calls return at once.
    /// </summary>
    private void RunPing()
    {
        if (_bgWorker != null)
            return;
        lock (_lockObject)
        {
            if (_bgWorker == null)
            {
                _bgWorker = new BackgroundWorker();
                _bgWorker.DoWork += bgWorker_DoWork;
                _bgWorker.RunWorkerAsync();
            }
        }
    }

    [Localizable(false)]
    private const string PingId = "10 10";

    /// <summary>
    /// Sends a single 0x07 byte every five seconds on the worker thread for as long as the process
    /// lives. It sends nothing while the host is null.
    /// </summary>
    private void bgWorker_DoWork(object sender, DoWorkEventArgs e)
    {
        while (true)
        {
            ASStatic.Host?.DataToPeripheryEx(this, new byte[] { 0x07 });
            System.Threading.Thread.Sleep(5000);
        }
        // ReSharper disable FunctionNeverReturns
    }
        // ReSharper restore FunctionNeverReturns


    #region Overrides of ASCommonPlugin<ASModel>

    protected override ASCommon.ASVial GetCurrentVial(int channelStart)
    {
        try
        {
            // A channel without a prepared vial yields null rather than an exception.
            return _vialDic.ContainsKey(channelStart) ? _vialDic[channelStart] : null;
        }
        catch (Exception e)
        {
            Logger.ErrWrite(e, "protected override ASCommon.ASVial GetCurrentVial(int channelStart)");
            throw;
        }
    }
    /// <summary>
    /// Copies the method temperatures to the parameters first. A failure there is only logged, and
    /// compilation continues. The out vial is always null.
    /// </summary>
    protected override byte[] Compile(ASModel model, out ASCommon.ASVial vial)
    {
        try
        {
            try
            {
                var method = model.Method;
                ThermostatTemp.Assigned = method.Temperatures.ThermostatTemp.Value;
                SyringeTemp.Assigned = method.Temperatures.SyringeTemp.Value;
            }
            catch (Exception e)
            {
                Logger.ErrWrite(e, "protected override byte[] Compile(ASModel model, out ASCommon.ASVial vial)");
            }
            vial = null;
            // The new compiler's output and timeline are logged. Otherwise the old compiler's
            // array is returned.
            if (ModelCommon.NewCompile)
            {
                CompilerEx.CompileEx(model);
                var compiledMethod = CompilerEx.Array;

                if (model.IsSleepCompile)
                {
                    Logger.Write("************************************Глючные Петины слипы****************************");
                }
                Logger.Write("Используется новый компилятор, длина методики={0}", compiledMethod.Length);
                Logger.FullWrite("Временная шкала: \r\n{0}", CompilerEx.CompiledTimeLine);
                return compiledMethod;
            }

            Compiler.Compile(model);
            return Compiler.Array;
        }
        catch (Exception e)
        {
            Logger.ErrWrite(e, "protected override byte[] Compile(ASModel model, out ASCommon.ASVial vial)");
            throw;
        }
        finally
        {
            // Runs even when compilation throws, so the shaker setpoint follows the model whenever
            // ShakerSpeed exists.
            if (ShakerSpeed != null)
            {
                ShakerSpeed.Assigned = model.Method.Shaker.Frequency.Value;
            }
        }
    }

    protected override void BeforeTransferMethod()
    {
        // A fixed ten-second wait before each method transfer.
        System.Threading.Thread.Sleep(10000);
    }

    /// <summary>
    /// Sends the default stop, disposes the runners, and marks vials still analysing or incubating
    /// as Aborted. Vials in other states keep their state.
    /// </summary>
    protected override void ProcessStopSequence(bool intern)
    {
        Logger.Write("ProcessStopSequence intern");
        try
        {
            SendDefaultStop();
            DisposeAllRunners();
            foreach (ASVial vial in _runningModel.Vials)
            {
                if (vial.State == ASVial.ProcessingState.Analysing || vial.State == ASVial.ProcessingState.Incubating)
                {
                    vial.State = ASVial.ProcessingState.Aborted;
                }
            }
        }
        catch (Exception e)
        {
            Logger.ErrWrite(e, "protected override void ProcessStopSequence(bool intern)");
            throw;
        }

    }

    #endregion
}
}
