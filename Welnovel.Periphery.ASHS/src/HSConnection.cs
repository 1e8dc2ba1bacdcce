/*
 * Drives a headspace sampler over a byte link: each sequence object passed to Send is compiled
 * into a command block tagged with the next expected device state and sent, and timer commands are
 * handled only on the host. Incoming frames go to ConnectionCheckCadr, which keeps the error, busy
 * and state properties up to date. When the device reports the extra state placed inside a
 * probe-injection block, it raises the analysis-start events. The sequence player polls IsFree to
 * decide when to move on, and that check also updates vial stages from the last command.
 * InitRequest keeps asking for a configuration frame until ProcessInitCadr publishes Init.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Periphery.Connection;
using Welnovel.Periphery.SequencePlayer;
using Welnovel.PeripheryPlugin.Common;
using Player = Welnovel.Periphery.SequencePlayer.Player;
using _Utils = Welnovel.Analytic31.CommonClasses.Utils;

namespace Welnovel.Periphery.ASHS
{
    public class HSConnection : DirectConnectionBase
    {
        /// <summary>
        /// Countdown timers keyed by the number given in a Timer command; GetTimer creates one on
        /// first use, so a number never started has no entry.
        /// </summary>
        private readonly Dictionary<int, StopwatchEx> _timers;
        /// <summary>
        /// Timer that IsFree currently blocks on; it is set by WaitTimer and cleared by the next
        /// Send through StopWaitTimer.
        /// </summary>
        private StopwatchEx _waitingTimer;
        /// <summary>
        /// True right after a Timer command, so IsFree reports free at once; starting a timer does
        /// not block, only waiting for one does.
        /// </summary>
        private bool _isTimerStarted;
        private bool _isStopped;

        private BackgroundWorker _initBg;

        private HSStateCadr _sC = new HSStateCadr();

        public HSStateCadr HSState => _sC;

        public DateTime StartAnalysisTime { get; set; }

        public HSConnection (Action<byte[]> send, Action reset = null) : base(send, reset)
        {
            _compiler.OnLog += CompilerLog;
            _timers = new Dictionary<int, StopwatchEx>();
            // base.OnLog is hidden by this class's own OnLog event, so base messages are re-sent
            // through Log and tagged "HSConnection".
            base.OnLog += this.Log;
        }

        private StopwatchEx GetTimer (int number)
        {
            StopwatchEx timer;
            if (!_timers.TryGetValue(number, out timer))
            {
                timer = new StopwatchEx();
                _timers[number] = timer;
            }

            return timer;
        }

        /// <summary>
        /// Returns the whole seconds counted by that timer, including its absolute start offset, or
        /// -1 when no timer with that number has been started.
        /// </summary>
        public int GetCurTime (int number)
        {
            StopwatchEx timer;
            if (!_timers.TryGetValue(number, out timer))
                return -1;
            return timer.CurTime;
        }

        public event Action<int> CurTimeChanged;
        private void CallCurTimeChanged (int curTime)
        {
            // After Stop, listeners always get -1 whatever the timer reads.
            var time = _isStopped ? -1 : curTime;
            if (CurTimeChanged != null)
                CurTimeChanged(time);
        }

        /// <summary>
        /// int.MinValue never equals a real remaining-seconds value, so the first waiting message
        /// after a reset is always logged.
        /// </summary>
        private int _prevSeconds = int.MinValue;
        /// <summary>
        /// timeout and absTime are in seconds; StopwatchEx converts them to milliseconds.
        /// </summary>
        public void StartTimer (int num, int timeout, int absTime)
        {
            GetTimer(num).CountDown(timeout, absTime);
            _isTimerStarted = true;
            _prevSeconds = int.MinValue;
            Log($"{_Utils.SecToString(absTime)} Запустить таймер №{num} на время {timeout}c");
        }

        public void WaitTimer (int num)
        {
            _waitingTimer = GetTimer(num);
            Log($"Ожидание окончания таймера №{num} оставшееся время={(_waitingTimer == null ? "-" : _Utils.SecToString(_waitingTimer.SecondsRemaining))}");
        }

        public void StopWaitTimer ()
        {
            _isTimerStarted = false;
            if (_waitingTimer != null)
            {
                _waitingTimer = null;
            }
        }

        public override void Start (Player player)
        {
            // Clears the stop flag so IsFree waits on timers again and CurTimeChanged reports real
            // values.
            _isStopped = false;
            Reset();

            // Forgetting the last object keeps ConnectionCheckCadr and CheckLoaded from acting on
            // a command from the previous run.
            _lastObj = null;
            if (!_watchDogTimer.IsRunning)
                _watchDogTimer.Start();
        }
        
        public void Stop ()
        {
            _isStopped = true;
            CallCurTimeChanged(-1);
        }

        public new event Action<string, string> OnLog;

        protected void Log (string message) => LogCollapsed("HSConnection", message);

        protected void CompilerLog (string message) => LogCollapsed(null, message);

        /// <summary>
        /// Every message gets a tab-arrow prefix; compiler messages have a null type and this
        /// class's own messages have "HSConnection".
        /// </summary>
        private void LogCollapsed (string type, string message)
        {
            if (OnLog != null)
                OnLog(type, "" + "\t\t=>\t" + message);
        }

        public event Action<CheckReadyEventArgs> OnCheckReady;

        protected bool CheckReady (IHSVial vial)
        {
            // With no subscriber every vial counts as ready.
            if (OnCheckReady == null)
                return true;
            var args = new CheckReadyEventArgs(vial);
            OnCheckReady(args);
            return args.IsReady;
        }

        public event Func<IHSVial, bool> OnIsAnalysis;

        /// <summary>
        /// With no subscriber this is false, so EnterProbe is never skipped.
        /// </summary>
        protected bool CheckIsAnalysis(IHSVial vial) => OnIsAnalysis != null && OnIsAnalysis(vial);

        public event Action OnSetTemperature;

        private void CallSetTemperature()
        {
            if (OnSetTemperature != null)
                OnSetTemperature();
        }

        public event Action<HSWorkflowCheckPointElement> OnWorkflowInfo;

        public override void Send (SeqObject obj)
        {
            // Locked on the instance, like ConnectionCheckCadr and IsFree; Monitor locks are
            // reentrant, so ConnectionCheckCadr can call Send for a reset while it holds the lock.
            lock (this)
            {
                if (obj == null) return;
                if (obj is ResetErrorElement)
                {
                    // The reset request is sent right away and does not touch _lastObj, the state
                    // counter or the compiler, so later state tracking continues as before.
                    SendData(new byte[] { 0x02 });
                    return;
                }
                _lastObj = obj;

                StopWaitTimer();

                _sw.Restart();

                // анализируем команду
                if (obj is PauseElement)
                {
                }
                else
                if (obj is ResetProgramElement)
                {
                    // A program reset uses up a state number too, so the device's reported state
                    // stays in step with the host's counter.
                    State = GetRealASState (IncrementState (State));
                    _compiler.StartSequence(true);
                    _compiler.Reset();
                    _compiler.SetState(State);
                }
                else
                if (obj is HSWorkflowCheckPointElement)
                {
                    OnWorkflowInfo?.Invoke(obj as HSWorkflowCheckPointElement);
                } 
                else
                {
                    var programElement = obj as HSElement;
                    // Objects of any other type are dropped silently, and nothing is sent for
                    // them.
                    if (programElement == null) return;

                    if (programElement.Command == HSCommand.EnterProbe)
                    {
                        // If a subscriber says this vial is already being analysed, the whole
                        // element is skipped and no state number is used.
                        if (CheckIsAnalysis((IHSVial) programElement.Vial))
                            return;
                    }

                    _compiler.StartSequence(true);
                    // Timer, WaitTimer and TimerStart run only on the host side and send nothing, so they must
                    // not consume a state number; otherwise the expected state would drift away
                    // from what the device reports.
                    if (!programElement.Command.In(HSCommand.Timer, HSCommand.WaitTimer, HSCommand.TimerStart))
                    {
                        // The byte cast wraps, so 255 becomes 0 before GetRealASState adjusts it.
                        State = GetRealASState (IncrementState (State));
                        _compiler.SetState(State);
                    }
                    switch (programElement.Command)
                    {
                        case HSCommand.Timer:
                            // Timer elements must be HSTimer; any other HSElement with this
                            // command throws InvalidCastException.
                            var t = (HSTimer)programElement;
                            StartTimer(t.NumTimer, t.Timeout, t.AbsTime);
                            break;
                        case HSCommand.WaitTimer:
                        // AS3DU-2 thermo aux (Welnovel.Periphery.AS3DU2ThermoAux): the first sampling waits for the incubation timer
                        // its vial load started (TimerStart carries that timer's number).
                        case HSCommand.TimerStart:
                            WaitTimer(programElement.Parameter);
                            break;
                        case HSCommand.MoveToVial:
                            // The Move* cases forward Parameter (and Parameter2 where used)
                            // unchanged; commands grouped under one label all build the same
                            // compiler call.
                            _compiler.MoveCassete(programElement.Parameter);
                            break;
                        case HSCommand.MoveToIncubator:
                            _compiler.MoveToIncubator(programElement.Parameter);
                            break;
                        case HSCommand.MoveToEvaporator:
                            _compiler.MoveToEvaporator(programElement.Parameter);
                            break;
                        case HSCommand.MoveVialToIncubator:
                        case HSCommand.MoveBarcode:
                        case HSCommand.EnterVial:
                            _compiler.MoveVialToIncubator(programElement.Parameter, programElement.Parameter2);
                            break;
                        case HSCommand.MoveIncubatorToVial:
                        case HSCommand.MoveVialToSampler:
                        case HSCommand.ExitVial:
                            _compiler.MoveIncubatorToVial(programElement.Parameter, programElement.Parameter2);
                            break;
                        case HSCommand.MoveCarret:
                        case HSCommand.MoveX:
                            _compiler.MoveCarretBySteps(programElement.Parameter, 4);
                            break;
                        case HSCommand.MovePiston:
                        case HSCommand.MovePistonByVolume:
                        case HSCommand.MovePltAsp:
                            // Both casts truncate: a Parameter2 of 70000 reaches the compiler as
                            // 4464 (70000 - 65536).
                            _compiler.MovePistonHz((short)programElement.Parameter, (ushort)programElement.Parameter2);
                            break;
                        case HSCommand.CarretByDepth:
                            _compiler.MoveCarretBySteps(programElement.Parameter, (byte)programElement.Parameter2);
                            break;
                        case HSCommand.Valve:
                            _compiler.Valve(programElement.Parameter);
                            break;
                        case HSCommand.Temperature:
                            // OnSetTemperature fires once the command is in the block, before the
                            // block is sent.
                            _compiler.SetTemperature(programElement.Parameter, programElement.Parameter2, programElement.Parameter3);
                            CallSetTemperature();
                            break;
                        case HSCommand.Shaker:
                            var shk = (HSShaker)programElement;
                            _compiler.SetShaker(shk.Freq, shk.TimeOn, shk.TimeOff);
                            break;
                        case HSCommand.EnterProbe:
                            EnterProbeBuild(programElement);
                            break;
                        default:
                            // The state number was already used and the compiler sequence already
                            // started before this throw.
                            throw new PeripheryException($"Неизвестная команда {programElement.Command}");
                    }

                    // Timer 0 is the one reported to CurTimeChanged after every command.
                    CallCurTimeChanged(GetCurTime(0));

                    if (programElement.Command.In(HSCommand.Timer, HSCommand.WaitTimer, HSCommand.TimerStart))
                        return;
                }

                // Also reached for PauseElement, for which this method adds nothing to the
                // compiler before Finish.
                SendMethod(_compiler.Finish());
            }
        }

        /// <summary>
        /// Returns true to skip the injection. That happens only when a start channel is set and
        /// the vial is either not ready or flagged DeviceNotReady; with channel 0 the injection
        /// always goes ahead.
        /// </summary>
        protected virtual bool EnterProbeBuildCheckReady (HSEnterProbe ep, IHSVial vial)
        => ep.StartChannel > 0 && (!CheckReady(vial) || vial.Error.Contains(HSVialError.DeviceNotReady));

        protected virtual void EnterProbeBuildHardwareStartGC(HSEnterProbe ep)
        {
            if (ep.HardwareStart)
            {
                _compiler.StartGC(ep.StartChannel);
            }
        }

        protected virtual void EnterProbeBuild(HSElement programElement)
        {
            var ep = (HSEnterProbe)programElement;
            IHSVial vial = (IHSVial)ep.Vial;

            // On a skip the state set before the switch is still in the compiler, and Send still
            // finishes and sends that block.
            if (EnterProbeBuildCheckReady(ep, vial))
                return;

            _compiler.MoveToEvaporator(ep.EvaporatorNumber);
            EnterProbeBuildHardwareStartGC (ep);
            _compiler.MoveCarretBySteps(ep.EvaporatorDepth, 9);
            // Warm times are in seconds and Wait takes milliseconds; a WarmTimeBefore of 30 gives
            // Wait(30000).
            _compiler.Wait(ep.WarmTimeBefore*1000);
            _compiler.MovePistonToDownHz((ushort)ep.Speed);
            // Placed after the piston goes down, this extra state shows that the probe has been
            // injected. ConnectionCheckCadr watches for it to start the analysis, then moves State
            // up to it.
            _compiler.SetState(State + 1);
            _compiler.Wait(ep.WarmTimeAfter*1000);
            _compiler.MoveCarretBySensorsToUp(9);
            Log($"Ввод пробы испаритель={ep.EvaporatorNumber} канал старта={ep.StartChannel} аппаратный старт={ep.HardwareStart}");
        }


        /// <summary>
        /// STATE CADR PROCESSING
        /// </summary>

        // обработка кадра состояния
        public event Action<byte[]> RawData;
        public void OnRawData (byte[] rData)
        {
            if (RawData != null)
                RawData(rData);
        }

        public event Action<HSStateCadr, byte[]> StateCadr;
        public void OnStateCadr(HSStateCadr cadr, byte[] rData)
        {
            if (StateCadr != null)
                StateCadr(cadr, rData);
        }
        
        public void ConnectionCheckCadr (byte[] cadr)
        {
            lock (this)
            {
                // Any frame, known or not, counts as a sign of life for the watchdog.
                lock (_watchDogTimer)
                    _watchDogTimer.Restart();

                // проверка кадра
                if (cadr[0] == 4) // кадр состояния
                {
                    _sC.GetDataFrom(cadr);
                    OnStateCadr(_sC, cadr);

                    // Only state frames update these properties; configuration and unknown frames
                    // return before the rest of the checks.
                    LastState = _sC.State;
                    IsBusy = _sC.IsBusy;
                    IsBlockingError = _sC.IsBlockingError;
                    Error = _sC.Error;

                }
                else if (cadr[0] == 1) // кадр конфигурации
                {
                    ProcessInitCadr(cadr);
                    OnRawData(cadr); // вывод конфигурационного кадра
                    return;
                }
                else // неизвестный кадр
                {
                    OnRawData(cadr); // будем просто выводить его
                    return;
                }

                // Если есть блокирующая ошибка - то отправим команду сброса
                if (_sC.IsBlockingError && InstantResetOnBlockingError)
                {
                    // This reset does not go through the lock problem because the same thread
                    // already holds the lock; it runs on every state frame that still shows the
                    // blocking error.
                    Send(new ResetErrorElement());
                }

                // Non-null only while the last command sent was a probe injection, which picks one
                // of the three branches below.
                var currentSeqObj = _lastObj as HSEnterProbe;
                // если анализатор занят и прибор в том же состоянии, то будем засекать время выполнения команды
                if (IsBusy
                    && IsSameState()
                    && _calcPing
                    && currentSeqObj == null)
                {
                    _calcPing = false;
                }
                
                else if (IsBusy
                         && _calcPing
                         && currentSeqObj != null
                         &&  (Error == HSError.ErrGHNotReady ))
                {
                    // A not-ready error during an injection marks the vial StartFailed. _calcPing
                    // stays set when the vial is not an IHSVial.
                    var vial = currentSeqObj.Vial as IHSVial;
                    if (vial != null)
                    {
                        vial.Stage = HSVialStage.StartFailed;
                        _calcPing = false;
                    }
                }
                else

                if (IsBusy
                    && LastState == GetRealASState(IncrementState(State))
                    && _calcPing
                    && currentSeqObj != null)
                {
                    _calcPing = false;
                    // A software start with a channel takes priority; a hardware start was already
                    // triggered by the block itself, so here the vial is only marked Started and
                    // listeners are told.
                    if (currentSeqObj.CallStart && currentSeqObj.StartChannel > 0)
                    {
                        CallStartAnalyse(currentSeqObj.StartChannel, currentSeqObj.Vial as IHSVial);
                    } else if (currentSeqObj.HardwareStart)
                    {
                        var vial = currentSeqObj.Vial as IHSVial;
                        if (vial != null)
                        {
                            vial.Stage = HSVialStage.Started;

                            OnHardwareStartAnalyse?.Invoke(
                                currentSeqObj.StartChannel, currentSeqObj.Vial as IHSVial);
                        }
                    }
                    // Bringing State up to the reported state means the next Send builds on the
                    // extra state and does not use it a second time.
                    State = LastState;

                }


                if (!IsBusy
                    && IsSameState()
                    && _calcExecutionTime)
                {
                    _calcExecutionTime = false;
                    ExecutionTime = _swPing.ElapsedMilliseconds;
                }
            }
        }

        private byte IncrementState(byte state)
        {
            return (byte) (state + 1);
        }

        private void CallStartAnalyse(int channelStart, IHSVial vial)
        {
            var handler = OnStartAnalyse;
            if (handler != null) handler(channelStart, vial);
        }

        public event Action<int, IHSVial> OnStartAnalyse;

        public event Action<int, IHSVial> OnHardwareStartAnalyse;


        public void InitRequest ()
        {
            // Only one request loop runs at a time; the worker clears _initBg when it ends, so a
            // later call can start a new loop.
            if (_initBg != null)
                return;
            // Cleared first so an old configuration cannot end the loop before any new frame
            // arrives.
            Init = null;

            _initBg = new BackgroundWorker();
            _initBg.DoWork += (sender, args) =>
            {
                // Sends the configuration request again every 5 s until a configuration frame sets
                // Init; there is no retry limit.
                while (Init == null)
                {
                    SendData(new byte[] { 0x01 });

                    // ждем ответный кадр в течение 5 секунд
                    var sw = Stopwatch.StartNew();
                    while (sw.ElapsedMilliseconds < 5000 && Init == null)
                        Thread.Sleep(10);
                }

                _initBg = null;
            };
            _initBg.RunWorkerAsync();
        }

        public void InitReset ()
        {
            Init = null;
        }

        protected virtual void ProcessInitCadr (byte[] cadr)
        {
            var info = new HSConfigCadr();
            info.GetDataFrom(cadr);
            // The connection is considered the correct device only when the reported sampler type
            // is 9; settled before Init is published, so whoever sees Init sees the correctness too.
            SetDeviceCorrectness(() => info.SamplerType == 9);
            // Setting Init ends the InitRequest loop.
            Init = info;
        }

        private HSConfigCadr _init;

        public HSConfigCadr Init
        {
            get { return _init; }
            set
            {
                var prevInit = _init;
                _init = value;
                // The property change always fires. OnInitChanged fires only for a non-null value
                // that is a different reference from the previous one.
                OnPropertyChanged("Init");
                if (value == null || prevInit == value) return;
                // констатируем факт нового подключения, возможно, плагин ничего не знает об этом,
                // потому что ошибки соединения не было и реконнекта не было,
                // а значит не была инициирована инициализация с последующей очисткой очереди
                CallInitChanged(value);
            }
        }

        public event Action<HSConfigCadr> OnInitChanged;
        private void CallInitChanged (HSConfigCadr init)
        {
            var handler = OnInitChanged;
            if (handler != null) handler(init);
        }

        public const string ErrorStr = "Error";

        private HSError _error;

        public HSError Error
        {
            get { return _error; }
            set { SetProperty(ref _error, value, ErrorStr); }
        }

        public const string IsBlockingErrorStr = "IsBlockingError";

        /// <summary>
        /// When true, each state frame that shows a blocking error sends a reset request at once.
        /// </summary>
        public bool InstantResetOnBlockingError = true;

        private bool _isBlockingError;
        public bool IsBlockingError
        {
            get { return _isBlockingError; }
            set { SetProperty(ref _isBlockingError, value, IsBlockingErrorStr);}
        }

        /// <summary>
        /// Callback on incorrect analysis (if any commands FailStop fall)
        /// </summary>
        public event Action<IHSVial> OnIncorrectVialAnalysis;


        public SeqObject LastObj => _lastObj;

        /// <summary>
        /// Passes isFree through unchanged; only when the device is free does it settle the vial
        /// stage for the last move command.
        /// </summary>
        private bool CheckLoaded(bool isFree)
        {
            if (isFree)
            {
                var lastElement = _lastObj as HSElement;
                if (lastElement != null)
                {
                    // Only the exact MoveVialToIncubator command is checked, not MoveBarcode or
                    // EnterVial, even though they build the same compiler call.
                    if (lastElement.Command == HSCommand.MoveVialToIncubator)
                    {
                        var vial = lastElement.Vial as IHSVial;
                        if (vial != null)
                        {
                            if (vial.Error.Contains(HSVialError.MissVial))
                            {
                                vial.Stage = HSVialStage.Missed;
                            } else if (!vial.BlockThermo.Contains(lastElement.Parameter2))
                            {
                                vial.Stage = HSVialStage.Loaded;
                            }
                        }
                    } else if (lastElement.Command == HSCommand.MoveIncubatorToVial)
                    {
                        var vial = lastElement.Vial as IHSVial;
                        if (vial != null)
                        {
                            // A vial that is still Loaded when it leaves the incubator was never
                            // started, so it is marked StartFailed and reported.
                            if (vial.Stage == HSVialStage.Loaded)
                            {
                                vial.Stage = HSVialStage.StartFailed;
                                OnIncorrectVialAnalysis?.Invoke(vial);
                            }
                        }
                    }
                }
            }
            return isFree;
        }
        public bool IsFree()
        {
            lock (this)
            {
                // Copied to a local because Send can clear the field.
                var timer = _waitingTimer;
                if (_isTimerStarted || timer != null)
                {
                    // While a timer is involved, the resend clock keeps being restarted, so Repeat
                    // is not triggered when the wait ends.
                    _sw.Restart();

                    // When only _isTimerStarted is true, the check short-circuits before
                    // timer.IsFinish is called on a null timer; a stopped connection never waits.
                    if (_isTimerStarted || timer.IsFinish() || _isStopped)
                    {
                        return CheckLoaded(true);
                    }

                    var seconds = timer.SecondsRemaining;
                    CallCurTimeChanged(GetCurTime(0));
                    // Logs once per change in whole seconds, not on every poll.
                    if (seconds != _prevSeconds)
                    {
                        _prevSeconds = seconds;
                        LogCollapsed("Ожидание", $"{ _Utils.SecToString(timer.CurTime)} Ждём { _Utils.SecToString(seconds)}");
                    }

                    return CheckLoaded(false);
                }
                _prevSeconds = int.MinValue;

                var isStateSync = IsStateSync();

                if (isStateSync)
                {
                    _sw.Restart();
                }
                else if (!IsBusy && _sw.ElapsedMilliseconds > 5000)
                {
                    Repeat();
                    return CheckLoaded(false);
                }
                
                // Free only when states agree and the device reports no error.
                return CheckLoaded(isStateSync && Error == HSError.NoError);
            }
        }


        public override void Dispose()
        {
            base.Dispose();

            _compiler.OnLog -= CompilerLog;
            base.OnLog -= Log;
        }
    }

    public class StopwatchEx : Stopwatch
    {
        private int _time;
        private int _absTime;

        public void CountDown(int time, int absTime)
        {
            // Seconds are turned into milliseconds, so a time above about 2147483 s overflows the
            // int.
            _time = time * 1000;
            _absTime = absTime * 1000;
            Restart();
        }

        public bool IsFinish()
        {
            // Counts from the last CountDown; a timer created but never started has a zero limit
            // and counts as finished.
            return ElapsedMilliseconds >= _time;
        }

        /// <summary>
        /// Integer division truncates toward zero: a time of 10 with 3500 ms elapsed gives (10000 -
        /// 3500) / 1000 = 6; 10400 ms gives 0 and 11500 ms gives -1.
        /// </summary>
        public int SecondsRemaining => (_time - (int) ElapsedMilliseconds)/1000;

        /// <summary>
        /// Absolute seconds: absTime 120 with 2500 ms elapsed gives (120000 + 2500) / 1000 = 122.
        /// </summary>
        public int CurTime => (_absTime + (int)ElapsedMilliseconds)/1000;
    }

    public class CheckReadyEventArgs : EventArgs
    {
        public CheckReadyEventArgs(IHSVial vial)
        {
            Vial = vial;
        }

        public IHSVial Vial { get; private set; }
        
        /// <summary>
        /// Defaults to false, so a subscriber must set it to true, or CheckReady treats the vial as
        /// not ready.
        /// </summary>
        public bool IsReady { get; set; }
    }
}
